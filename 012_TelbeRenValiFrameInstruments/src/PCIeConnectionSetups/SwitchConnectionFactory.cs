/*
 * Picks the switch setup class: Asic_DUT_Cal gets ScopeSwitchConnection, and every other board
 * setup gets the plain SwitchConnection.
 */
using PCIeProduct = TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public static class SwitchConnectionFactory
    {
        public static SwitchConnection Get(PCIeConnectionConfiguration config)
        {
            if (config.BoardSetup == PCIeProduct.PCIeConnections_BoardSetupE.Asic_DUT_Cal)
            {
                return new ScopeSwitchConnection(config);
            }

            return new SwitchConnection(config);
        }
    }
}
