/*
 * Supplies the power source drawn in PCIe diagrams. PowerSupplyGroup is the abstract group that
 * exposes a single power output and a description. PowerSupply fills it with a PC power supply
 * drawing scaled to 192 wide.
 */
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class PowerSupply : PowerSupplyGroup
    {
        private readonly PCPowerSupply m_PCPowerSupply;

        public PowerSupply(string root)
        {
            m_PCPowerSupply = new PCPowerSupply(root);
            m_PCPowerSupply.ScaleToWidth(192f);
        }

        public override VFConnectionPoint PowerOutput
        {
            get { return m_PCPowerSupply.PowerOutput; }
        }

        public override string Description
        {
            get { return m_PCPowerSupply.Description; }
        }

        public override void PlaceElements()
        {
            // The supply joins the group's drawing list only here, so it is not drawn until
            // PlaceElements runs.
            m_DrawingObjects.Add(m_PCPowerSupply);
        }
    }

    public abstract class PowerSupplyGroup : Group, IDescribable, ISinglePowerSource
    {
        public abstract VFConnectionPoint PowerOutput { get; }
        public abstract string Description { get; }
    }
}
