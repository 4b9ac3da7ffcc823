/*
 * Puts a switch group in front of a generic DUT board. The instrument-facing data pair and its
 * descriptions come from the switch, while the reference clock and power go straight to the board.
 * PlaceElements positions the switch, puts the board beside it, appends a plugging line and then
 * calls AddConnections. AddConnections wires the switch's secondary pair to the board in both
 * directions and appends one instruction per cable.
 */
using TelbeRen.ValiFrame.Base.Drawing;


namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class DutGroupGenericWithSwitch : DutGroup
    {
        private readonly SwitchGroup m_SwitchGroup;
        private readonly GenericDut m_Board;

        public DutGroupGenericWithSwitch()
        {
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);

            m_Board = new GenericDut(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_Board);
        }

        public override SmaDifferentialPair DataOutputs
        {
            get { return m_SwitchGroup.DataOutputs; }
        }

        public override string DataOutputsDescription
        {
            get { return m_SwitchGroup.DataOutputsDescription; }
        }

        public override SmaDifferentialPair DataInputs
        {
            get { return m_SwitchGroup.DataInputs; }
        }

        public override string DataInputsDescription
        {
            get { return m_SwitchGroup.DataInputsDescription; }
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

        public override void PlaceElements()
        {
            // The switch is laid out internally before its FinalSize.Width places the board. With
            // a width of 300, the board goes to (300, 0), touching the switch's right edge.
            m_SwitchGroup.PlaceElements();
            m_SwitchGroup.SetLocation(0, 0);
            m_Board.SetLocation(m_SwitchGroup.FinalSize.Width + 0, 0);

            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_Board.Description + " (Device under Test) into the " + m_Board.Description + ".");

            AddConnections();
        }

        public override void AddConnections()
        {
            // Switch-to-board is built first, so its instruction line comes before the
            // board-to-switch line.
            DrawingObjects.AddObjects(GetConnectionFromSwitchToBoard());
            DrawingObjects.AddObjects(GetConnectionFromBoardToSwitch());
        }

        private VFConnection[] GetConnectionFromSwitchToBoard()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_SwitchGroup.SecondaryDataOutputsDescription, m_Board.RxDescription);
            // The switch's secondary outputs drive the board's receiver.
            return SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs, m_Board.Rx);
        }

        private VFConnection[] GetConnectionFromBoardToSwitch()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_Board.TxDescription, m_SwitchGroup.SecondaryDataInputsDescription);
            // The board's Tx returns to the switch's secondary inputs, closing the loop.
            return SmaDifferentialConnection.MakeAutoShaped(m_Board.Tx, m_SwitchGroup.SecondaryDataInputs);
        }
    }
}
