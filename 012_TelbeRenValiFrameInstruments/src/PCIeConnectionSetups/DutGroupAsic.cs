/*
 * Represents a device under test on a single ASIC test fixture board and forwards every data,
 * clock and power port to that board.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class DutGroupAsic : DutGroup
    {
        private readonly AsicDutTest m_DutBoard;

        public DutGroupAsic()
        {
            m_Name = "ASIC DUT Test Fixture";
            m_DutBoard = new AsicDutTest(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_DutBoard);
        }

        public override SmaDifferentialPair DataOutputs => m_DutBoard.Tx;
        public override SmaDifferentialPair DataInputs => m_DutBoard.Rx;
        public override SmaDifferentialPair RefClockInputs => m_DutBoard.RefClkIn;
        /// <summary>
        /// Only the positive leg of the board's reference clock output pair is exposed.
        /// </summary>
        public override VFConnectionPoint RefClockOutput => m_DutBoard.RefClkOut.Positive;
        public override VFConnectionPoint PowerInput => m_DutBoard.PowerIn;
        public override string Description => "the test fixture";

        public override void PlaceElements()
        {
            // AddConnections is overridden as empty below, so placing this group adds no
            // connections; the board was already added in the constructor.
            AddConnections();
        }

        public override void AddConnections()
        {
        }
    }
}
