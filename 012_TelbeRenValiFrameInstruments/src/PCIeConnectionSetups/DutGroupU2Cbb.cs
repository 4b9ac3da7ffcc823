/*
 * Shows a U2 device DUT plugged into a CBB, with every signal the group exposes taken from the
 * CBB: Tx, Rx, reference clock input and power input. PlaceElements only positions the two boards
 * and adds the plugging instruction; no cables are created here.
 */
using TelbeRen.ValiFrame.Base.Drawing;


namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    class DutGroupU2Cbb : DutGroup
    {
        private readonly Board m_Cbb;
        private readonly Board m_Dut;

        public DutGroupU2Cbb()
        {
            m_Cbb = new U2CBB(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_Cbb);

            m_Dut = new U2DeviceDut(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_Dut);
        }

        public override SmaDifferentialPair DataOutputs
        {
            get
            {
                return m_Cbb.Tx;
            }
        }

        public override SmaDifferentialPair DataInputs
        {
            get { return m_Cbb.Rx; }
        }

        public override SmaDifferentialPair RefClockInputs
        {
            get { return m_Cbb.RefClkIn; }
        }

        public override VFConnectionPoint PowerInput
        {
            get { return m_Cbb.PowerIn; }
        }

        public override string Description
        {
            get { return "test fixture"; }
        }

        public override void PlaceElements()
        {
            // The CBB sits 136 down and the DUT 140 to the right at the top. The higher Zindex
            // draws the DUT over the CBB it plugs into.
            m_Cbb.SetLocation(0, 136);
            m_Dut.SetLocation(140, 0);
            m_Dut.Zindex = m_Cbb.Zindex + 1;

            // The instruction names the DUT first and the CBB as its host.
            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_Dut.Description + " (Device under Test) into the " + m_Cbb.Description + ".");
        }
    }
}
