/*
 * Chooses the top-level diagram group from the configuration's diagram type, then by board setup,
 * switch use, PCIe version or product type. Unknown diagram types throw NotSupportedException.
 */
using System;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public static class SetupGroupFactory
    {
        public static Group Get(PCIeConnectionConfiguration config)
        {
            switch (config.DiagramType)
            {
                case ConnectionDiagramTypeE.Calibration:
                    switch (config.BoardSetup)
                    {
                        case PCIeConnections_BoardSetupE.Fixture_RootComplex:
                            // A root complex fixture gets the switch calibration group when a
                            // switch is configured, and the direct calibration group otherwise.
                            if (config.UseSwitch)
                            {
                                return new CalibrationWithSwitchGroup(config);
                            }
                            return new CalibrationDirectGroup(config);
                        case PCIeConnections_BoardSetupE.Asic_DUT_Cal_No_Replica:
                            {
                                // Gen4 and Gen5 calibrate through a channel and every other
                                // version connects directly. Example: a Gen3 setup with this board
                                // returns CalibrationDirectGroup.
                                if (config.Version == PCIeConnections_VersionE.Gen4 || config.Version == PCIeConnections_VersionE.Gen5)
                                {
                                    return new CalibrationWithChannelGroup(config);
                                }
                                return new CalibrationDirectGroup(config);
                            }
                        // Every other board setup calibrates through a channel, whatever the
                        // version.
                        default:
                             return new CalibrationWithChannelGroup(config);
                    }
                case ConnectionDiagramTypeE.RxTest:
                    // Only a generic root complex product gets the root complex Rx group; every
                    // other product type gets the end point group.
                    if (config.PCIeProductType == PCIeProductTypeE.GenericRootComplex)
                    {
                        return new RxRootComplexTestGroup(config);
                    }
                    return new RxEndPointTestGroup(config);
                case ConnectionDiagramTypeE.LinkEqTxTest:
                    return new TxLinkEqualizationGroup(config);
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
