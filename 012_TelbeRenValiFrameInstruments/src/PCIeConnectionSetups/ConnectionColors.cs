/*
 * Holds the fixed line colors that the setup drawings share for TP1 cables, channel-to-scope
 * cables and DUT clock cables.
 */
using System.Drawing;
namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal static class ConnectionColors
    {
        public static readonly Color Tp1CableColor = Color.Blue;
        public static readonly Color AsicReplicaToDso = Color.Purple;
        public static readonly Color DutClockCableColor = Color.Orange;
    }
}
