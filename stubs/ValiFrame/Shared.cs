// Stand-in for framework helpers that several folders use; each folder's part adds its members
// in a partial file of its own.
using System.Drawing;

namespace TelbeRen.ValiFrame
{
    public static partial class VFMath
    {
    }
}

namespace TelbeRen.ValiFrame.Base
{
    public static partial class VFUtilities
    {
    }

    /// <summary>A named colour of the framework's palettes.</summary>
    public partial class VFColor
    {
        public VFColor(Color value) { Value = value; }
        public Color Value { get; }
    }
}
