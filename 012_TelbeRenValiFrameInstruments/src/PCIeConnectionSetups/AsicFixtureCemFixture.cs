/*
 * Variant of the CEM connector fixture that draws two boards, a CBB and a CLB, in their Gen4 or
 * Gen5 form. It chooses which board supplies Rx and which supplies Tx from the product type. Its
 * board-building override runs inside the base constructor, so m_Rx and m_Tx are set before the
 * base reads CemConnectorBoardRx and CemConnectorBoardTx.
 */
using System;

using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class AsicFixtureCemFixture : AsicFixtureCemConnector
    {
        private Board m_Cbb;
        private Board m_Clb;
        private SmaDifferentialPair m_Rx;
        private SmaDifferentialPair m_Tx;

        public AsicFixtureCemFixture(PCIeConnectionConfiguration config)
            : base( config )
        {
        }

        protected override VFDrawingInstrument GetCemConnectorBoard(PCIeConnections_VersionE version,
                                                                    PCIeProductTypeE productType,
                                                                    string root)
        {
            var di = new VFDrawingInstrument();

            // Any version other than Gen4 or Gen5 throws, and the whole fixture construction
            // fails.
            if (version == PCIeConnections_VersionE.Gen4)
            {
                m_Cbb = new CBBGen4(root);
                m_Clb = new CLBGen4(root);
            }
            else if (version == PCIeConnections_VersionE.Gen5)
            {
                m_Cbb = new CBBGen5(root);
                m_Clb = new CLBGen5(root);
            }
            else
                throw new NotImplementedException();

            // The CBB sits at y 200. The CLB sits at y 0, with its x 110 units right of the CBB's
            // left edge, so the CLB is drawn above the CBB.
            m_Cbb.SetLocation(0, 200f);
            m_Clb.SetLocation(m_Cbb.Bounds.Left + 110f, 0f);

            di.DrawingObjects.Add(m_Cbb);
            di.DrawingObjects.Add(m_Clb);

            // An endpoint takes Rx from the CBB and Tx from the CLB; a root complex swaps the two.
            // Any other product type throws.
            switch (productType)
            {
                case PCIeProductTypeE.GenericEndPoint:
                    m_Rx = m_Cbb.Rx;
                    m_Tx = m_Clb.Tx;
                    return di;

                case PCIeProductTypeE.GenericRootComplex:
                    m_Rx = m_Clb.Rx;
                    m_Tx = m_Cbb.Tx;
                    return di;

                default:
                    throw new Exception($"Unknown product type {productType}");
            }
        }

        protected override SmaDifferentialPair CemConnectorBoardRx
        {
            get
            {
                return m_Rx;
            }
        }

        protected override SmaDifferentialPair CemConnectorBoardTx
        {
            get
            {
                return m_Tx;
            }
        }
    }
}
