/*
 * Chooses and builds the calibration channel drawing for a PCIe connection setup from the board
 * setup, the PCIe generation and the connection configuration. Get branches once on
 * config.UseSwitch and hands off to one of two switch statements over the board setup. Each case
 * picks a concrete CalibrationChannel and passes on only the configuration values that class
 * takes. A board setup with no case in the chosen branch ends in NotSupportedException, so the M.2
 * and no-replica setups, which appear only in the no-switch branch, are rejected when UseSwitch is
 * set.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;
using System;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public static class CalibrationChannelFactory
    {
        /// <summary>
        /// The version argument selects the generation branches below, while the trace-based
        /// channels also receive config.Version; both are passed on as they are.
        /// </summary>
        public static CalibrationChannel Get(PCIeConnections_BoardSetupE boardSetup, PCIeConnections_VersionE version, PCIeConnectionConfiguration config)
        {
            if (config.UseSwitch)
            {
                return GetWithSwitch(boardSetup, version, config);
            }

            return GetWithoutSwitch(boardSetup, version, config);
        }

        /// <summary>
        /// Channels with a switch. For CBB_CLB only Gen4 gets the trace-numbered channel; any other
        /// version, Gen5 included, gets the generic CBB/CLB channel built from the version.
        /// </summary>
        private static CalibrationChannel GetWithSwitch(PCIeConnections_BoardSetupE boardSetup, PCIeConnections_VersionE version, PCIeConnectionConfiguration config)
        {
            switch (boardSetup)
            {
                case PCIeConnections_BoardSetupE.No_Board:
                    throw new NotImplementedException();
                case PCIeConnections_BoardSetupE.Asic_DUT_Cal:
                    // With a switch, Gen4 and Gen5 get the fixture-based ASIC channel; older
                    // generations fall through to the Gen3-and-older drawing.
                    if (version == PCIeConnections_VersionE.Gen4 || version == PCIeConnections_VersionE.Gen5)
                    {
                        return new CalibrationChannelAsicGen45WithSwitch(config.PCIe45AsicFixture, config);
                    }
                    return new CalibrationChannelAsicGen3AndOlderWithSwitch();
                case PCIeConnections_BoardSetupE.CBBR_CBB_CLB:
                    return new CalibrationChannelCbbrCbbClbWithSwitch(version);
                case PCIeConnections_BoardSetupE.CBB_CLB:
                    if (version == PCIeConnections_VersionE.Gen4)
                    {
                        return new CalibrationChannelCbbClbGen4WithSwitch(config.PCIe45HwIsiTraceNumber, config.PCIe45MockTraceNumber, config.PCIeProductType, config.Version);
                    }
                    // The flag is true only when the product type is GenericRootComplex; every
                    // other product type gives false.
                    return new CalibrationChannelCbbClbWithSwitch(version, config.PCIeProductType == PCIeProductTypeE.GenericRootComplex);
                case PCIeConnections_BoardSetupE.U2_CBB_CLB:
                    // Same flag: in CalibrationChannelU2WithSwitch true makes the CLB take the
                    // switch cable and the CBB drive the outputs, and false swaps them.
                    return new CalibrationChannelU2WithSwitch(config.PCIeProductType == PCIeProductTypeE.GenericRootComplex);
                default:
                    throw new NotSupportedException();
            }

        }

        /// <summary>
        /// Channels without a switch. Here both Gen4 and Gen5 take the trace-numbered CBB/CLB
        /// channel. The ASIC fixture channel gets a last flag that is false for
        /// Asic_DUT_Cal_No_Replica and true for Asic_DUT_Cal.
        /// </summary>
        private static CalibrationChannel GetWithoutSwitch(PCIeConnections_BoardSetupE boardSetup, PCIeConnections_VersionE version, PCIeConnectionConfiguration config)
        {
            switch (boardSetup)
            {
                case PCIeConnections_BoardSetupE.No_Board:
                    throw new NotImplementedException();
                case PCIeConnections_BoardSetupE.Asic_DUT_Cal_No_Replica:
                    if (version == PCIeConnections_VersionE.Gen4 || version == PCIeConnections_VersionE.Gen5)
                    {
                        return new CalibrationChannelAsicGen45(config.PCIe45AsicFixture, config, false);
                    }
                    throw new NotImplementedException();
                case PCIeConnections_BoardSetupE.Asic_DUT_Cal:
                    if (version == PCIeConnections_VersionE.Gen4 || version == PCIeConnections_VersionE.Gen5)
                    {
                        return new CalibrationChannelAsicGen45(config.PCIe45AsicFixture, config, true);
                    }
                    return new CalibrationChannelAsicGen3AndOlder();
                case PCIeConnections_BoardSetupE.CBBR_CBB_CLB:
                    return new CalibrationChannelCbbrCbbClb(version);
                case PCIeConnections_BoardSetupE.CBB_CLB:
                    if (version == PCIeConnections_VersionE.Gen4 || version == PCIeConnections_VersionE.Gen5)
                    {
                        return new CalibrationChannelCbbClbGenWithTrace(config.PCIe45HwIsiTraceNumber, config.PCIe45MockTraceNumber, config.PCIeProductType, config.Version, false);
                    }
                    return new CalibrationChannelCbbClb(version, config.PCIeProductType == PCIeProductTypeE.GenericRootComplex);
                case PCIeConnections_BoardSetupE.U2_CBB_CLB:
                    return new CalibrationChannelU2(config.PCIeProductType == PCIeProductTypeE.GenericRootComplex);
                case PCIeConnections_BoardSetupE.M2_CBB_CLB:
                    // Both M.2 orderings build the same channel with its last argument true. When
                    // a second HW ISI trace number is set, the overload taking both M.2 trace
                    // numbers is used; otherwise only the first is passed.
                    if (config.M2SecondHwIsiTraceNumber.HasValue)
                    {
                        return new CalibrationChannelCbbClbGenWithTrace(config.M2FirstHwIsiTraceNumber, config.M2SecondHwIsiTraceNumber.Value, config.PCIe45MockTraceNumber, config.PCIeProductType, config.Version, true);
                    }
                    return new CalibrationChannelCbbClbGenWithTrace(config.M2FirstHwIsiTraceNumber, config.PCIe45MockTraceNumber, config.PCIeProductType, config.Version, true);
                case PCIeConnections_BoardSetupE.M2_CLB_CBB:
                    if (config.M2SecondHwIsiTraceNumber.HasValue)
                    {
                        return new CalibrationChannelCbbClbGenWithTrace(config.M2FirstHwIsiTraceNumber, config.M2SecondHwIsiTraceNumber.Value, config.PCIe45MockTraceNumber, config.PCIeProductType, config.Version, true);
                    }
                    return new CalibrationChannelCbbClbGenWithTrace(config.M2FirstHwIsiTraceNumber, config.PCIe45MockTraceNumber, config.PCIeProductType, config.Version, true);
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
