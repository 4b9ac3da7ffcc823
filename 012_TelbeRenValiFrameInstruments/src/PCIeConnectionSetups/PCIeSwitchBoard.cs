/*
 * Loads the PCIeSwitchBoard.vfi instrument and names it after the prefix, and looks up its
 * connectors by lane number.
 */
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class PCIeSwitchBoard : VFDrawingInstrument
    {
        private readonly string m_NamePrefix;

        public PCIeSwitchBoard(string namePrefix, string root) : base("Instruments\\PCIeSwitchBoard.vfi", root)
        {
            m_NamePrefix = namePrefix;
            Name = m_NamePrefix + "SwitchBoard";
        }

        public VFConnectionPoint GetConnector(int laneNumber)
        {
            // The connector is found by the bare lane number and then renamed; for example, prefix
            // "Rxp" and lane 3 give "Rxp3".
            var connector = GetPointFromName(laneNumber.ToString());
            connector.Name = m_NamePrefix + laneNumber;
            return connector;
        }
    }
}
