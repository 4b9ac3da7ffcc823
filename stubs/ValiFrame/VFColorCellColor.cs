// Stand-in for the framework's palette of table-cell colours (VFColor.CellColor).
using System.Drawing;

namespace TelbeRen.ValiFrame.Base
{
    public partial class VFColor
    {
        /// <summary>Cell colours from good (greens) over warnings (yellows, oranges) to bad (reds).</summary>
        public static class CellColor
        {
            public static VFColor DarkRed { get; } = new VFColor(Color.DarkRed);
            public static VFColor Green { get; } = new VFColor(Color.Green);
            public static VFColor Green1 { get; } = new VFColor(Color.LimeGreen);
            public static VFColor Green2 { get; } = new VFColor(Color.YellowGreen);
            public static VFColor Green3 { get; } = new VFColor(Color.GreenYellow);
            public static VFColor Yellow { get; } = new VFColor(Color.Yellow);
            public static VFColor Yellow1 { get; } = new VFColor(Color.Gold);
            public static VFColor Yellow2 { get; } = new VFColor(Color.Goldenrod);
            public static VFColor Orange { get; } = new VFColor(Color.Orange);
            public static VFColor Orange1 { get; } = new VFColor(Color.Coral);
            public static VFColor DarkOrange { get; } = new VFColor(Color.DarkOrange);
            public static VFColor Red { get; } = new VFColor(Color.Red);
        }
    }
}
