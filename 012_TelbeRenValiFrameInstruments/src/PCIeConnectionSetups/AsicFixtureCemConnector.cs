/*
 * Builds the drawing of an ASIC fixture: a CEM connector board, optionally followed by a trace
 * group, and exposes the fixture's data input and output SMA pairs. The constructor gets the trace
 * from TraceGroupFactory and builds the board through the overridable GetCemConnectorBoard. It
 * then picks the data inputs (the trace's inputs when there is a trace, otherwise the board's Rx)
 * and the outputs (always the board's Tx), and builds a description. PlaceElements puts the trace
 * 50 units below the board. AddConnections wires the trace outputs to the board's Rx pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class AsicFixtureCemConnector : DutGroup
    {
        protected VFDrawingInstrument m_CemConnectorBoard;
        protected SmaDifferentialPair m_DataOuputs;
        protected SmaDifferentialPair m_DataInputs;
        protected TraceGroup m_Trace;
        private readonly string m_Description;

        public override SmaDifferentialPair DataInputs
        {
            get
            {
                return m_DataInputs;
            }
        }

        public override SmaDifferentialPair DataOutputs
        {
            get
            {
                return m_DataOuputs;
            }
        }

        public override string Description
        {
            get
            {
                return m_Description;
            }
        }

        public override VFConnectionPoint PowerInput
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override SmaDifferentialPair RefClockInputs
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        protected virtual SmaDifferentialPair CemConnectorBoardRx
        {
            get
            {
                // Builds a new pair from the named points on every read; subclasses replace this
                // with pairs captured when their boards are built.
                return new SmaDifferentialPair(m_CemConnectorBoard.GetPointFromName("Rx+"),
                                               m_CemConnectorBoard.GetPointFromName("Rx-"));
            }
        }

        protected virtual SmaDifferentialPair CemConnectorBoardTx
        {
            get
            {
                return new SmaDifferentialPair(m_CemConnectorBoard.GetPointFromName("Tx+"),
                                               m_CemConnectorBoard.GetPointFromName("Tx-"));
            }
        }

        public AsicFixtureCemConnector(PCIeConnectionConfiguration config)
        {
            // A null result means the fixture has no trace group. The constructor, PlaceElements
            // and GetConnectionFromTraceToCemConnectorBoard each check for that case.
            m_Trace = TraceGroupFactory.GetGen4Trace(config);

            // This is a virtual call from the constructor, so a subclass override runs here,
            // before the subclass constructor body. Fields that the override sets must therefore
            // not be overwritten by that body.
            m_CemConnectorBoard = GetCemConnectorBoard(config.Version,
                                                       config.PCIeProductType,
                                                       root: SetupCreator.RootFolder);

            // With a trace, the signal enters at the trace, whose outputs AddConnections wires to
            // the board Rx. Without a trace, the board Rx pair is itself the fixture's input.
            if (m_Trace == null)
                m_DataInputs = CemConnectorBoardRx;
            else
                m_DataInputs = m_Trace.DataInputs;

            m_DataOuputs = CemConnectorBoardTx;
            // Runs after m_Trace is set because the descriptions read its TraceName.
            m_Description = GetDescription(config.PCIe45AsicFixture);
        }

        /// <summary>
        /// Creates the CEM connector board.
        /// </summary>
        /// <param name="root">Root folder with the drawing files.</param>
        /// <returns>The created CEM connector board VFDrawingInstrument.</returns>
        protected virtual VFDrawingInstrument GetCemConnectorBoard(PCIeConnections_VersionE version,
                                                                   PCIeProductTypeE productType,
                                                                   string root)
        {
            // Ignores version and product type and always returns a single CEMConnectorBoard; the
            // subclass uses both arguments.
            return new CEMConnectorBoard(root);
        }

        /// <summary>
        /// Gets a string that describes what the fixture is composed of.
        /// </summary>
        /// <param name="pcie4AsicFixture">Type of the ASIC fixture.</param>
        /// <returns>A string naming what the Asic Fixture consists of.</returns>
        private string GetDescription(PCIe4FixtureE pcie4AsicFixture)
        {
            switch (pcie4AsicFixture)
            {
                case PCIe4FixtureE.SigPCIe4Cem:
                {
                    // With no trace this returns "PCI-SIG Rev. 4 CEM Fixture Kit". With a trace it
                    // appends " with " and the trace name.
                    return "PCI-SIG Rev. 4 CEM Fixture Kit" + (m_Trace == null ? "" : " with " + m_Trace.TraceName);
                }

                case PCIe4FixtureE.BitCemConnM8048A:
                {
                    return "TelbeRen BIT-1020-0101-0, PCI Express Rev. 4 ASIC Calibration Channel, " +
                           "CEM Connector Board + M8048 " + m_Trace.TraceName + " Traces";
                }

                case PCIe4FixtureE.Generic:
                    return "CEM Connector Board with " + m_Trace.TraceName;

                default:
                    // Because this runs inside the constructor, any other fixture value makes
                    // construction fail.
                    throw new NotImplementedException("Unknown Fixture type: " + pcie4AsicFixture.ToString());
            }
        }


        public override void PlaceElements()
        {
            DrawingObjects.Add(m_CemConnectorBoard);
            if (m_Trace != null)
            {
                // The trace lays itself out before it is added and positioned. It is left-aligned
                // with the board, and its top is 50 units below the board's final bottom edge.
                m_Trace.PlaceElements();
                DrawingObjects.Add(m_Trace);
                m_Trace.SetLocation(m_CemConnectorBoard.FinalLocation.X,
                                           m_CemConnectorBoard.FinalBounds.Bottom + 50f);
            }
        }

        public override void AddConnections()
        {
            DrawingObjects.AddObjects(GetConnectionFromTraceToCemConnectorBoard());
        }


        private VFConnection[] GetConnectionFromTraceToCemConnectorBoard()
        {
            var conn = new List<VFConnection>();

            // Without a trace the array is empty, so AddConnections adds nothing.
            if (m_Trace != null)
                conn.AddRange(SmaDifferentialConnection.MakeAutoShaped(m_Trace.DataOutputs,
                                                                          CemConnectorBoardRx));
            return conn.ToArray();
        }
    }
}
