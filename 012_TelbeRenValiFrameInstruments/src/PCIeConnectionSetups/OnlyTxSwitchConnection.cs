/*
 * Keeps only the transmit side of the switch setup. Empty overrides drop the receive board group,
 * the switch input instrument and their placement, and no receive connections are drawn.
 */
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    class OnlyTxSwitchConnection : SwitchConnection
    {
        public OnlyTxSwitchConnection(PCIeConnectionConfiguration config) : base(config)
        {
        }

        protected override void MakeRxSwitchBoardGroup()
        {
            
        }

        protected override void MakeSwitchInputInstrument()
        {
            
        }

        protected override void PlaceAndSetRxSwitchBoardGroupLocation()
        {
            
        }

        protected override void SetSwitchInputInstrumentLocation()
        {
            
        }

        protected override VFConnection[] GetRxConnections()
        {
            // The shared empty array makes AddConnections add nothing for the receive side.
            return m_EmptyConnectionArray;
        }
    }
}
