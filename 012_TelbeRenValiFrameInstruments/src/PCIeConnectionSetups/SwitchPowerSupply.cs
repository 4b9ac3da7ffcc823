/*
 * Combines a PC power supply, scaled to width 192, with a power switch, scaled to width 240.
 * PlaceElements adds both, puts the supply to the right of the switch, and then draws the link
 * from the switch's power output to the supply's power input, along with an instruction line. The
 * supply's output is the group's power output.
 */
using System.Drawing;
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class SwitchPowerSupply : PowerSupplyGroup
    {
        private readonly PCPowerSupply m_PCPowerSupply;
        private readonly PowerSwitch m_PowerSwitch;
        private readonly int m_Channel;

        public SwitchPowerSupply(int channel, string root)
        {
            m_PCPowerSupply = new PCPowerSupply(root);
            m_PCPowerSupply.ScaleToWidth(192);
            m_PowerSwitch = new PowerSwitch(channel, root);
            m_Channel = channel;
            m_PowerSwitch.ScaleToWidth(240);
        }

        public override VFConnectionPoint PowerOutput => m_PCPowerSupply.PowerOutput;

        public override string Description => m_PCPowerSupply.Description + " " + m_PowerSwitch.Description;

        public override void PlaceElements()
        {
            m_DrawingObjects.Add(m_PCPowerSupply);
            // The supply's X equals the switch width, so it sits just right of the switch; its Y
            // is unchanged.
            m_PCPowerSupply.SetLocation(m_PowerSwitch.Size.Width, m_PCPowerSupply.Location.Y);
            m_DrawingObjects.Add(m_PowerSwitch);

            // Connections are added here, so a separate AddConnections call after PlaceElements
            // would add a second link and a second instruction line.
            AddConnections();
        }

        public override void AddConnections()
        {
            m_DescriptionBuilder.AppendLineNeutral(
                "- Connect Channel " + m_Channel + " of the Power Switch to the Power Supply");
            var connection = new VFConnection(m_PCPowerSupply, m_PCPowerSupply.PowerInput, m_PowerSwitch,
                m_PowerSwitch.PowerOutput);
            connection.Smooth = true;
            // A horizontal edge point is added to shape the smoothed connection.
            connection.AddEdgePointHorizontal();
            DrawingObjects.Add(connection);
        }
    }
}
