/*
 * Decides which PCIe test capabilities the program offers, based on the current product group and
 * the features reported by the feature manager. IsFeatureAvailable is the core: it derives a flag
 * for each test type and data rate, then returns the one asked for. The spec version, interface,
 * test type and data rate queries build on it by ORing over rates or test types. The switch, BER
 * reader and multi-channel checks ask the feature manager directly. Nothing is cached, since both
 * properties are read on every call, so answers follow the current product group and feature
 * state.
 */
using TelbeRen.ValiFrame.Base;
using System;

namespace TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct
{
    public static class PCIeFeatures
    {
        private static ProductGroupE ProductGroup => ProgramInformation.ProductGroup;
        private static VFFeatureManager FeatureManager => VFFeatureManager.Instance;

        /// <summary>
        /// For MultiLane, a spec version is available when its data rate is, and V5.0 and V6.0
        /// never are. For IQ_Care_Infiniium it depends directly on feature groups. Other product
        /// groups give false, and a spec version missing from an inner switch throws
        /// NotImplementedException.
        /// </summary>
        public static bool IsSpecVersionAvailable(PCIeSpecVersionE pcieSpecVersion)
        {
            switch (ProductGroup)
            {
                case ProductGroupE.MultiLane:
                    switch (pcieSpecVersion)
                    {
                        case PCIeSpecVersionE.V1_0a:
                        // Goes through IsDataRateAvailable, so a rate counts here only through
                        // Cal, Rx or RxSetup, never through Eq alone.
                        case PCIeSpecVersionE.V1_1: return IsDataRateAvailable(DataRateE._2_5G);
                        case PCIeSpecVersionE.V2_0: return IsDataRateAvailable(DataRateE._5_0G);
                        case PCIeSpecVersionE.V_3_0: return IsDataRateAvailable(DataRateE._8_0G);
                        case PCIeSpecVersionE.V_4_0: return IsDataRateAvailable(DataRateE._16_0G);
                        case PCIeSpecVersionE.V_5_0: return false;
                        case PCIeSpecVersionE.V_6_0: return false;
                        default: throw new NotImplementedException();
                    }

                case ProductGroupE.IQ_Care_Infiniium:
                    switch (pcieSpecVersion)
                    {
                        case PCIeSpecVersionE.V1_0a:
                        case PCIeSpecVersionE.V1_1:
                        case PCIeSpecVersionE.V2_0:
                        case PCIeSpecVersionE.V_3_0:
                        case PCIeSpecVersionE.V_4_0:
                            // Any one of these four Rx features unlocks every version up to 4.0,
                            // regardless of interface; IsInterfaceAvailable narrows this per
                            // interface.
                            return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx3) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx4) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx6) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx5);
                        case PCIeSpecVersionE.V_5_0: return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxCcix3) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxCcix4) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxCcix6) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxCcix5);
                        case PCIeSpecVersionE.V_6_0: return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx7);
                        default: throw new NotImplementedException();
                    }

                default: return false;
            }

        }

        public static bool IsInterfaceAvailable(PCIeInterfaceTypeE pcieInterface, PCIeSpecVersionE specVersion)
        {
            switch (ProductGroup)
            {
                case ProductGroupE.MultiLane:
                    // MultiLane ignores specVersion. M2 is never offered, U2 needs the USB3_0U2
                    // feature plus Rx or Eq at 8.0G, and every other interface needs Rx at any
                    // rate.
                    if (pcieInterface == PCIeInterfaceTypeE.M2)
                        return false;
                    if (pcieInterface == PCIeInterfaceTypeE.U2)
                        return FeatureManager.FeatureAvailable(VFFeatureE.USB3_0U2) && (IsFeatureAvailable(DataRateE._8_0G, PCIeTestTypeE.Rx) || IsFeatureAvailable(DataRateE._8_0G, PCIeTestTypeE.Eq));
                    else
                        return IsTestTypeAvailable(PCIeTestTypeE.Rx);

                case ProductGroupE.IQ_Care_Infiniium:
                    // Each interface maps to one Rx feature for versions up to 4.0 and one Ccix
                    // feature for 5.0. Combinations not listed break out to the final false, for
                    // example Cem with V6.0, or U2 and M2 below V3.0. Unlike
                    // IsSpecVersionAvailable, unknown values do not throw here.
                    switch (pcieInterface)
                    {
                        case PCIeInterfaceTypeE.Asic:
                            switch (specVersion)
                            {
                                case PCIeSpecVersionE.V1_0a:
                                case PCIeSpecVersionE.V1_1:
                                case PCIeSpecVersionE.V2_0:
                                case PCIeSpecVersionE.V_3_0:
                                case PCIeSpecVersionE.V_4_0:
                                    return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx3);
                                case PCIeSpecVersionE.V_5_0:
                                    return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxCcix3);
                                case PCIeSpecVersionE.V_6_0:
                                    return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx7);
                            }

                            break;
                        case PCIeInterfaceTypeE.Cem:
                            switch (specVersion)
                            {
                                case PCIeSpecVersionE.V1_0a:
                                case PCIeSpecVersionE.V1_1:
                                case PCIeSpecVersionE.V2_0:
                                case PCIeSpecVersionE.V_3_0:
                                case PCIeSpecVersionE.V_4_0:
                                    return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx4);
                                case PCIeSpecVersionE.V_5_0:
                                    return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxCcix4);
                            }

                            break;
                        case PCIeInterfaceTypeE.U2:
                            switch (specVersion)
                            {
                                case PCIeSpecVersionE.V_3_0:
                                case PCIeSpecVersionE.V_4_0:
                                    return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx5);
                                case PCIeSpecVersionE.V_5_0:
                                    return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxCcix5);
                            }

                            break;
                        case PCIeInterfaceTypeE.M2:
                            switch (specVersion)
                            {
                                case PCIeSpecVersionE.V_3_0:
                                case PCIeSpecVersionE.V_4_0:
                                    return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx6);
                                case PCIeSpecVersionE.V_5_0:
                                    return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxCcix6);
                            }

                            break;
                    }

                    break;

            }

            // Reached by other product groups and by every interface/version pair not matched
            // above.
            return false;
        }


        public static bool IsAnyFeatureAvailable()
        {
            // Covers all four test types at every rate through IsTestTypeAvailable, so one call
            // can run the full flag derivation up to 24 times.
            return IsTestTypeAvailable(PCIeTestTypeE.Cal) || IsTestTypeAvailable(PCIeTestTypeE.Rx) || IsTestTypeAvailable(PCIeTestTypeE.RxSetup) || IsTestTypeAvailable(PCIeTestTypeE.Eq);
        }

        public static bool IsTestTypeAvailable(PCIeTestTypeE testType)
        {
            // Rates are tried from lowest to highest, and the first true ends the search.
            return IsFeatureAvailable(DataRateE._2_5G, testType) || IsFeatureAvailable(DataRateE._5_0G, testType) || IsFeatureAvailable(DataRateE._8_0G, testType) || IsFeatureAvailable(DataRateE._16_0G, testType) || IsFeatureAvailable(DataRateE._32_0G, testType) || IsFeatureAvailable(DataRateE._64_0G, testType);
        }

        public static bool IsDataRateAvailable(DataRateE dataRate)
        {
            // Eq is left out, so a rate counts as available only through Cal, Rx or RxSetup.
            return IsFeatureAvailable(dataRate, PCIeTestTypeE.Cal) || IsFeatureAvailable(dataRate, PCIeTestTypeE.Rx) || IsFeatureAvailable(dataRate, PCIeTestTypeE.RxSetup);
        }

        public static bool IsFeatureAvailable(DataRateE dataRate, PCIeTestTypeE testType)
        {
            // All flags start false, so for a product group not handled below every query returns
            // false.
            bool cal2_5G = false, cal5_0G = false, cal8_0G = false, cal16_0G = false, cal32_0G = false, cal64_0G = false;
            bool rx2_5G = false, rx5_0G = false, rx8_0G = false, rx16_0G = false, rx32_0G = false, rx64_0G = false;
            bool eq8_0G = false, eq16_0G = false, eq32_0G = false, eq64_0G = false;

            switch (ProductGroup)
            {
                case ProductGroupE.MultiLane:
                    // For MultiLane, Rx3 or Rx4 gives 16.0G and, through the cascade, every lower
                    // rate. The PCIe16G and NV16G terms are the same on each of the three lower
                    // lines, so 2.5G, 5.0G and 8.0G always end with equal values. 32.0G and 64.0G
                    // are never set for this group.
                    rx16_0G = FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx3) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx4);
                    rx8_0G = rx16_0G || FeatureManager.FeatureAvailable(VFFeatureE.PCIe16G) || FeatureManager.FeatureAvailable(VFFeatureE.NV16G);
                    rx5_0G = rx8_0G || FeatureManager.FeatureAvailable(VFFeatureE.PCIe16G) || FeatureManager.FeatureAvailable(VFFeatureE.NV16G);
                    rx2_5G = rx5_0G || FeatureManager.FeatureAvailable(VFFeatureE.PCIe16G) || FeatureManager.FeatureAvailable(VFFeatureE.NV16G);
                    // Eq needs Rx at the same rate plus PCIeEq. For example, Rx3 with PCIeEq gives
                    // Eq at 8.0G and 16.0G, while Rx3 alone gives no Eq.
                    eq16_0G = rx16_0G && FeatureManager.FeatureAvailable(VFFeatureE.PCIeEq);
                    eq8_0G = rx8_0G && FeatureManager.FeatureAvailable(VFFeatureE.PCIeEq);

                    // Cal mirrors Rx at each rate.
                    cal16_0G = rx16_0G;
                    cal8_0G = rx8_0G;
                    cal5_0G = rx5_0G;
                    cal2_5G = rx2_5G;
                    break;

                case ProductGroupE.IQ_Care_Infiniium:
                    // 64.0G comes only from Rx7 and is not cascaded downward, so with Rx7 alone
                    // 64.0G is available while 16.0G and all lower rates are not.
                    rx64_0G = FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx7);

                    rx32_0G = FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxCcix3) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxCcix4) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxCcix6) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxCcix5);
                    // Any Ccix feature gives 32.0G and, through rx32_0G, 16.0G and every lower
                    // rate. Any of Rx3–Rx6 gives 16.0G and below, but not 32.0G.
                    rx16_0G = rx32_0G || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx3) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx4) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx6) || FeatureManager.FeatureAvailable(VFFeatureE.PCIeRx5);
                    // The chained assignment copies rx16_0G into all three lower rates.
                    rx2_5G = rx5_0G = rx8_0G = rx16_0G;

                    // Same Eq rule as for MultiLane, extended to 32.0G and 64.0G.
                    eq64_0G = rx64_0G && FeatureManager.FeatureAvailable(VFFeatureE.PCIeEq);
                    eq32_0G = rx32_0G && FeatureManager.FeatureAvailable(VFFeatureE.PCIeEq);
                    eq16_0G = rx16_0G && FeatureManager.FeatureAvailable(VFFeatureE.PCIeEq);
                    eq8_0G = rx8_0G && FeatureManager.FeatureAvailable(VFFeatureE.PCIeEq);

                    cal64_0G = rx64_0G;
                    cal32_0G = rx32_0G;
                    cal16_0G = rx16_0G;
                    cal8_0G = rx8_0G;
                    cal5_0G = rx5_0G;
                    cal2_5G = rx2_5G;
                    break;

            }

            // Picks the flag for the requested pair. RxSetup shares the Rx flags, and an unlisted
            // rate falls through to false.
            switch (testType)
            {
                case PCIeTestTypeE.Cal:
                    switch (dataRate)
                    {
                        case DataRateE._2_5G: return cal2_5G;
                        case DataRateE._5_0G: return cal5_0G;
                        case DataRateE._8_0G: return cal8_0G;
                        case DataRateE._16_0G: return cal16_0G;
                        case DataRateE._32_0G: return cal32_0G;
                        case DataRateE._64_0G: return cal64_0G;
                    }
                    break;

                case PCIeTestTypeE.Rx:
                case PCIeTestTypeE.RxSetup:
                    switch (dataRate)
                    {
                        case DataRateE._2_5G: return rx2_5G;
                        case DataRateE._5_0G: return rx5_0G;
                        case DataRateE._8_0G: return rx8_0G;
                        case DataRateE._16_0G: return rx16_0G;
                        case DataRateE._32_0G: return rx32_0G;
                        case DataRateE._64_0G: return rx64_0G;
                    }
                    break;
                case PCIeTestTypeE.Eq:
                    switch (dataRate)
                    {
                        // Eq is never offered at 2.5G or 5.0G, whatever features are present.
                        case DataRateE._2_5G:
                        case DataRateE._5_0G:
                            return false;
                        case DataRateE._8_0G:
                            return eq8_0G;
                        case DataRateE._16_0G:
                            return eq16_0G;
                        case DataRateE._32_0G:
                            return eq32_0G;
                        case DataRateE._64_0G:
                            return eq64_0G;
                    }
                    break;

            }
            // Reached for any test type or rate not matched above.
            return false;
            
        }

        public static bool IsBerReaderAvailable()
        {
            // A single feature check, independent of product group, like the Rx switch and
            // multi-channel checks below.
            return FeatureManager.FeatureAvailable(VFFeatureE.PCIeBerReader);
        }

        public static bool IsPowerSwitchAvailable()
        {
            // IQ_Care_Infiniium always reports a power switch without consulting the feature
            // manager. MultiLane needs PCIeDcSupplySwitch, and other groups get false.
            switch (ProductGroup)
            {
                case ProductGroupE.MultiLane: return FeatureManager.FeatureAvailable(VFFeatureE.PCIeDcSupplySwitch);
                case ProductGroupE.IQ_Care_Infiniium: return true;
                default: return false;
            }
            
        }

        public static bool IsRxSwitchAvailable()
        {
            return FeatureManager.FeatureAvailable(VFFeatureE.PCIeRxSwitch);
        }

        public static bool IsMultiChannelAvailable()
        {
            return FeatureManager.FeatureAvailable(VFFeatureE.PCIeMultiChannel);
        }
    }
}
