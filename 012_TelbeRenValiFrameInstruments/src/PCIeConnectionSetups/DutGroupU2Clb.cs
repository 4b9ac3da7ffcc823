/*
 * Shows a horizontal U2 CLB plugged into a U2 host DUT. Data, the reference clock input and the
 * reference clock output come from the CLB, while power enters through the DUT. PlaceElements only
 * positions the two boards and adds the plugging line; no cables are made.
 */
using TelbeRen.ValiFrame.Base.Drawing;


namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    class DutGroupU2Clb : DutGroup
    {
        private readonly Board m_Dut;
        private readonly Board m_Clb;

        public DutGroupU2Clb()
        {
            m_Dut = new U2HostDut(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_Dut);

            m_Clb = new U2CLBHorizontal(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_Clb);
        }

        public override SmaDifferentialPair DataOutputs
        {
            get { return m_Clb.Tx; }
        }

        public override SmaDifferentialPair DataInputs
        {
            get { return m_Clb.Rx; }
        }

        public override SmaDifferentialPair RefClockInputs
        {
            get { return m_Clb.RefClkIn; }
        }

        public override VFConnectionPoint RefClockOutput
        {
            // Read through RefClockInputs, so it is the positive leg of the CLB's reference clock
            // pair.
            get { return RefClockInputs.Positive; }
        }

        public override VFConnectionPoint PowerInput
        {
            get { return m_Dut.PowerIn; }
        }

        public override string Description
        {
            get { return "test fixture"; }
        }

        public override void PlaceElements()
        {
            m_Dut.SetLocation(0, 0);
            // The CLB is set at (85, 75) over the DUT and drawn above it because of the higher
            // Zindex.
            m_Clb.SetLocation(85, 75);
            m_Clb.Zindex = m_Dut.Zindex + 1;

            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_Clb.Description + " into the " + m_Dut.Description + " (Device under Test).");
        }
    }
}
