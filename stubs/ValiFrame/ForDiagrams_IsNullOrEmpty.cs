// Stand-in for the framework's string extension that folder 012's connection settings use.
namespace TelbeRen.ValiFrame.Base
{
    public static partial class VFUtilities
    {
        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}
