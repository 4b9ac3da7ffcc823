// Stand-in for the framework's maths helpers that the graph uses: directed rounding and clamping.
using System;

namespace TelbeRen.ValiFrame
{
    public enum RoundingDirectionE { Floor, Ceiling }

    public static partial class VFMath
    {
        /// <summary>Rounds <paramref name="value"/> to <paramref name="digits"/> decimals in the given direction.</summary>
        public static double Round(double value, int digits, RoundingDirectionE direction)
        {
            double scale = Math.Pow(10, digits);
            return direction == RoundingDirectionE.Floor ? Math.Floor(value * scale) / scale : Math.Ceiling(value * scale) / scale;
        }

        public static double Clamp(double value, float min, float max)
        {
            return Math.Max(min, Math.Min(max, value));
        }
    }
}
