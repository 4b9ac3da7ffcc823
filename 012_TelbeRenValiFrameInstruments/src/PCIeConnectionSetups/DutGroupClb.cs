/*
 * Builds a device-under-test group with a CLB plugged into a system DUT board. The constructor
 * picks M.2 boards or per-generation boards, plus their positions and the CLB's Z offset. Data and
 * reference clock ports come from the CLB, while power enters the DUT board. PlaceElements applies
 * the positions, orders the CLB against the DUT, sizes the group from the DUT's extent and appends
 * the plugging instruction.
 */
using System.Drawing;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class DutGroupClb : DutGroup
    {
        private readonly Board m_Dut;
        private readonly Board m_Clb;
        private PointF m_DutLocation;
        private PointF m_ClbLocation;
        private readonly int m_ClbZOffset;

        public DutGroupClb(PCIeConnections_VersionE version, bool isM2 = false)
        {
            // isM2 is checked before the version, so M.2 boards are used whatever version is
            // passed; without it, any unlisted version throws.
            if (isM2)
            {
                m_Dut = new M2Host(SetupCreator.RootFolder);
                m_Clb = new M2CLB(SetupCreator.RootFolder);
                m_DutLocation = new PointF(0, 0);
                m_ClbLocation = new PointF(80, 130);
                m_ClbZOffset = 1;
            }
            else if (PCIeConnections_VersionE.Gen2 == version)
            {
                m_Dut = new SystemDutGen2(SetupCreator.RootFolder);
                m_Clb = new CLBGen2(SetupCreator.RootFolder);
                m_DutLocation = new PointF(0, 50);
                m_ClbLocation = new PointF(150, 0);
                m_ClbZOffset = 1;
            }
            else if (PCIeConnections_VersionE.Gen3 == version)
            {
                m_Dut = new SystemDutGen3(SetupCreator.RootFolder);
                m_Clb = new CLBGen3(SetupCreator.RootFolder);
                m_DutLocation = new PointF(0, 50);
                m_ClbLocation = new PointF(150, 0);
                m_ClbZOffset = 1;
            }
            else if (PCIeConnections_VersionE.Gen4 == version)
            {
                m_Dut = new SystemDutGen4(SetupCreator.RootFolder);
                m_Clb = new CLBGen4(SetupCreator.RootFolder);
                m_DutLocation = new PointF(0, 200);
                m_ClbLocation = new PointF(110, 0);
                m_ClbZOffset = -1;
            }
            else if (PCIeConnections_VersionE.Gen5 == version)
            {
                m_Dut = new SystemDutGen5(SetupCreator.RootFolder);
                m_Clb = new CLBGen5(SetupCreator.RootFolder);
                m_DutLocation = new PointF(0, 200);
                m_ClbLocation = new PointF(110, 0);
                m_ClbZOffset = -1;
            }
            else
            {
                throw new System.NotImplementedException();
            }
            m_DrawingObjects.Add(m_Dut);
            m_DrawingObjects.Add(m_Clb);
        }

        public override SmaDifferentialPair DataOutputs => m_Clb.Tx;
        public override SmaDifferentialPair DataInputs => m_Clb.Rx;
        public override SmaDifferentialPair RefClockInputs => m_Clb.RefClkIn;
        /// <summary>
        /// This is the positive leg of the CLB's reference clock input pair, so it is the same
        /// point as RefClockInputs.Positive.
        /// </summary>
        public override VFConnectionPoint RefClockOutput => RefClockInputs.Positive;
        public override VFConnectionPoint PowerInput => m_Dut.PowerIn;
        public override string Description => "test fixture";

        public override void PlaceElements()
        {
            m_Dut.SetLocation(m_DutLocation);
            m_Clb.SetLocation(m_ClbLocation);
            // The CLB sits one Zindex above the DUT board for M.2, Gen2 and Gen3, and one below it
            // for Gen4 and Gen5.
            m_Clb.Zindex = m_Dut.Zindex + m_ClbZOffset;
            // This is called after SetLocation so that FinalBounds is current. The bounds run from
            // (0, 0) to the DUT board's edges, so for Gen2 and Gen3 they include the strip above
            // the DUT at y 50, where the CLB starts at y 0.
            SetBounds(0, 0, m_Dut.FinalBounds.Right, m_Dut.FinalBounds.Bottom);
            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_Clb.Description + " into the " + m_Dut.Description + ".");
        }
    }
}
