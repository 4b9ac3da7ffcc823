// Stand-in for the framework's corporate colours, used for Passed/Incomplete/Failed cells.
using System.Drawing;

namespace TelbeRen.ValiFrame.Base
{
    public partial class VFColor
    {
        public static class CorporateIdentity
        {
            public static readonly VFColor Green = new VFColor(Color.FromArgb(0, 150, 60));
            public static readonly VFColor Yellow1 = new VFColor(Color.FromArgb(230, 170, 0));
            public static readonly VFColor Red1 = new VFColor(Color.FromArgb(210, 0, 30));
        }
    }
}
