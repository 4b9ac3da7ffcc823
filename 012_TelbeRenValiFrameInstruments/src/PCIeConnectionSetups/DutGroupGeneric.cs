/*
 * Wraps a single generic DUT board as a fixture group, passing its Tx, Rx, reference clock input
 * and power input straight through.
 */
using TelbeRen.ValiFrame.Base.Drawing;


namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class DutGroupGeneric : DutGroup
    {
        private readonly GenericDut m_Board;

        public DutGroupGeneric()
        {
            m_Board = new GenericDut(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_Board);
        }

        public override SmaDifferentialPair DataOutputs
        {
            get { return m_Board.Tx; }
        }

        public override SmaDifferentialPair DataInputs
        {
            get { return m_Board.Rx; }
        }

        public override SmaDifferentialPair RefClockInputs
        {
            get { return m_Board.RefClkIn; }
        }

        public override VFConnectionPoint PowerInput
        {
            get { return m_Board.PowerIn; }
        }

        public override string Description
        {
            get { return "the test fixture"; }
        }

        /// <summary>
        /// Empty: the single board keeps its default location, and no connections or instruction
        /// lines are added.
        /// </summary>
        public override void PlaceElements()
        {
        }
    }
}
