/*
 * Builds a switch group wired to a CLB board plugged into a system DUT, for Gen2 or Gen3 only;
 * other versions throw in the constructor. The external data pairs are the switch's primary side.
 * The reference-clock input comes from the CLB, and its positive leg doubles as the
 * reference-clock output. Power enters the DUT rather than the CLB. PlaceElements places the
 * switch first, because both boards are offset from its final width. It then lays the CLB over the
 * DUT and wires the switch's secondary pairs to the CLB's Rx and from its Tx, appending a
 * description line for each.
 */
using System;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class DutGroupClbWithSwitch : DutGroup
    {
        private readonly SwitchGroup m_SwitchGroup;
        private readonly Board m_Dut;
        private readonly Board m_Clb;

        public DutGroupClbWithSwitch(PCIeConnections_VersionE version)
        {
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);
            if (PCIeConnections_VersionE.Gen2 == version)
            {
                m_Dut = new SystemDutGen2(SetupCreator.RootFolder);
                m_Clb = new CLBGen2(SetupCreator.RootFolder);
            }
            else
            {
                if (PCIeConnections_VersionE.Gen3 != version)
                {
                    throw new NotImplementedException();
                }

                m_Dut = new SystemDutGen3(SetupCreator.RootFolder);
                m_Clb = new CLBGen3(SetupCreator.RootFolder);
            }

            // Here the DUT is added before the CLB, the reverse of the CBB groups' order, since
            // the CLB is the board plugged in.
            m_DrawingObjects.Add(m_Dut);
            m_DrawingObjects.Add(m_Clb);
        }

        public override SmaDifferentialPair DataOutputs => m_SwitchGroup.DataOutputs;

        public override string DataOutputsDescription => m_SwitchGroup.DataOutputsDescription;

        public override SmaDifferentialPair DataInputs => m_SwitchGroup.DataInputs;

        public override string DataInputsDescription => m_SwitchGroup.DataInputsDescription;

        public override SmaDifferentialPair RefClockInputs => m_Clb.RefClkIn;

        /// <summary>
        /// The output is the positive connection point of the same CLB pair returned by
        /// RefClockInputs.
        /// </summary>
        public override VFConnectionPoint RefClockOutput => RefClockInputs.Positive;

        public override VFConnectionPoint PowerInput => m_Dut.PowerIn;

        public override string Description => "test fixture";

        public override void PlaceElements()
        {
            m_SwitchGroup.PlaceElements();
            m_SwitchGroup.SetLocation(0f, 0f);
            // Example: with a switch width of 300, the DUT lands at (350, 50) and the CLB at (500,
            // 0).
            m_Dut.SetLocation(m_SwitchGroup.FinalSize.Width + 50f, 50f);
            m_Clb.SetLocation(m_SwitchGroup.FinalSize.Width + 200f, 0f);
            // The CLB sits one layer above the DUT, matching the instruction that it is plugged
            // into the DUT.
            m_Clb.Zindex = m_Dut.Zindex + 1;
            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_Clb.Description + " into the " + m_Dut.Description + ".");
            // Connections are added after every board is located.
            AddConnections();
        }

        public override void AddConnections()
        {
            DrawingObjects.AddObjects(GetConnectionFromSwitchToClb());
            DrawingObjects.AddObjects(GetConnectionFromClbToSwitch());
        }

        private VFConnection[] GetConnectionFromSwitchToClb()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_SwitchGroup.SecondaryDataOutputsDescription, m_Clb.RxDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs, m_Clb.Rx);
        }

        private VFConnection[] GetConnectionFromClbToSwitch()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_Clb.TxDescription, m_SwitchGroup.SecondaryDataInputsDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_Clb.Tx, m_SwitchGroup.SecondaryDataInputs);
        }
    }
}
