/*
 * Turns the switch setup into a receive-only path to a scope. A single switch-to-scope instrument
 * replaces the receive board group. The transmit board group, the output instrument, their
 * placement and the transmit connections are all left out. The receive connections run from the
 * switch input instrument into the Rx module pair, and from that pair's channel 1 to the scope
 * instrument.
 */
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    // Using the Asic Cal board setup, we can use a different connection method 
    // to keep the setup down to one SMA
    internal class ScopeSwitchConnection : SwitchConnection
    {
        /// <summary>
        /// Set in MakeRxSwitchBoardGroup, which the base constructor calls, and then used for
        /// placement and the scope connection.
        /// </summary>
        protected VFDrawingInstrument m_SwitchToScopeInstrument;

        public ScopeSwitchConnection(PCIeConnectionConfiguration config) : base(config)
        {
        }

        protected override void MakeRxSwitchBoardGroup()
        {
            // Adding the instrument to the drawing objects is what makes it appear in the setup.
            m_SwitchToScopeInstrument = new VFDrawingInstrument("Instruments/PCIeSwitchToScope.vcd", SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchToScopeInstrument);
        }


        protected override void MakeTxSwitchBoardGroup()
        {
        }

        protected override void MakeSwitchOutputInstrument()
        {
        }

        protected override void PlaceAndSetRxSwitchBoardGroupLocation()
        {
            // It is placed a quarter of the Rx module pair's width from the left and 10 units
            // below the frame.
            m_SwitchToScopeInstrument.SetLocation(m_RxSwitchModulePair.FinalSize.Width * 0.25f, m_Frame.FinalBounds.Bottom + 10);
        }

        /// <summary>
        /// This must stay empty, because no Tx board group or output instrument exists for the base
        /// placement to use.
        /// </summary>
        protected override void PlaceAndSetTxSwitchBoardGroupLocation()
        {
        }

        protected override VFConnection[] GetRxConnections()
        {
            var scopeConnection = new SmaDifferentialPair(m_SwitchToScopeInstrument.GetPointFromName("Datap"),
                m_SwitchToScopeInstrument.GetPointFromName("Datan"));
            // Both scope legs get a preferred angle of 0, which guides how the auto-shaped
            // connection is routed.
            scopeConnection.Positive.PreferredAngle = 0;
            scopeConnection.Negative.PreferredAngle = 0;

            var connections = new List<VFConnection>();
            connections.AddRange(SmaDifferentialConnection.MakeAutoShaped(new SmaDifferentialPair(m_SwitchInputInstrument.GetPointFromName("Datap"),
                m_SwitchInputInstrument.GetPointFromName("Datan")), m_RxSwitchModulePair.DataInput));
            m_DescriptionBuilder.AppendLineDifferential("- Connect RX IN to Input of " +
                                                        m_RxSwitchModulePair.Description + ".");

            // Only channel 1 is routed, whatever lanes are enabled.
            connections.AddRange(SmaDifferentialConnection.MakeAutoShaped(m_RxSwitchModulePair.DataOutput(1), scopeConnection));
            m_DescriptionBuilder.AppendLineDifferential("- Connect Channel 1 of " + m_RxSwitchModulePair.Description +
                                                        " to Scope.");
            return connections.ToArray();
        }

        protected override VFConnection[] GetTxConnections()
        {
            return m_EmptyConnectionArray;
        }
    }
}
