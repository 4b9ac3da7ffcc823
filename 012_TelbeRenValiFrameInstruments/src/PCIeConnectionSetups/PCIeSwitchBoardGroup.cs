/*
 * Groups two switch boards, one for the positive legs and one for the negative legs, each with a
 * text label. The boards get the connector name plus "p" or "n" as prefix. DataConnection joins
 * the same lane's connector from both boards into a differential pair. PlaceElements lays the
 * boards side by side and sets the group bounds.
 */
using System.Drawing;
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class PCIeSwitchBoardGroup : Group
    {
        private readonly PCIeSwitchBoard m_PositiveSwitchBoard;
        private readonly PCIeSwitchBoard m_NegativeSwitchBoard;
        private readonly VFText m_PositiveSwitchBoardText, m_NegativeSwitchBoardText;
        private readonly string m_Description;

        public PCIeSwitchBoardGroup(string boardName, string connectorName)
        {
            // For example, "CBB" and "Rx" give "CBB Rx", which is used as the group name and in
            // the instruction text.
            m_Description = boardName + " " + connectorName;
            Name = m_Description;
            m_PositiveSwitchBoard = new PCIeSwitchBoard(connectorName + "p", SetupCreator.RootFolder);
            m_NegativeSwitchBoard = new PCIeSwitchBoard(connectorName + "n", SetupCreator.RootFolder);
            // The labels read, for example, "CBB Rx+" and "CBB Rx-".
            m_PositiveSwitchBoardText = new VFText("Board Name " + Description, m_DefaultFont, Description + "+");
            m_NegativeSwitchBoardText = new VFText("Board Name " + Description, m_DefaultFont, Description + "-");
            m_DrawingObjects.Add(m_PositiveSwitchBoard);
            m_DrawingObjects.Add(m_NegativeSwitchBoard);
            m_DrawingObjects.Add(m_PositiveSwitchBoardText);
            m_DrawingObjects.Add(m_NegativeSwitchBoardText);
        }

        public SmaDifferentialPair DataConnection(int laneNumber)
        {
            // Lane 2 of an "Rx" group pairs the connectors renamed "Rxp2" and "Rxn2".
            return new SmaDifferentialPair(m_PositiveSwitchBoard.GetConnector(laneNumber), m_NegativeSwitchBoard.GetConnector(laneNumber));
        }

        public override void PlaceElements()
        {
            // A Zindex of 1 draws the labels over the boards they sit on.
            m_PositiveSwitchBoardText.Zindex = 1;
            m_NegativeSwitchBoardText.Zindex = 1;
            
            // The negative board starts at the right edge of the positive board, and both are at Y
            // 0.
            m_NegativeSwitchBoard.SetLocation(m_PositiveSwitchBoard.FinalBounds.Right, 0);
            // Each label sits 20 units above the bottom edge of its own board.
            m_PositiveSwitchBoardText.SetLocation(m_PositiveSwitchBoard.FinalLocation.X, m_PositiveSwitchBoard.FinalBounds.Bottom - 20);
            m_NegativeSwitchBoardText.SetLocation(m_NegativeSwitchBoard.FinalLocation.X, m_NegativeSwitchBoard.FinalBounds.Bottom - 20);
            // The width is twice the positive board's width, which matches the layout only while
            // both boards have the same size.
            SetBounds(new RectangleF(0f, 0f, m_PositiveSwitchBoard.FinalSize.Width * 2f, m_PositiveSwitchBoard.FinalSize.Height));
        }

        public string Description => m_Description;
    }
}
