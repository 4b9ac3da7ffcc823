/*
 * Lays out a switch group beside a Gen2 or Gen3 CBB with the CLB plugged into it. It describes the
 * single cable run from the switch into whichever board receives data. PlaceElements positions the
 * parts and adds the plug-in instruction, then calls AddConnections so the cabling line follows
 * it. The channel's inputs are the switch inputs, and its outputs are the transmitter of the board
 * chosen as output.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class CalibrationChannelCbbClbWithSwitch : CalibrationChannel
    {
        private readonly SwitchGroup m_SwitchGroup = null;
        private readonly Board m_CBB = null;
        private readonly Board m_CLB = null;
        private readonly Board m_InputBoard = null;
        private readonly Board m_OutputBoard = null;

        public override SmaDifferentialPair DataInputs => m_SwitchGroup.DataInputs;

        public override string DataInputsDescription => m_SwitchGroup.DataInputsDescription;

        public override SmaDifferentialPair DataOutputs => m_OutputBoard.Tx;
        
        public override string DataOutputsDescription => m_OutputBoard.TxDescription;

        public override string Description => "the test fixture";
        
        /// <summary>
        /// Any version other than Gen2 gets Gen3 boards. For a system calibration fixture, data
        /// enters the CLB and leaves the CBB; otherwise it enters the CBB and leaves the CLB.
        /// </summary>
        public CalibrationChannelCbbClbWithSwitch(PCIeConnections_VersionE version, bool isSystemCalibrationFixture)
        {
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);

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

        public override void PlaceElements()
        {
            m_SwitchGroup.SetLocation(0, 0);
            // Both boards sit to the right of the switch: the CBB 50 units past its width at y 90,
            // and the CLB 190 units past it at y 0.
            m_CBB.SetLocation(m_SwitchGroup.FinalSize.Width + 50, 90f);
            m_CLB.SetLocation(m_SwitchGroup.FinalSize.Width + 190, 0f);
            // One layer above the CBB, so the plugged-in CLB is stacked over it.
            m_CLB.Zindex = m_CBB.Zindex + 1;

            m_DescriptionBuilder.AppendLineNeutral($"- Plug the {m_CLB.Description} into the {m_CBB.Description}.");

            AddConnections();
        }

        public override void AddConnections()
        {
            // Only the input board is cabled; the output board's Tx is exposed as DataOutputs for
            // the caller to wire.
            DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs,
                m_InputBoard.Rx));
            m_DescriptionBuilder.AppendLineDifferential($"- Connect {m_SwitchGroup.SecondaryDataOutputsDescription} to {m_InputBoard.RxDescription} using phase matched cable pairs");
        }
    }
}
