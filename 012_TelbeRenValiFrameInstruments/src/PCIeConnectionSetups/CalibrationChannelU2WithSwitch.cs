/*
 * Builds the U.2 calibration drawing in which a switch group feeds a U.2 CBB/CLB board pair. The
 * constructor creates the switch and both boards and fixes which board receives and which one
 * drives the outputs. PlaceElements then lays them out, writes the plug-in step and calls
 * AddConnections, which draws the cable from the switch to the receiving board and writes its
 * instruction.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class CalibrationChannelU2WithSwitch : CalibrationChannel
    {
        private readonly SwitchGroup m_SwitchGroup;
        private readonly Board m_CBB;
        private readonly Board m_CLB;
        private readonly Board m_InputBoard;
        private readonly Board m_OutputBoard;

        public CalibrationChannelU2WithSwitch(bool isSystemCalibrationFixture)
        {
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);
            m_CBB = new U2CBB(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_CBB);
            m_CLB = new U2CLB(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_CLB);

            // When true the CLB is cabled to the switch and the CBB's Tx become the channel
            // outputs; when false the roles are swapped.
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

        public override SmaDifferentialPair DataInputs => m_SwitchGroup.DataInputs;
        public override SmaDifferentialPair DataOutputs => m_OutputBoard.Tx;
        public override string DataInputsDescription => m_SwitchGroup.DataInputsDescription;
        public override string DataOutputsDescription => m_OutputBoard.TxDescription;
        public override string Description => "the test fixture";

        public override void PlaceElements()
        {
            m_SwitchGroup.SetLocation(0, 0);
            // Both boards sit right of the switch: the CBB 50 units past the switch's width and
            // 139 down, the CLB 190 past it at the top.
            m_CBB.SetLocation(m_SwitchGroup.FinalSize.Width + 50, 139);
            m_CLB.SetLocation(m_SwitchGroup.FinalSize.Width + 190, 0);
            // One above the CBB's Zindex, so the CLB is drawn over the board it plugs into.
            m_CLB.Zindex = m_CBB.Zindex + 1;

            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_CLB.Description + " into the " + m_CBB.Description + ".");
            // AddConnections runs here; calling it again adds the cable and its instruction a
            // second time.
            AddConnections();
        }

        public override void AddConnections()
        {
            m_DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs, m_InputBoard.Rx));
            m_DescriptionBuilder.AppendLineDifferential("- Connect " + m_SwitchGroup.SecondaryDataOutputsDescription + " to " + m_InputBoard.RxDescription + " using phase matched cable pairs");
        }
    }
}
