/*
 * Builds a calibration channel from a CBB and a CLB board pair. The version picks the board
 * generation, and the fixture flag picks which board carries the data ports. The constructor fixes
 * the boards and their roles. PlaceElements later positions the boards and appends the plugging
 * instruction.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class CalibrationChannelCbbClb : CalibrationChannel
    {
        private readonly Board m_CBB;
        private readonly Board m_CLB;
        private readonly Board m_InputBoard;
        private readonly Board m_OutputBoard;

        public CalibrationChannelCbbClb(PCIeConnections_VersionE version, bool isSystemCalibrationFixture)
        {
            // Only Gen2 gets Gen2 boards, and every other version value, not just Gen3, gets the
            // Gen3 boards.
            if (PCIeConnections_VersionE.Gen2 == version)
            {
                m_CBB = new CBBGen2(SetupCreator.RootFolder);
                m_CLB = new CLBGen2(SetupCreator.RootFolder);
            }
            else
            {
                m_CBB = new CBBGen3(SetupCreator.RootFolder);
                m_CLB = new CLBGen3(SetupCreator.RootFolder);
            }
            m_DrawingObjects.Add(m_CBB);
            m_DrawingObjects.Add(m_CLB);

            // For a system calibration fixture the roles swap: data enters the CLB's Rx and leaves
            // the CBB's Tx. Otherwise data enters the CBB's Rx and leaves the CLB's Tx.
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

        public override SmaDifferentialPair DataInputs => m_InputBoard.Rx;
        public override SmaDifferentialPair DataOutputs => m_OutputBoard.Tx;
        public override string DataInputsDescription => m_InputBoard.RxDescription;
        public override string DataOutputsDescription => m_OutputBoard.TxDescription;
        public override string Description => "the test fixture";

        public override void PlaceElements()
        {
            m_CBB.SetLocation(0, 90);
            m_CLB.SetLocation(140, 0);
            // The CLB sits at (140, 0) next to the CBB at (0, 90) and gets a Zindex one higher
            // than the CBB's.
            m_CLB.Zindex = m_CBB.Zindex + 1;

            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_CLB.Description + " into the " + m_CBB.Description + ".");
        }
    }
}
