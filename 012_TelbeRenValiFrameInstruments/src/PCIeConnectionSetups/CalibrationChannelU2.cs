/*
 * Models the calibration fixture as a base board (CBB) with a link board (CLB) drawn plugged into
 * it. The constructor builds both boards, and a flag decides which board supplies the receive pair
 * and which the transmit pair; the data properties read through those two chosen references.
 * PlaceElements positions the boards, sets the group bounds and appends the plugging instruction
 * to the shared description text.
 */
using TelbeRen.ValiFrame.Base.Drawing;


namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    class CalibrationChannelU2 : CalibrationChannel
    {
        private readonly Board m_CBB;
        private readonly Board m_CLB;
        private readonly Board m_InputBoard;
        private readonly Board m_OutputBoard;

        public CalibrationChannelU2(bool isSystemCalibrationFixture)
        {
            m_CBB = new U2CBB(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_CBB);

            m_CLB = new U2CLB(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_CLB);

            // With the flag set, inputs come from the CLB's Rx and outputs from the CBB's Tx;
            // otherwise the roles swap, so the two directions always use different boards.
            if (isSystemCalibrationFixture)
            {
                m_InputBoard = m_CLB;
                m_OutputBoard = m_CBB;
            }
            else
            {
                m_InputBoard = m_CBB;
                m_OutputBoard = m_CLB;
            }
        }

        public override SmaDifferentialPair DataInputs
        {
            get { return m_InputBoard.Rx; }
        }

        public override SmaDifferentialPair DataOutputs
        {
            get { return m_OutputBoard.Tx; }
        }

        public override string DataInputsDescription
        {
            get { return m_InputBoard.RxDescription; }
        }

        public override string DataOutputsDescription
        {
            get { return m_OutputBoard.TxDescription; }
        }

        public override string Description
        {
            get { return "the test fixture"; }
        }

        public override void PlaceElements()
        {
            m_CBB.SetLocation(0, 139);
            m_CLB.SetLocation(140, 0);
            // One above the CBB, so the plugged-in CLB is drawn over the board it sits on.
            m_CLB.Zindex = m_CBB.Zindex + 1;

            // Bounds run from the origin to the CBB's final right and bottom edges.
            SetBounds(0, 0, m_CBB.FinalBounds.Right, m_CBB.FinalBounds.Bottom);

            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_CLB.Description + " into the " + m_CBB.Description + ".");
        }
    }
}
