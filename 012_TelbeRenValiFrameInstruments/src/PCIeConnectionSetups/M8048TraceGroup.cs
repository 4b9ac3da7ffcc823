/*
 * Draws one of two M8048A ISI trace boxes and picks the data input and output connectors for the
 * configured channel. The constructor chooses the box first and then resolves the input (setting
 * the trace name) and the output. Both of those cast the chosen box, so this order must be kept.
 * In Gen3 long channel mode the signal enters at the 14.4'' trace and leaves from the 16.1''
 * trace, and GetConnections adds the back-side jumper between them. The box drawing is fixed, so
 * placement does nothing.
 */
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class M8048TraceGroup : TraceGroup
    {
        /// <summary>
        /// Holds either an M8048A1 or an M8048A2; the code tells them apart with type tests and
        /// casts.
        /// </summary>
        private readonly VFDrawingInstrument m_TraceBox;
        private readonly SmaDifferentialPair m_DataInputs;
        private readonly SmaDifferentialPair m_DataOutputs;
        private readonly SmaDifferentialPair m_InterferenceInputs;
        private readonly string m_Description;
        /// <summary>
        /// The effective channel, which differs from the configured one when the channel mode
        /// overrides it.
        /// </summary>
        private PCIeConnections_M8048AIsiChannelE m_Trace;

        public M8048TraceGroup(PCIeConnectionConfiguration config)
            : base()
        {
            // Box 002 is tested first, because short and Gen3 long channel mode need it whatever
            // channel is configured.
            if (IsTraceBox002(config))
            {
                m_TraceBox = new M8048A2(SetupCreator.RootFolder);
                m_Description = ((M8048A2)m_TraceBox).Description;
            }
            else if (IsTraceBox001(config))
            {
                m_TraceBox = new M8048A1(SetupCreator.RootFolder);
                m_Description = ((M8048A1)m_TraceBox).Description;
            }
            else
            {
                // Reached when the configured channel lies outside Ch1 to Ch8 and neither override
                // mode applies.
                throw new VFInstrumentCommandNotSupportedException();
            }

            m_DataInputs = GetDataInputsAndSetTraceName(config);
            m_DataOutputs = GetDataOutputs(config);
            // The interference inputs are two new connection points that are not taken from the
            // trace box.
            m_InterferenceInputs = new SmaDifferentialPair(new VFConnectionPoint(), new VFConnectionPoint());
            
            m_DrawingObjects.Add(m_TraceBox);
        }

        /// <summary>
        /// The Ch5 to Ch8 range test relies on the enum's declaration order, since it uses &gt;=
        /// and &lt;=.
        /// </summary>
        private static bool IsTraceBox002(PCIeConnectionConfiguration config)
        {
            // Short or Gen3 long channel mode always needs the second box, whatever ISI channel
            // is configured.
            return (config.Version == PCIeConnections_VersionE.Gen3 && config.ChannelMode == PCIeConnections_ChannelModeE.Long_Channel) ||
                   config.ChannelMode == PCIeConnections_ChannelModeE.Short_Channel ||
                   (config.M8048AIsiChannel >= PCIeConnections_M8048AIsiChannelE.Ch5_14inch &&
                    config.M8048AIsiChannel <= PCIeConnections_M8048AIsiChannelE.Ch8_34inch);
        }

        private static bool IsTraceBox001(PCIeConnectionConfiguration config)
        {
            // Covers channels 1 to 4, again by enum order. The upper bound is exclusive, so Ch5
            // goes to box 002.
            return config.M8048AIsiChannel >= PCIeConnections_M8048AIsiChannelE.Ch1_7inch &&
                   config.M8048AIsiChannel < PCIeConnections_M8048AIsiChannelE.Ch5_14inch;
        }

        private SmaDifferentialPair GetDataOutputs(PCIeConnectionConfiguration config)
        {
            // The Gen3 long channel route enters at 14.4'' and is looped into 16.1'' by the jumper
            // that GetConnections draws, so it leaves from the 16.1'' front pair.
            if (config.Version == PCIeConnections_VersionE.Gen3 && config.ChannelMode == PCIeConnections_ChannelModeE.Long_Channel)
            {
                return ((M8048A2) m_TraceBox).Trace_16_1_Front;
            }

            if (config.ChannelMode == PCIeConnections_ChannelModeE.Short_Channel)
            {
                // Short channel mode always gets box 002, as IsTraceBox002 ensures, so this cast
                // holds.
                return ((M8048A2)m_TraceBox).Back_RightSide;
            }

            // In every other case each box type leaves from its own back right-side pair.
            if (m_TraceBox is M8048A1)
            {
                return ((M8048A1)m_TraceBox).Back_RightSide;
            }

            if (m_TraceBox is M8048A2)
            {
                return ((M8048A2)m_TraceBox).Back_RightSide;
            }

            throw new VFInstrumentCommandNotSupportedException();
        }

        private SmaDifferentialPair GetDataInputsAndSetTraceName(PCIeConnectionConfiguration config)
        {
            // Starts from the configured channel, then lets the two override modes replace it,
            // checking them in the same order as IsTraceBox002.
            m_Trace = config.M8048AIsiChannel;

            if (config.Version == PCIeConnections_VersionE.Gen3 && config.ChannelMode == PCIeConnections_ChannelModeE.Long_Channel)
            {
                m_Trace = PCIeConnections_M8048AIsiChannelE.Ch5_14inch;
            }
            else if (config.ChannelMode == PCIeConnections_ChannelModeE.Short_Channel)
            {
                m_Trace = PCIeConnections_M8048AIsiChannelE.Ch6_16inch;
            }
            
            // Each case casts to the box that owns the trace. The casts hold because channels 1 to
            // 4 only reach this switch with box 001; both override modes force channel 5 or 6 and
            // box 002. Example: Ch2 outside the override modes picks box 001, names the trace
            // 9.4'' and returns its 9.4'' front pair.
            switch (m_Trace)
            {
                case PCIeConnections_M8048AIsiChannelE.Ch1_7inch:
                    TraceName = "7.7''";
                    return ((M8048A1) m_TraceBox).Trace_7_7_Front;
                case PCIeConnections_M8048AIsiChannelE.Ch2_9inch:
                    TraceName = "9.4''";
                    return ((M8048A1)m_TraceBox).Trace_9_4_Front;
                case PCIeConnections_M8048AIsiChannelE.Ch3_11inch:
                    TraceName = "11.1''";
                    return ((M8048A1)m_TraceBox).Trace_11_1_Front;
                case PCIeConnections_M8048AIsiChannelE.Ch4_12inch:
                    TraceName = "12.8''";
                    return ((M8048A1)m_TraceBox).Trace_12_8_Front;
                case PCIeConnections_M8048AIsiChannelE.Ch5_14inch:
                    TraceName = "14.4''";
                    return ((M8048A2)m_TraceBox).Trace_14_4_Front;
                case PCIeConnections_M8048AIsiChannelE.Ch6_16inch:
                    TraceName = "16.1''";
                    return ((M8048A2)m_TraceBox).Trace_16_1_Front;
                case PCIeConnections_M8048AIsiChannelE.Ch7_24inch:
                    TraceName = "24.4''";
                    return ((M8048A2)m_TraceBox).Trace_24_4_Front;
                case PCIeConnections_M8048AIsiChannelE.Ch8_34inch:
                    TraceName = "34.4''";
                    return ((M8048A2)m_TraceBox).Trace_34_4_Front;
                default:
                    throw new VFInstrumentCommandNotSupportedException();
            }
        }

        public override SmaDifferentialPair DataOutputs {
            get {
                return m_DataOutputs;
            }
        }

        public override SmaDifferentialPair DataInputs
        {
            get { return m_DataInputs; }
        }

        public override SmaDifferentialPair InterferenceInputs {
            get {
                return m_InterferenceInputs;
            }
        }

        public override string Description {
            get {
                return m_Description;
            }
        }

        public override void PlaceElements() {
            //M8048 drawing is fixed so nothing to do here
        }

        public override VFConnection[] GetConnections()
        {
            List<VFConnection> vfConnections = new List<VFConnection>();
            // Matched by connector names. The jumper is added only when the input is the 14.4''
            // front pair and the output is the 16.1'' front pair, which is the Gen3 long channel
            // route. Any other setup returns an empty array.
            if(m_TraceBox is M8048A2 && DataInputs.Positive.Name == ((M8048A2)m_TraceBox).Trace_14_4_Front.Positive.Name && DataOutputs.Positive.Name == ((M8048A2)m_TraceBox).Trace_16_1_Front.Positive.Name)
            {
                M8048A2 m8048 = (M8048A2) m_TraceBox;
                m_DescriptionBuilder.AppendLineDifferential("- Connect " + m8048.Trace_14_4_Back.Positive.Name + " and " + m8048.Trace_14_4_Back.Negative.Name + " to " + m8048.Trace_16_1_Back.Positive.Name + " and " + m8048.Trace_16_1_Back.Negative.Name + " of " + m8048.Description);
                vfConnections.AddRange(SmaDifferentialConnection.MakeAutoShaped(m8048.Trace_14_4_Back, m8048.Trace_16_1_Back, 50f));
            }
            return vfConnections.ToArray();
        }

        public override string DataOutputsDescription
        {
            get
            {
                // When the output's positive pin is named "D + Out", the output is described as
                // the back of the data input rather than by its own pin names.
                if (DataOutputs.Positive.Name == "D + Out")
                {
                    return "Back " + DataInputsDescription;
                }
                return base.DataOutputsDescription;
            }
        }
    }
}
