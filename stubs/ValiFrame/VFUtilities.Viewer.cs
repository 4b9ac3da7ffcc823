// Stand-in for the framework's utilities: the emptiness test the viewer uses on lists and strings.
using System.Collections.Generic;
using System.Linq;

namespace TelbeRen.ValiFrame.Base
{
    public static partial class VFUtilities
    {
        public static bool IsNullOrEmpty<T>(IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }
    }
}
