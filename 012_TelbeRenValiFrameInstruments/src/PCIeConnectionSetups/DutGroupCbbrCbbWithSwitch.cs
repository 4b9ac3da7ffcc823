/*
 * Builds a switch group wired to a CBB board carrying an add-in-card DUT, and for Gen3 adds a CBBR
 * board in the path from the switch. Any generation other than Gen2 or Gen3 throws in the
 * constructor. m_Cbbr is null for Gen2, and every later use of it handles that: placement is
 * skipped, the plugging text is shortened, and the switch's secondary outputs go to the CBB
 * instead. The return path always runs from the CBB's Tx to the switch's secondary inputs.
 * Positions are fixed offsets from the switch group's right edge, so the switch is placed first.
 */
using System;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class DutGroupCbbrCbbWithSwitch : DutGroup
    {
        private readonly SwitchGroup m_SwitchGroup;
        /// <summary>
        /// Null when the version is Gen2, because that branch never assigns it.
        /// </summary>
        private readonly Board m_Cbbr;
        private readonly Board m_Cbb;
        private readonly Board m_Dut;

        public DutGroupCbbrCbbWithSwitch(PCIeConnections_VersionE version)
        {
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);
            // The Gen2 branch creates no CBBR; the switch then feeds the CBB.
            if (PCIeConnections_VersionE.Gen2 == version)
            {
                m_Cbb = new CBBGen2(SetupCreator.RootFolder);
                m_Dut = new AddInCardGen2Dut(SetupCreator.RootFolder);
            }
            else
            {
                if (PCIeConnections_VersionE.Gen3 != version)
                {
                    throw new NotImplementedException();
                }

                m_Cbbr = new CBBRGen3(SetupCreator.RootFolder);
                // For Gen3 the CBBR is added to the drawing list before the CBB and the DUT.
                m_DrawingObjects.Add(m_Cbbr);
                m_Cbb = new CBBGen3(SetupCreator.RootFolder);
                m_Dut = new AddInCardGen3Dut(SetupCreator.RootFolder);
            }

            m_DrawingObjects.Add(m_Cbb);
            m_DrawingObjects.Add(m_Dut);
        }

        public override SmaDifferentialPair DataOutputs => m_SwitchGroup.DataOutputs;

        public override string DataOutputsDescription => m_SwitchGroup.DataOutputsDescription;

        public override SmaDifferentialPair DataInputs => m_SwitchGroup.DataInputs;

        public override string DataInputsDescription => m_SwitchGroup.DataInputsDescription;

        /// <summary>
        /// Reference clock and power come from the CBB even when a CBBR is present.
        /// </summary>
        public override SmaDifferentialPair RefClockInputs => m_Cbb.RefClkIn;

        public override VFConnectionPoint PowerInput => m_Cbb.PowerIn;

        public override string Description => "test fixture";

        public override void PlaceElements()
        {
            m_SwitchGroup.PlaceElements();
            m_SwitchGroup.SetLocation(0f, 0f);
            // The null-conditional call skips placing the CBBR for Gen2.
            m_Cbbr?.SetLocation(m_SwitchGroup.FinalSize.Width + 50f, 0f);
            m_Cbb.SetLocation(m_SwitchGroup.FinalSize.Width + 50f, 148f);
            m_Dut.SetLocation(m_SwitchGroup.FinalSize.Width + 190f, 58f);
            m_Dut.Zindex = m_Cbb.Zindex + 1;
            // With a CBBR, the text continues with the CBB being plugged into the CBBR; without
            // one, it ends after the CBB.
            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_Dut.Description + " (Device under Test) into the " + m_Cbb.Description + (m_Cbbr == null ? "" : " and the " + m_Cbb.Description + " into the " + m_Cbbr.Description));
            AddConnections();
        }

        public override void AddConnections()
        {
            DrawingObjects.AddObjects(GetConnectionFromSwitchToCbbr());
            DrawingObjects.AddObjects(GetConnectionFromCbbToSwitch());
        }

        private VFConnection[] GetConnectionFromSwitchToCbbr()
        {
            // Falls back to the CBB when there is no CBBR, so Gen2 wires the switch directly to
            // the CBB.
            var inputBoard = m_Cbbr ?? m_Cbb;
            m_DescriptionBuilder.AppendDifferentialConnection(m_SwitchGroup.SecondaryDataOutputsDescription, inputBoard.RxDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs, inputBoard.Rx);
        }

        private VFConnection[] GetConnectionFromCbbToSwitch()
        {
            // The return path skips the CBBR and starts at the CBB's Tx in both generations.
            m_DescriptionBuilder.AppendDifferentialConnection(m_Cbb.TxDescription, m_SwitchGroup.SecondaryDataInputsDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_Cbb.Tx, m_SwitchGroup.SecondaryDataInputs);
        }
    }
}
