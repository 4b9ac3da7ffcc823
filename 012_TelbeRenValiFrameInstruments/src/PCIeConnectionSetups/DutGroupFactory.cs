/*
 * Chooses which DUT drawing group a PCIe connection setup uses. The choice depends on the board
 * setup, the PCIe generation and whether a switch is used, and for some boards also on whether the
 * test is a Tx equalization test, on the product type and on whether a repeater is needed. Get
 * only dispatches on the switch flag; each branch maps board setups to a concrete group and throws
 * for combinations it does not draw. Gen4 and Gen5 count as needing a trace, which selects fixture
 * or CEM-with-trace groups in place of plain boards.
 */
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;
using System;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public static class DutGroupFactory
    {
        #region Public Functions

        /// <summary>
        /// Both branches are public as well, so callers can request one directly regardless of
        /// UseSwitch.
        /// </summary>
        public static DutGroup Get(PCIeConnectionConfiguration config)
        {
            if (config.UseSwitch)
            {
                return GetWithSwitch(config);
            }
            else
            {
                return GetWithoutSwitch(config);
            }
        }

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// With a switch, No_Board and CBB_CLB_DUT throw NotImplementedException. Any setup not
        /// listed, including both M.2 setups, throws NotSupportedException.
        /// </summary>
        public static DutGroup GetWithSwitch(PCIeConnectionConfiguration config)
        {
            switch (config.BoardSetup)
            {
                case PCIeConnections_BoardSetupE.No_Board:
                    throw new NotImplementedException();

                case PCIeConnections_BoardSetupE.Generic_DUT:
                    return new DutGroupGenericWithSwitch();

                case PCIeConnections_BoardSetupE.Asic_DUT_Test:
                    if (!config.IsEqTxTest && NeedsTrace(config.Version))
                    {
                        return new DutGroupAsicWithFixtureAndSwitch(config.PCIe45AsicFixture, config);
                    }
                    else
                    {
                        return new DutGroupAsicWithSwitch();
                    }

                case PCIeConnections_BoardSetupE.CBB_DUT:
                    // Unlike the Asic case and the no-switch path, this branch picks the trace
                    // group for Gen4 or Gen5 without looking at IsEqTxTest.
                    if (NeedsTrace(config.Version))
                    {
                        return new DutGroupCemWithTraceWithSwitch(config);
                    }
                    else
                    {
                        return new DutGroupCbbWithSwitch(config.Version);
                    }

                case PCIeConnections_BoardSetupE.CBBR_CBB_DUT:
                    return new DutGroupCbbrCbbWithSwitch(config.Version);

                case PCIeConnections_BoardSetupE.CLB_DUT:
                    // The trace is checked before the repeater here, so a Gen4 or Gen5 CLB with a
                    // switch never gets the repeater group. Without a switch, the order is
                    // reversed.
                    if (NeedsTrace(config.Version))
                    {
                        return new DutGroupCemWithTraceWithSwitch(config);
                    }
                    if (config.IsRepeaterNecessary)
                    {
                        return new DutGroupClbRepeaterWithSwitch(config.Version);
                    }
                    else
                    {
                        return new DutGroupClbWithSwitch(config.Version);
                    }

                case PCIeConnections_BoardSetupE.U2_CBB_DUT:
                    return new DutGroupU2CbbWithSwitch();

                case PCIeConnections_BoardSetupE.CBB_CLB_DUT:
                    throw new NotImplementedException();

                case PCIeConnections_BoardSetupE.U2_CLB_DUT:
                    return new DutGroupU2ClbWithSwitch();

                default:
                    throw new NotSupportedException();
            }
        }

        public static DutGroup GetWithoutSwitch(PCIeConnectionConfiguration config)
        {
            switch (config.BoardSetup)
            {
                case PCIeConnections_BoardSetupE.No_Board:
                    throw new NotImplementedException();

                case PCIeConnections_BoardSetupE.Generic_DUT:
                    return new DutGroupGeneric();

                case PCIeConnections_BoardSetupE.Asic_DUT_Test:
                    if (!config.IsEqTxTest && NeedsTrace(config.Version))
                    {
                        return new DutGroupAsicWithFixture(config.PCIe45AsicFixture, config);
                    }
                    else
                    {
                        return new DutGroupAsic();
                    }

                case PCIeConnections_BoardSetupE.CBB_DUT:
                    if (!config.IsEqTxTest && NeedsTrace(config.Version))
                    {
                        return new DutGroupCemWithTrace(config, false);
                    }
                    else
                    {
                        return new DutGroupCbb(config.Version, false);
                    }

                case PCIeConnections_BoardSetupE.CBBR_CBB_DUT:
                    return new DutGroupCbbrCbb(config.Version);

                case PCIeConnections_BoardSetupE.CLB_DUT:
                    // The repeater comes first: with IsRepeaterNecessary set, the repeater group
                    // is returned for any version, and its constructor accepts only Gen2 and Gen3.
                    if (config.IsRepeaterNecessary)
                    {
                        return new DutGroupClbRepeater(config.Version);
                    }
                    else if (!config.IsEqTxTest && NeedsTrace(config.Version))
                    {
                        return new DutGroupCemWithTrace(config, false);
                    }
                    else
                    {
                        return new DutGroupClb(config.Version, false);
                    }

                case PCIeConnections_BoardSetupE.U2_CBB_DUT:
                    return new DutGroupU2Cbb();

                case PCIeConnections_BoardSetupE.U2_CLB_DUT:
                    return new DutGroupU2Clb();

                // For M.2 boards, a Tx equalization test uses a plain CLB or CBB group with its
                // second argument set to true, chosen by product type. A root complex gets the
                // CLB, an endpoint gets the CBB, and any other type throws. Other tests use the
                // CEM-with-trace group, also with true.
                case PCIeConnections_BoardSetupE.M2_CBB_DUT:
                    if (config.IsEqTxTest)
                    {
                        if (config.PCIeProductType == PCIeProductTypeE.GenericRootComplex)
                        {
                            return new DutGroupClb(config.Version, true);
                        }
                        else if (config.PCIeProductType == PCIeProductTypeE.GenericEndPoint)
                        {
                            return new DutGroupCbb(config.Version, true);
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                    else
                    {
                        return new DutGroupCemWithTrace(config, true);
                    }

                case PCIeConnections_BoardSetupE.M2_CLB_DUT:
                    if (config.IsEqTxTest)
                    {
                        return new DutGroupClb(config.Version, true);
                    }
                    else
                    {
                        return new DutGroupCemWithTrace(config, true);
                    }

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// True only for Gen4 and Gen5; Gen2, Gen3 and any other value give false.
        /// </summary>
        private static bool NeedsTrace(PCIeConnections_VersionE version)
        {
            return version == PCIeConnections_VersionE.Gen4 || version == PCIeConnections_VersionE.Gen5;
        }
        #endregion Private Functions
    }
}
