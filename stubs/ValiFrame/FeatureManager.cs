// Stand-in for the framework's licensing: the product group of the running program and the
// feature manager. No licence is installed here, so the feature manager grants no feature.
namespace TelbeRen.ValiFrame.Base
{
    public enum ProductGroupE
    {
        MultiLane,
        IQ_Care_Infiniium,
    }

    public static class ProgramInformation
    {
        /// <summary>The product group the program runs as; the host sets it.</summary>
        public static ProductGroupE ProductGroup { get; set; }
    }

    public enum VFFeatureE
    {
        PCIeRx3,
        PCIeRx4,
        PCIeRx5,
        PCIeRx6,
        PCIeRx7,
        PCIeRxCcix3,
        PCIeRxCcix4,
        PCIeRxCcix5,
        PCIeRxCcix6,
        USB3_0U2,
        PCIe16G,
        NV16G,
        PCIeEq,
        PCIeBerReader,
        PCIeDcSupplySwitch,
        PCIeRxSwitch,
        PCIeMultiChannel,
    }

    public class VFFeatureManager
    {
        public static VFFeatureManager Instance { get; } = new VFFeatureManager();

        /// <summary>True only for a licensed feature; without a licence nothing is licensed.</summary>
        public bool FeatureAvailable(VFFeatureE feature)
        {
            return false;
        }
    }
}
