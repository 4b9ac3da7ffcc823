// Stand-in for the framework's drawing instruments (TelbeRen.ValiFrame.Base.Drawing): pattern
// generators, redriver, oscilloscopes, ISI trace boxes, bias tee, power supply and switch, clock
// source and clock multiplier. Each is a drawing instrument with named connectors on its outline.
using System;
using System.Collections.Generic;
using System.Linq;
using TelbeRen.ValiFrame.Base.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public interface IM8000
    {
        void PlaceElements();
        string ConnectionInstructions { get; }
        string Description { get; }
        SmaDifferentialPair SelectedDataOutput { get; }
        SmaDifferentialPair SelectedDataInput { get; }
        SmaDifferentialPair TriggerOutputs { get; }
        Tuple<SmaDifferentialPair, SmaDifferentialPair> GetCoupledAwgChannel(string channelIdentifier);
        VFConnectionPoint SysInA { get; }
        VFConnectionPoint RefClkInput { get; }
        VFConnectionPoint RefClkOutput { get; }
        VFConnectionPoint CtrlAOutput { get; }
        IEnumerable<VFConnectionPoint> UnselectedDataOutputs { get; }
    }

    /// <summary>Module configuration of an M8040A (stored with the connection settings).</summary>
    public class M8040ModuleConfiguration
    {
    }

    /// <summary>
    /// An M8000 series generator with module M1's two data outputs and inputs; the channels named
    /// by the setup are the selected ones, the other outputs are to be terminated.
    /// </summary>
    public abstract class M8000Instrument : VFDrawingInstrument, IM8000
    {
        private static readonly string[] s_Outputs = { "M1.DataOut1", "M1.DataOut2" };
        private readonly string m_OutputChannel;
        private readonly string m_InputChannel;
        private readonly List<SerializableTuple<string, string>> m_CoupledAwgChannels;
        private readonly DescriptionBuilder m_DescriptionBuilder = new DescriptionBuilder();

        protected M8000Instrument(string file, string root, string description, string outputChannel, string inputChannel, List<SerializableTuple<string, string>> coupledAwgChannels)
            : base(file, root)
        {
            Description = description;
            m_OutputChannel = outputChannel;
            m_InputChannel = inputChannel;
            m_CoupledAwgChannels = coupledAwgChannels ?? new List<SerializableTuple<string, string>>();
        }

        public string Description { get; }
        public string ConnectionInstructions { get { return m_DescriptionBuilder.Body; } }

        /// <summary>Names the channels in use.</summary>
        public void PlaceElements()
        {
            m_DescriptionBuilder.AppendLineNeutral("- Use channel " + m_OutputChannel + " of the " + Description + " as data output and " + m_InputChannel + " as data input.");
        }

        protected SmaDifferentialPair Pair(string name)
        {
            return new SmaDifferentialPair(GetPointFromName(name + "+"), GetPointFromName(name + "-"));
        }

        public SmaDifferentialPair SelectedDataOutput { get { return Pair(m_OutputChannel); } }
        public SmaDifferentialPair SelectedDataInput { get { return Pair(m_InputChannel); } }
        public SmaDifferentialPair TriggerOutputs { get { return Pair("Trig Out"); } }
        public VFConnectionPoint SysInA { get { return GetPointFromName("Sys In A"); } }
        public VFConnectionPoint RefClkInput { get { return GetPointFromName("Ref Clk In"); } }
        public VFConnectionPoint RefClkOutput { get { return GetPointFromName("Ref Clk Out"); } }
        public VFConnectionPoint CtrlAOutput { get { return GetPointFromName("Ctrl A Out"); } }

        public IEnumerable<VFConnectionPoint> UnselectedDataOutputs
        {
            get
            {
                return s_Outputs.Where(name => name != m_OutputChannel).SelectMany(name => new[] { Pair(name).Positive, Pair(name).Negative }).ToList();
            }
        }

        /// <summary>The two AWG outputs coupled to the channel, as the setup lists them.</summary>
        public Tuple<SmaDifferentialPair, SmaDifferentialPair> GetCoupledAwgChannel(string channelIdentifier)
        {
            SerializableTuple<string, string> coupled = m_CoupledAwgChannels.First(c => c.Item1 == channelIdentifier);
            return Tuple.Create(Pair(coupled.Item1), Pair(coupled.Item2));
        }
    }

    public class M8020A : M8000Instrument
    {
        public M8020A(string root, string outputChannel, string inputChannel, bool unused)
            : base("Instruments\\Photographic\\M8020A.vfi", root, "M8020A", outputChannel, inputChannel, null)
        {
        }
    }

    public class M8020AAwg : M8000Instrument
    {
        public M8020AAwg(string root, string outputChannel, string inputChannel, object unused, List<SerializableTuple<string, string>> coupledAwgChannels, bool unused2)
            : base("Instruments\\Photographic\\M8020A_AWG.vfi", root, "M8020A", outputChannel, inputChannel, coupledAwgChannels)
        {
        }
    }

    public class M8040A : M8000Instrument
    {
        public M8040A(string root, string outputChannel, string inputChannel, object unused, List<SerializableTuple<string, string>> coupledAwgChannels, M8040ModuleConfiguration moduleConfiguration)
            : base("Instruments\\Photographic\\M8040A.vfi", root, "M8040A", outputChannel, inputChannel, coupledAwgChannels)
        {
        }

        public VFConnectionPoint SelectedDataClkOutput { get { return GetPointFromName("Clk Out"); } }
        public VFConnectionPoint AnalyzerClkInput { get { return GetPointFromName("M8046A Clk In"); } }
        public VFConnectionPoint SelectedDataLinkOutput { get { return GetPointFromName("Link Out"); } }
        public VFConnectionPoint AnalyzerLinkInput { get { return GetPointFromName("M8046A Link In"); } }
    }

    /// <summary>M8047A redriver.</summary>
    public class M8047A : VFDrawingInstrument, ISmaDataReceiver, ISmaDataTransmitter
    {
        public M8047A(string root, string identifier, string file) : base(file, root)
        {
            Description = "M8047A " + identifier;
        }

        public string Description { get; }
        public SmaDifferentialPair DataInputs { get { return new SmaDifferentialPair(GetPointFromName("Data In+"), GetPointFromName("Data In-")); } }
        public SmaDifferentialPair DataOutputs { get { return new SmaDifferentialPair(GetPointFromName("Data Out+"), GetPointFromName("Data Out-")); } }
        public string DataInputsDescription { get { return "Data Inputs of the " + Description; } }
        public string DataOutputsDescription { get { return "Data Outputs of the " + Description; } }
    }

    public enum ProbeHeadE
    {
        None,
        InfinZRi50Ohm,
    }

    public enum DsoDiffConnectionE
    {
        Direct_1,
        Direct_2,
        Direct_1_2ChDso,
        Direct_1AndDirect_2,
        Differential_1,
        Differential_2,
        Differential_3,
        Differential_4,
        Differential_1AndDifferential_2,
        Differential_1AndDifferential_3,
        Differential_2AndDifferential_4,
        RealEdge,
        DiffSingleEnded,
        DiffSingleEndedHighPass,
        DiffSingleEndedLowPass,
        DiffSingleEndedBandPass,
        CommonModeSingleEnded,
        CommonModeSingleEndedHighPass,
        CommonModeSingleEndedLowPass,
    }

    /// <summary>
    /// An oscilloscope: direct connections use channel pairs 1/3 and 2/4 (1/2 on a two-channel
    /// scope), differential ones a probe on a channel; single-ended probing leaves the probe
    /// head's centre connector to be shorted.
    /// </summary>
    public class Dso : VFDrawingInstrument
    {
        private readonly List<SmaDifferentialPair> m_Inputs = new List<SmaDifferentialPair>();

        public Dso(DsoDiffConnectionE connection, string root, string file) : base(file, root)
        {
            Description = m_Name + " Oscilloscope";
            string name = connection.ToString();
            if (name.StartsWith("Direct") || connection == DsoDiffConnectionE.RealEdge)
            {
                if (connection == DsoDiffConnectionE.Direct_1_2ChDso)
                    m_Inputs.Add(Channels(1, 2));
                if (connection == DsoDiffConnectionE.Direct_1 || connection == DsoDiffConnectionE.Direct_1AndDirect_2 || connection == DsoDiffConnectionE.RealEdge)
                    m_Inputs.Add(Channels(1, 3));
                if (connection == DsoDiffConnectionE.Direct_2 || connection == DsoDiffConnectionE.Direct_1AndDirect_2)
                    m_Inputs.Add(Channels(2, 4));
            }
            else if (name.StartsWith("Differential"))
            {
                foreach (char channel in name.Where(char.IsDigit))
                    m_Inputs.Add(Probe(channel - '0'));
            }
            else
            {
                m_Inputs.Add(Probe(1));
                TerminationConnector = GetPointFromName("Ch1 Probe Center");
            }
        }

        private SmaDifferentialPair Channels(int positive, int negative)
        {
            return new SmaDifferentialPair(GetPointFromName("Ch" + positive), GetPointFromName("Ch" + negative));
        }

        private SmaDifferentialPair Probe(int channel)
        {
            return new SmaDifferentialPair(GetPointFromName("Ch" + channel + " Probe+"), GetPointFromName("Ch" + channel + " Probe-"));
        }

        private string Describe(SmaDifferentialPair pair)
        {
            return pair.Positive.Name + " and " + pair.Negative.Name + " of the " + Description;
        }

        public string Description { get; }
        public VFConnectionPoint TerminationConnector { get; protected set; }
        public VFConnectionPoint SecondaryTerminationConnector { get; protected set; }
        public SmaDifferentialPair DataInputs { get { return m_Inputs[0]; } }
        public string DataInputsDescription { get { return Describe(m_Inputs[0]); } }
        public string SecondaryDataInputsDescription { get { return m_Inputs.Count > 1 ? Describe(m_Inputs[1]) : ""; } }
        public SmaDifferentialPair[] AllDataInputs { get { return m_Inputs.ToArray(); } }
        public VFConnectionPoint AuxTrigger { get { return GetPointFromName("Aux Trig In"); } }
        public string AuxTriggerDescription { get { return "Aux Trig In of the " + Description; } }
    }

    public class DsoWithDifferentialProbe : Dso
    {
        public DsoWithDifferentialProbe(DsoDiffConnectionE connection, ProbeHeadE probeHead, string root, string file)
            : base(connection, root, file)
        {
        }
    }

    public class DsoUxr : Dso
    {
        private DsoUxr(DsoDiffConnectionE connection, string root) : base(connection, root, "Instruments\\Photographic\\UXR.vfi")
        {
        }

        public static Dso GetUxr(DsoDiffConnectionE connection, string root, ProbeHeadE probeHead)
        {
            return new DsoUxr(connection, root);
        }
    }

    /// <summary>N4915A ISI channel board: a short and a long channel, each with interference inputs.</summary>
    public class N4915A : VFDrawingInstrument
    {
        public N4915A(string root) : base("Instruments\\Photographic\\N4915A-014.vfi", root)
        {
        }

        private SmaDifferentialPair Pair(string name)
        {
            return new SmaDifferentialPair(GetPointFromName(name + "+"), GetPointFromName(name + "-"));
        }

        public string Description { get { return "N4915A-014 ISI Channel"; } }
        public SmaDifferentialPair ShortChannelDataIn { get { return Pair("Short Data In"); } }
        public SmaDifferentialPair LongChannelDataIn { get { return Pair("Long Data In"); } }
        public SmaDifferentialPair ShortChannelInterferenceIn { get { return Pair("Short Interference In"); } }
        public SmaDifferentialPair LongChannelInterferenceIn { get { return Pair("Long Interference In"); } }
        public SmaDifferentialPair Back_RightSide { get { return Pair("Back Data Out"); } }
    }

    /// <summary>M8048A ISI trace box, traces on the front, common output "D +/- Out" on the back.</summary>
    public abstract class M8048A : VFDrawingInstrument
    {
        protected M8048A(string file, string root) : base(file, root)
        {
        }

        protected SmaDifferentialPair Trace(string name)
        {
            return new SmaDifferentialPair(GetPointFromName(name + " D+"), GetPointFromName(name + " D-"));
        }

        public string Description { get { return "M8048A ISI Channels"; } }
        public SmaDifferentialPair Back_RightSide { get { return new SmaDifferentialPair(GetPointFromName("D + Out"), GetPointFromName("D - Out")); } }
    }

    public class M8048A1 : M8048A
    {
        public M8048A1(string root) : base("Instruments\\Photographic\\M8048A-001.vfi", root)
        {
        }

        public SmaDifferentialPair Trace_7_7_Front { get { return Trace("7.7''"); } }
        public SmaDifferentialPair Trace_9_4_Front { get { return Trace("9.4''"); } }
        public SmaDifferentialPair Trace_11_1_Front { get { return Trace("11.1''"); } }
        public SmaDifferentialPair Trace_12_8_Front { get { return Trace("12.8''"); } }
    }

    public class M8048A2 : M8048A
    {
        public M8048A2(string root) : base("Instruments\\Photographic\\M8048A-002.vfi", root)
        {
        }

        public SmaDifferentialPair Trace_14_4_Front { get { return Trace("14.4''"); } }
        public SmaDifferentialPair Trace_16_1_Front { get { return Trace("16.1''"); } }
        public SmaDifferentialPair Trace_24_4_Front { get { return Trace("24.4''"); } }
        public SmaDifferentialPair Trace_34_4_Front { get { return Trace("34.4''"); } }
        public SmaDifferentialPair Trace_14_4_Back { get { return Trace("14.4'' Back"); } }
        public SmaDifferentialPair Trace_16_1_Back { get { return Trace("16.1'' Back"); } }
    }

    public class BiasTee : VFDrawingInstrument
    {
        public BiasTee(string root) : base("Instruments\\BiasTee.vfi", root)
        {
        }

        public string Description { get { return "Bias Tee"; } }
        public VFConnectionPoint Output { get { return GetPointFromName("RF Out"); } }
        public VFConnectionPoint RfInput { get { return GetPointFromName("RF In"); } }
        public VFConnectionPoint DcInput { get { return GetPointFromName("DC In"); } }
    }

    public class PCPowerSupply : VFDrawingInstrument
    {
        public PCPowerSupply(string root) : base("Instruments\\Photographic\\PCPowerSupply.vfi", root)
        {
        }

        public string Description { get { return "PC Power Supply"; } }
        public VFConnectionPoint PowerOutput { get { return GetPointFromName("Power Out"); } }
        public VFConnectionPoint PowerInput { get { return GetPointFromName("Power In"); } }
    }

    /// <summary>A power switch; its output is the outlet of the channel it was made for.</summary>
    public class PowerSwitch : VFDrawingInstrument
    {
        private readonly int m_Channel;

        public PowerSwitch(int channel, string root) : base("Instruments\\Photographic\\PowerSwitch.vfi", root)
        {
            m_Channel = channel;
        }

        public string Description { get { return "Power Switch"; } }
        public VFConnectionPoint PowerOutput { get { return GetPointFromName("Power Out " + m_Channel); } }
    }

    public class ExternalClockSource : VFDrawingInstrument
    {
        public ExternalClockSource(string root) : base("Instruments\\Photographic\\ExternalClockSource.vfi", root)
        {
        }

        public string Description { get { return "External Clock Source"; } }
        public SmaDifferentialPair ClkOutput { get { return new SmaDifferentialPair(GetPointFromName("Clk Out+"), GetPointFromName("Clk Out-")); } }
    }

    /// <summary>N4880A reference clock multiplier.</summary>
    public class N4880A : VFDrawingInstrument
    {
        public N4880A(string root) : base("Instruments\\Photographic\\N4880A.vfi", root)
        {
        }

        public string Description { get { return "N4880A Reference Clock Multiplier"; } }
        public SmaDifferentialPair ClkInput { get { return new SmaDifferentialPair(GetPointFromName("Clk In+"), GetPointFromName("Clk In-")); } }
        public VFConnectionPoint ClkOutput { get { return GetPointFromName("Clk Out"); } }
    }
}
