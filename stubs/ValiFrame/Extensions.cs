// Stand-in for the framework's extension methods on strings and numbers.
using System;

namespace TelbeRen.ValiFrame
{
    public static partial class VFMath
    {
        /// <summary>True when the two values differ by no more than a relative 1e-9 (absolute near zero).</summary>
        public static bool AlmostEqual(this double a, double b)
        {
            return Math.Abs(a - b) <= 1e-9 * Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));
        }
    }

    public static class VFStringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
