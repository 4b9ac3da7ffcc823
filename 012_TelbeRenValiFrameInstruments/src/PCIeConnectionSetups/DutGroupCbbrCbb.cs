/*
 * Builds a device-under-test group with a DUT card plugged into a CBB, plus a CBBR in front of the
 * CBB for Gen3. Data leaves from the CBB's Tx. It enters the CBBR's Rx when a CBBR exists, and the
 * CBB's Rx otherwise. Reference clock and power come from the CBB.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class DutGroupCbbrCbb : DutGroup
    {
        private readonly Board m_Cbbr;
        private readonly Board m_Cbb;
        private readonly Board m_Dut; //Device Under Test

        public DutGroupCbbrCbb(PCIeConnections_VersionE version)
        {
            // As with the calibration chain, Gen2 creates no CBBR; data then enters the CBB.
            if (PCIeConnections_VersionE.Gen2 == version)
            {
                m_Cbb = new CBBGen2(SetupCreator.RootFolder);
                m_Dut = new AddInCardGen2Dut(SetupCreator.RootFolder);
            }
            else if (PCIeConnections_VersionE.Gen3 == version)
            {
                m_Cbbr = new CBBRGen3(SetupCreator.RootFolder);
                m_DrawingObjects.Add(m_Cbbr);
                m_Cbb = new CBBGen3(SetupCreator.RootFolder);
                m_Dut = new AddInCardGen3Dut(SetupCreator.RootFolder);
            }
            else
            {
                // Versions other than Gen2 and Gen3 throw here, because this class has no M.2,
                // Gen4 or Gen5 cases.
                throw new System.NotImplementedException();
            }
            m_DrawingObjects.Add(m_Cbb);
            m_DrawingObjects.Add(m_Dut);
        }

        public override SmaDifferentialPair DataOutputs => m_Cbb.Tx;
        /// <summary>
        /// This pick relies on m_Cbbr staying null in the Gen2 branch.
        /// </summary>
        public override SmaDifferentialPair DataInputs => (m_Cbbr ?? m_Cbb).Rx;
        public override SmaDifferentialPair RefClockInputs => m_Cbb.RefClkIn;
        public override VFConnectionPoint PowerInput => m_Cbb.PowerIn;
        public override string Description => "test fixture";

        public override void PlaceElements()
        {
            m_Cbb.SetLocation(0, 148);
            m_Dut.SetLocation(140, 58);
            // The DUT at (140, 58) gets a Zindex one above the CBB at (0, 148).
            m_Dut.Zindex = m_Cbb.Zindex + 1;

            // The CBB-into-CBBR clause is appended only when a CBBR exists.
            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_Dut.Description + " (Device under Test) into the " + m_Cbb.Description + (m_Cbbr == null ? "" : " and the " + m_Cbb.Description + " into the " + m_Cbbr.Description));
        }
    }
}
