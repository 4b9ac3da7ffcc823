/*
 * Builds a test-fixture drawing from a switch group, a CBB board and an add-in-card DUT, with the
 * two boards chosen by PCIe generation. The fixture's external data pairs are those of the switch
 * group, while the reference-clock input and the power input come from the CBB. After
 * construction, PlaceElements must run: it lays out the switch first, because both boards are
 * offset by the switch's final width. It then adds the plugging instruction and wires the switch's
 * secondary pairs to the CBB in both directions, recording each connection in the description
 * builder as well as in the drawing.
 */
using System;
using System.Drawing;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class DutGroupCbbWithSwitch : DutGroup
    {
        private readonly SwitchGroup m_SwitchGroup;
        private readonly Board m_Cbb;
        private readonly Board m_Dut;
        /// <summary>
        /// Board offsets: X is measured from the switch group's right edge and Y is absolute, since
        /// PlaceElements adds FinalSize.Width to X only.
        /// </summary>
        private PointF m_CbbLocation;
        private PointF m_DutLocation;

        public DutGroupCbbWithSwitch(PCIeConnections_VersionE version)
        {
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);
            if (PCIeConnections_VersionE.Gen2 == version)
            {
                m_Cbb = new CBBGen2(SetupCreator.RootFolder);
                m_Dut = new AddInCardGen2Dut(SetupCreator.RootFolder);
                // Gen2 and Gen3 share one layout; Gen4 and Gen5 use a lower CBB and a DUT 30 units
                // further left.
                m_CbbLocation = new PointF(50f, 90f);
                m_DutLocation = new PointF(190f, 0f);
            }
            else if (PCIeConnections_VersionE.Gen3 == version)
            {
                m_Cbb = new CBBGen3(SetupCreator.RootFolder);
                m_Dut = new AddInCardGen3Dut(SetupCreator.RootFolder);
                m_CbbLocation = new PointF(50f, 90f);
                m_DutLocation = new PointF(190f, 0f);
            }
            else if (PCIeConnections_VersionE.Gen4 == version)
            {
                m_Cbb = new CBBGen4(SetupCreator.RootFolder);
                m_Dut = new AddInCardGen4Dut(SetupCreator.RootFolder);
                m_CbbLocation = new PointF(50f, 200f);
                m_DutLocation = new PointF(160f, 0f);
            }
            else
            {
                // Any generation other than Gen2 to Gen5 throws here, before either board exists,
                // so the group is never constructed.
                if (PCIeConnections_VersionE.Gen5 != version)
                {
                    throw new NotImplementedException();
                }

                m_Cbb = new CBBGen5(SetupCreator.RootFolder);
                m_Dut = new AddInCardGen5Dut(SetupCreator.RootFolder);
                m_CbbLocation = new PointF(50f, 200f);
                m_DutLocation = new PointF(160f, 0f);
            }

            // The boards are added after the switch group, and the CBB before the DUT, in every
            // supported branch.
            m_DrawingObjects.Add(m_Cbb);
            m_DrawingObjects.Add(m_Dut);
        }

        /// <summary>
        /// The external data pairs are the switch's primary side; its secondary side stays internal
        /// and is wired to the CBB in AddConnections.
        /// </summary>
        public override SmaDifferentialPair DataOutputs => m_SwitchGroup.DataOutputs;

        public override string DataOutputsDescription => m_SwitchGroup.DataOutputsDescription;

        public override SmaDifferentialPair DataInputs => m_SwitchGroup.DataInputs;

        public override string DataInputsDescription => m_SwitchGroup.DataInputsDescription;

        /// <summary>
        /// The reference clock and power enter through the CBB, not the DUT or the switch.
        /// </summary>
        public override SmaDifferentialPair RefClockInputs => m_Cbb.RefClkIn;

        public override VFConnectionPoint PowerInput => m_Cbb.PowerIn;

        public override string Description => "test fixture";

        /// <summary>
        /// Example: with a switch width of 300 on Gen4, the CBB lands at (350, 200) and the DUT at
        /// (460, 0).
        /// </summary>
        public override void PlaceElements()
        {
            // The switch must be placed before its FinalSize is read on the next lines.
            m_SwitchGroup.PlaceElements();
            m_SwitchGroup.SetLocation(0f, 0f);
            m_Cbb.SetLocation(m_SwitchGroup.FinalSize.Width + m_CbbLocation.X, m_CbbLocation.Y);
            m_Dut.SetLocation(m_SwitchGroup.FinalSize.Width + m_DutLocation.X, m_DutLocation.Y);
            // Keeps the DUT one layer above the CBB it is drawn onto.
            m_Dut.Zindex = m_Cbb.Zindex + 1;
            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_Dut.Description + " into the " + m_Cbb.Description + ".");
            // Runs after every SetLocation call, so the connections are built once all elements
            // have their positions.
            AddConnections();
        }

        public override void AddConnections()
        {
            // Switch-to-CBB comes first, so its description line precedes the CBB-to-switch line.
            DrawingObjects.AddObjects(GetConnectionFromSwitchToCbb());
            DrawingObjects.AddObjects(GetConnectionFromCbbToSwitch());
        }

        private VFConnection[] GetConnectionFromSwitchToCbb()
        {
            // Text and drawing objects are produced together, so the written steps match the drawn
            // cables.
            m_DescriptionBuilder.AppendDifferentialConnection(m_SwitchGroup.SecondaryDataOutputsDescription, m_Cbb.RxDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs, m_Cbb.Rx);
        }

        private VFConnection[] GetConnectionFromCbbToSwitch()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_Cbb.TxDescription, m_SwitchGroup.SecondaryDataInputsDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_Cbb.Tx, m_SwitchGroup.SecondaryDataInputs);
        }
    }
}
