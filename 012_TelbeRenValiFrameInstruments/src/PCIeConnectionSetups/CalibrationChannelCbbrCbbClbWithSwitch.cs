/*
 * Lays out a switch group followed by a CBB with a CLB plugged into it, and adds an extra CBBR
 * board under the CBB for Gen3. The constructor picks the boards by version. PlaceElements
 * positions them, writes the plug-in instruction for two or three boards, then calls
 * AddConnections. AddConnections cables the switch's secondary outputs to the first board in the
 * stack, and the channel output is always the CLB transmitter.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class CalibrationChannelCbbrCbbClbWithSwitch : CalibrationChannel
    {
        private readonly SwitchGroup m_SwitchGroup = null;
        /// <summary>
        /// Created only for Gen3 and null for Gen2; both placement and wiring test for that null.
        /// </summary>
        private readonly Board m_CBBR = null;
        private readonly Board m_CBB = null;
        private readonly Board m_CLB = null;

        public override SmaDifferentialPair DataInputs => m_SwitchGroup.DataInputs;

        public override string DataInputsDescription => m_SwitchGroup.DataInputsDescription;

        public override SmaDifferentialPair DataOutputs => m_CLB.Tx;
        public override string DataOutputsDescription => m_CLB.TxDescription;

        public override string Description => "the test fixture";

        public CalibrationChannelCbbrCbbClbWithSwitch(PCIeConnections_VersionE version)
        {
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);

            if (PCIeConnections_VersionE.Gen2 == version)
            {
                m_CBB = new CBBGen2(SetupCreator.RootFolder);
                m_CLB = new CLBGen2(SetupCreator.RootFolder);
            }
            else if (PCIeConnections_VersionE.Gen3 == version)
            {
                m_CBBR = new CBBRGen3(SetupCreator.RootFolder);
                m_CBB = new CBBGen3(SetupCreator.RootFolder);
                m_CLB = new CLBGen3(SetupCreator.RootFolder);
                m_DrawingObjects.Add(m_CBBR);
            }
            else
            {
                // Only Gen2 and Gen3 are handled; any other version throws.
                throw new System.NotImplementedException();
            }

            m_DrawingObjects.Add(m_CBB);
            m_DrawingObjects.Add(m_CLB);
        }

        public override void PlaceElements()
        {
            m_SwitchGroup.SetLocation(0, 0);
            if (m_CBBR != null)
            {
                // The CBBR shares the CBB's x position at y 0. The CBB sits 148 units below it,
                // and the CLB 140 units further right at y 58.
                m_CBBR.SetLocation(m_SwitchGroup.FinalSize.Width + 50, 0);
            }

            m_CBB.SetLocation(m_SwitchGroup.FinalSize.Width + 50, 148f);
            m_CLB.SetLocation(m_SwitchGroup.FinalSize.Width + 190, 58f);
            // One layer above the CBB, so the plugged-in CLB is drawn over it.
            m_CLB.Zindex = m_CBB.Zindex + 1;

            if (m_CBBR != null)
            {
                m_DescriptionBuilder.AppendLineNeutral($"- Plug the {m_CLB.Description} into the {m_CBB.Description} and the {m_CBB.Description} into the {m_CBBR.Description}.");
            }
            else
            {
                m_DescriptionBuilder.AppendLineNeutral($"- Plug the {m_CLB.Description} into the {m_CBB.Description}.");
            }

            AddConnections();
        }

        public override void AddConnections()
        {
            // With a CBBR the switch cables go to its receiver; without one they go to the CBB's
            // receiver.
            var inputBoard = m_CBBR ?? m_CBB;
            DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs,
                inputBoard.Rx));
            m_DescriptionBuilder.AppendLineDifferential($"- Connect {m_SwitchGroup.SecondaryDataOutputsDescription} to {inputBoard.RxDescription} using phase matched cable pairs");
        }
    }
}
