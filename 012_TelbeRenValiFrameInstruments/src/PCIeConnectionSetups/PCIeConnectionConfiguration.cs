/*
 * Holds the settings that describe one PCIe connection setup as plain fields, and derives further
 * answers from them, such as the ISI trace, ASIC DUT, calibration and switch use, each time they
 * are read. ToString and FromString turn the whole object into XML text and back through
 * VFUtilities. On failure, both log at Critical level and return an empty string or a default
 * instance instead of throwing. CableType turns one of two generator types into fixed cable text.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Base.Serialization;
using TelbeRen.ValiFrame.Logging;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    class CableType
    {
        /// <summary>
        /// Only the two listed generator types have a cable text; any other value throws
        /// NotImplementedException, with the value's name as the message.
        /// </summary>
        internal static string GetCableType(DataGeneratorE bert)
        {
            switch (bert)
            {
                case DataGeneratorE.JBERT_M8040A:
                    return "Huber + Suhner PCI SF102E/11SK/11PC24/914mm or M8046A - 802";
                case DataGeneratorE.JBERT_M8020A:
                    return "1m long phase matched Huber+Suhner SF104";
                default:
                    throw new NotImplementedException(string.Format("{0}", bert));
            }
        }
    }

    public class PCIeConnectionConfiguration
    {
        public DataGeneratorE DataGeneratorType;
        public PCIeConnections_VersionE Version;
        public ConnectionDiagramTypeE DiagramType;
        public PCIeConnections_DsoModeE DsoMode;
        public ProbeHeadE ProbeHead;
        public PCIeConnections_ChannelModeE ChannelMode;
        public PCIeConnections_BoardSetupE BoardSetup;
        public PCIeConnections_ClockModeE ClockMode;
        public PCIeConnections_CalibrationBoardTypeE CalibrationBoardType;
        public PCIeSwitchTypeE RxSwitchModuleType;
        public SwitchModelE RxSwitchModel;
        public PCIeSwitchTypeE TxSwitchModuleType;
        public PCIeConnections_M8048AIsiChannelE M8048AIsiChannel;

        public string RedriverIdentifier;
        public bool UsePowerSwitch;
        public int PowerSwitchChannel;
        public bool UseDeBox;
        public bool UseAuxDeBox;
        public bool Use81150A;
        public bool UseRedriver
        {
            get
            {
                // A null or empty identifier means no redriver, so this becomes true once any
                // non-empty text is set.
                return !RedriverIdentifier.IsNullOrEmpty();
            }
        }

        public bool IsCmsiCalibration;
        public bool Cem;
        public bool TestAuxLane;
        public bool IsSwitchConnection;
        public M8040ModuleConfiguration M8040ModuleConfiguration { get; set; }

        public List<SerializableTuple<string, string>> CoupledAwgOutputChannelIdentifiers { get; set; }
        public string DataGeneratorOutputChannelName;
        public string DataGeneratorInputChannelName;
        public List<string> DataGeneratorOutputMappedInactiveChannelNames;
        public List<string> DataGeneratorInputMappedInactiveChannelNames;

        public string TestedLane;
        public int RxpModuleNumber;
        public int RxnModuleNumber;
        public int TxpModuleNumber;
        public int TxnModuleNumber;
        public FrameGeneratorClockSource GeneratorClockSource;
        public PCIe3AsicIsiTraceE PCIe3IsiTrace;
        public IsiAdjustmentE PCIe4IsiTrace;
        public int PCIe45HwIsiTraceNumber;
        public int PCIe45MockTraceNumber;
        public int M2FirstHwIsiTraceNumber;
        public Nullable<int> M2SecondHwIsiTraceNumber;
        public PCIe4FixtureE PCIe45AsicFixture;

        /// <summary>
        /// Starts true on every new instance, including the default one FromString returns after a
        /// failed parse.
        /// </summary>
        public bool TwoLane = true;
        /// <summary>
        /// Holds one flag per lane index 0 to 15, and all start false.
        /// </summary>
        public bool[] EnabledLanes = new bool[16];

        public bool IsEqTxTest;
        public bool IsUxr;

        public bool ClockMultiplierRequired;
        public bool UseExtRefClkSource;

        /// <summary>
        /// Gen2 goes to GetGen2Trace, and Gen3 goes to GetGen3Trace unless the channel mode is
        /// Calibration_Host. Every other case gives No_Trace, including Gen3 host calibration and
        /// any later version.
        /// </summary>
        public PCIeAllTracesE Trace
        {
            get
            {
                if (Version == PCIeConnections_VersionE.Gen2)
                {
                    return GetGen2Trace();
                }
                else
                {
                    if (Version == PCIeConnections_VersionE.Gen3 && ChannelMode != PCIeConnections_ChannelModeE.Calibration_Host)
                    {
                        return GetGen3Trace();
                    }
                    else
                    {
                        return PCIeAllTracesE.No_Trace;
                    }
                }
            }
        }

        private PCIeAllTracesE GetGen2Trace()
        {
            // Any channel other than Ch0_None gives the same M8048A_002 trace, whichever channel
            // is chosen.
            if (M8048AIsiChannel != PCIeConnections_M8048AIsiChannelE.Ch0_None)
            {
                return PCIeAllTracesE.M8048A_002;
            }
            else
            {
                return PCIeAllTracesE.No_Trace;
            }
        }

        /// <summary>
        /// Maps three PCIe3IsiTrace members one to one onto the shared trace enum; any other member
        /// gives No_Trace.
        /// </summary>
        private PCIeAllTracesE GetGen3Trace()
        {
            if (PCIe3IsiTrace == PCIe3AsicIsiTraceE.M8041A_0G5)
            {
                return PCIeAllTracesE.M8041A_0G5;
            }
            if (PCIe3IsiTrace == PCIe3AsicIsiTraceE.M8048A_002)
            {
                return PCIeAllTracesE.M8048A_002;
            }
            if (PCIe3IsiTrace == PCIe3AsicIsiTraceE.N4915A_014)
            {
                return PCIeAllTracesE.N4915A_014;
            }

            return PCIeAllTracesE.No_Trace;
        }

        /// <summary>
        /// The checks run in order and the first match wins. Example: an ASIC DUT whose fixture is
        /// Generic gets HW_Trace, even when PCIe4IsiTrace is not HwTrace. A non-ASIC DUT with a
        /// NotSet fixture also gets HW_Trace through the second check.
        /// </summary>
        public PCIeAllTracesE GetGen4Trace()
        {
            if (!IsAsicDut && PCIe4IsiTrace == IsiAdjustmentE.HwTrace)
            {
                return PCIeAllTracesE.HW_Trace;
            }
            if (PCIe45AsicFixture == PCIe4FixtureE.NotSet || PCIe45AsicFixture == PCIe4FixtureE.Generic)
            {
                return PCIeAllTracesE.HW_Trace;
            }
            if (PCIe45AsicFixture == PCIe4FixtureE.BitCemConnM8048A)
            {
                return PCIeAllTracesE.M8048A_002;
            }

            return PCIeAllTracesE.No_Trace;
        }

        public bool IsAsicDut
        {
            get
            {
                // True only for the two ASIC board setups; every other BoardSetup counts as a
                // non-ASIC DUT.
                return BoardSetup == PCIeConnections_BoardSetupE.Asic_DUT_Cal || BoardSetup == PCIeConnections_BoardSetupE.Asic_DUT_Test;
            }
        }

        public bool IsCalibration
        {
            get
            {
                return DiagramType == ConnectionDiagramTypeE.Calibration;
            }
        }

        /// <summary>
        /// True when either direction has a switch module type other than None.
        /// </summary>
        public bool UseSwitch => RxSwitchModuleType != PCIeSwitchTypeE.None || TxSwitchModuleType != PCIeSwitchTypeE.None;

        /// <summary>
        /// A failure gives an empty string, so callers see an empty result instead of an exception.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return VFUtilities.XmlSerializeToString(this);
            }
            catch (Exception e)
            {
                VFLogger.Instance.Critical("Could not serialize PCIeConnectionConfiguration object.");
                VFLogger.Instance.Critical(e);
                return "";
            }
        }

        /// <summary>
        /// On failure the input text goes into the log and a fresh default instance is returned.
        /// Callers therefore can't tell a parse failure from an empty configuration by exception.
        /// </summary>
        public static PCIeConnectionConfiguration FromString(string connectionString)
        {
            try
            {
                return VFUtilities.XmlDeserializeFromString<PCIeConnectionConfiguration>(connectionString);
            }
            catch (Exception e)
            {
                VFLogger.Instance.Critical("Could not deserialize connection string '" + connectionString + "'.");
                VFLogger.Instance.Critical(e);
                return new PCIeConnectionConfiguration();
            }
        }

        public PCIeProductTypeE PCIeProductType;
        public bool IsRepeaterNecessary;
        public bool UseM8040TransitionTimeConverter;
    }
}
