/*
 * Builds a device-under-test group with a DUT board plugged into a CBB. The constructor picks M.2
 * boards or per-generation boards, plus their layout positions and Z offset. PlaceElements applies
 * the stored positions, orders the DUT relative to the CBB, sizes the group from the CBB's extent
 * and appends the plugging instruction. Data, reference clock and power ports all come from the
 * CBB.
 */
using System.Drawing;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class DutGroupCbb : DutGroup
    {
        private readonly Board m_Cbb;
        private readonly Board m_Dut;
        private PointF m_CbbLocation;
        private PointF m_DutLocation;
        private readonly int m_DutZOffset;

        public DutGroupCbb(PCIeConnections_VersionE version, bool isM2 = false)
        {
            // isM2 is tested first, so it overrides the version. Gen4 and Gen5 place the CBB lower
            // (y 200) and use a negative Z offset, unlike the other cases.
            if (isM2)
            {
                m_Cbb = new M2CBB(SetupCreator.RootFolder);
                m_Dut = new M2Device(SetupCreator.RootFolder);
                m_CbbLocation = new PointF(0, 0);
                m_DutLocation = new PointF(80, 130);
                m_DutZOffset = 1;
            }
            else if (PCIeConnections_VersionE.Gen2 == version)
            {
                m_Cbb = new CBBGen2(SetupCreator.RootFolder);
                m_Dut = new AddInCardGen2Dut(SetupCreator.RootFolder);
                m_CbbLocation = new PointF(0, 90);
                m_DutLocation = new PointF(140, 0);
                m_DutZOffset = 1;
            }
            else if (PCIeConnections_VersionE.Gen3 == version)
            {
                m_Cbb = new CBBGen3(SetupCreator.RootFolder);
                m_Dut = new AddInCardGen3Dut(SetupCreator.RootFolder);
                m_CbbLocation = new PointF(0, 90);
                m_DutLocation = new PointF(140, 0);
                m_DutZOffset = 1;
            }
            else if (PCIeConnections_VersionE.Gen4 == version)
            {
                m_Cbb = new CBBGen4(SetupCreator.RootFolder);
                m_Dut = new AddInCardGen4Dut(SetupCreator.RootFolder);
                m_CbbLocation = new PointF(0, 200);
                m_DutLocation = new PointF(110, 0);
                m_DutZOffset = -1;
            }
            else if (PCIeConnections_VersionE.Gen5 == version)
            {
                m_Cbb = new CBBGen5(SetupCreator.RootFolder);
                m_Dut = new AddInCardGen5Dut(SetupCreator.RootFolder);
                m_CbbLocation = new PointF(0, 200);
                m_DutLocation = new PointF(110, 0);
                m_DutZOffset = -1;
            }
            else
            {
                // Any version other than Gen2 through Gen5 is rejected unless isM2 is set.
                throw new System.NotImplementedException();
            }
            m_DrawingObjects.Add(m_Cbb);
            m_DrawingObjects.Add(m_Dut);
        }

        public override SmaDifferentialPair DataOutputs => m_Cbb.Tx;
        public override SmaDifferentialPair DataInputs => m_Cbb.Rx;
        public override SmaDifferentialPair RefClockInputs => m_Cbb.RefClkIn;
        public override VFConnectionPoint PowerInput => m_Cbb.PowerIn;
        public override string Description => "test fixture";

        public override void PlaceElements()
        {
            m_Cbb.SetLocation(m_CbbLocation);
            m_Dut.SetLocation(m_DutLocation);
            // The DUT's Zindex is the CBB's plus the offset: one above it for M.2, Gen2 and Gen3,
            // and one below it for Gen4 and Gen5.
            m_Dut.Zindex = m_Cbb.Zindex + m_DutZOffset;
            // This runs after SetLocation so that FinalBounds reflects the new position. For a
            // Gen3 CBB at (0, 90), the bounds start at (0, 0), which covers the DUT at y 0 above
            // the CBB, and end at the CBB's right and bottom edges.
            SetBounds(0, 0, m_Cbb.FinalBounds.Right, m_Cbb.FinalBounds.Bottom);
            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_Dut.Description + " into the " + m_Cbb.Description + ".");
        }
    }
}
