/*
 * Builds a calibration chain with the CLB plugged into the CBB, plus a CBBR in front of the CBB
 * for Gen3. Data always leaves from the CLB's Tx. It enters the CBBR's Rx when a CBBR exists, and
 * the CBB's Rx otherwise.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class CalibrationChannelCbbrCbbClb : CalibrationChannel
    {
        private readonly Board m_CBBR;
        private readonly Board m_CBB;
        private readonly Board m_CLB;

        public CalibrationChannelCbbrCbbClb(PCIeConnections_VersionE version)
        {
            // The Gen2 branch creates no CBBR; data then enters the CBB.
            if (PCIeConnections_VersionE.Gen2 == version)
            {
                m_CBB = new CBBGen2(SetupCreator.RootFolder);
                m_CLB = new CLBGen2(SetupCreator.RootFolder);
            }
            else if (PCIeConnections_VersionE.Gen3 == version)
            {
                m_CBBR = new CBBRGen3(SetupCreator.RootFolder);
                m_DrawingObjects.Add(m_CBBR);
                m_CBB = new CBBGen3(SetupCreator.RootFolder);
                m_CLB = new CLBGen3(SetupCreator.RootFolder);
            }
            else
            {
                // Versions other than Gen2 and Gen3 are rejected here, before anything is added to
                // the drawing objects.
                throw new System.NotImplementedException();
            }
            m_DrawingObjects.Add(m_CBB);
            m_DrawingObjects.Add(m_CLB);
        }

        public override SmaDifferentialPair DataOutputs => m_CLB.Tx;
        /// <summary>
        /// The null-coalescing pick relies on m_CBBR staying null in the Gen2 branch.
        /// </summary>
        public override SmaDifferentialPair DataInputs => (m_CBBR ?? m_CBB).Rx;
        public override string Description => "test fixture";

        public override void PlaceElements()
        {
            m_CBB.SetLocation(0, 148);
            m_CLB.SetLocation(140, 58);
            m_CLB.Zindex = m_CBB.Zindex + 1;

            // The second clause is appended only when a CBBR exists, so for Gen3 a single sentence
            // covers both plugging steps.
            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_CLB.Description + " into the " + m_CBB.Description + (m_CBBR == null ? "" : " and the " + m_CBB.Description + " into the " + m_CBBR.Description));
        }
    }
}
