/*
 * Returns a plain supply when no power switch is used, otherwise a switched supply on the given
 * channel; both use SetupCreator's root folder.
 */
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public static class PowerSupplyGroupFactory
    {
        public static PowerSupplyGroup Get(bool usePowerSwitch, int powerSwitchChannel)
        {
            if (!usePowerSwitch)
            {
                return new PowerSupply(SetupCreator.RootFolder);
            }
            return new SwitchPowerSupply(powerSwitchChannel, SetupCreator.RootFolder);
        }
    }
}
