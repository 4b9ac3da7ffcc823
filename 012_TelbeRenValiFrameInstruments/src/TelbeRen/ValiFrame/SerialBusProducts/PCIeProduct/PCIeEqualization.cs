/*
 * Converts PCIe transmitter equalization settings between three forms: named presets,
 * pre-shoot/de-emphasis values, and cursor coefficients. Preset lookups read the two static tables
 * at the bottom. Every coefficient conversion is handed to EqualizationCoefficients, which is
 * built from one form and read out as another. Going from coefficients to a preset chains both
 * paths: the coefficients become pre-shoot and de-emphasis, which then go through the
 * tolerance-based nearest-preset search. NRZ presets P0–P9 and PAM4 presets Q0–Q9 have separate
 * tables and searches but share the PreShootDeEmphasis type, and PreShoot2 is used only on the
 * PAM4 side.
 */
using TelbeRen.ValiFrame.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct
{
    /// <summary>
    /// Helper class to do conversions between different equalization requests etc.
    /// </summary>
    public static class PCIeEqualization
    {
        /// <summary>
        /// Coefficient resolution used by each conversion below when the caller gives none; it is
        /// passed through unchanged to ToCoefficientsUInt.
        /// </summary>
        public const uint DefaultCoefficientResolution = 64;

        /// <summary>
        /// a bit more strict regarding the Tolerance of Ps & De-Emphasis
        /// </summary>
        public static PCIeTransmitterPresetE? ToPreset(PreShootDeEmphasis psde, double minTolerance = 0.05)
        {
            // Forwards only PreShoot and DeEmphasis, so PreShoot2 and any tolerances stored in
            // psde are ignored; only the preset table's tolerances and minTolerance apply.
            return ToPreset(psde.PreShoot, psde.DeEmphasis, minTolerance);
        }

        /// <summary>
        /// Nearest-preset search. A preset qualifies only when both the pre-shoot and de-emphasis
        /// differences are within tolerance. Each tolerance is the preset's own tolerance, raised
        /// to minTolerance when it is smaller. Among qualifying presets, the smallest summed
        /// difference wins. For example, PS 0.0 with DE -4.0 misses P0 (distance 2.0, tolerance 1.5),
        /// fits P1 (0.5, 1.0) and P2 (0.4, 1.5), and P2 wins. When nothing fits, the result is null.
        /// </summary>
        public static PCIeTransmitterPresetE? ToPreset(double preShoot, double deEmphasis, double minTolerance = 0.05)
        {
            PCIeTransmitterPresetE? result = null;

            // Starts at MaxValue so that the first preset inside tolerance always becomes the
            // candidate.
            double best = double.MaxValue;

            foreach (var preset in FixedPresets)
            {
                // The indexer throws KeyNotFoundException if FixedPresets holds a preset that
                // PresetPsDeValues lacks, so the two must be edited together.
                var psdeP = PresetPsDeValues[preset];
                var dPS = Math.Abs(preShoot - psdeP.PreShoot);
                var dDE = Math.Abs(deEmphasis - psdeP.DeEmphasis);
                // Another trace: PS 2.3 with DE 0.0 fits P5 (distance 0.4) and P6 (0.2) but not P9
                // (1.2 > 1.0), so P6 is returned.
                var d = dPS + dDE;

                // The strict < keeps the preset that comes earlier in FixedPresets when summed
                // distances are equal. minTolerance matters where a table tolerance is 0.0. P4 has
                // 0.0 for both, so PS 0.03 with DE 0.0 still fits P4 under the default 0.05, while
                // with minTolerance 0 only the exact values would fit.
                if (dPS <= Math.Max(psdeP.PreShootTolerance, minTolerance) && dDE <= Math.Max(psdeP.DeEmphasisTolerance, minTolerance) && d < best)
                {
                    result = preset;
                    best = d;
                }
            }


            return result;
        }

        public static PCIeTransmitterPresetE? ToPreset(EqCoefficients coefficients)
        {
            return ToPreset(coefficients.PreCursor, coefficients.Cursor, coefficients.PostCursor);
        }

        public static PCIeTransmitterPresetE? ToPreset(uint preCursor, uint cursor, uint postCursor)
        {
            // The round trip through pre-shoot/de-emphasis uses the default minTolerance of 0.05,
            // so coefficients whose PS/DE fall outside every preset's tolerance give null.
            return ToPreset(ToPreShootAndDeEmphasis(preCursor, cursor, postCursor));
        }

        public static CoefficientsUInt ToCoefficients(PCIeTransmitterPresetE preset, uint resolution = DefaultCoefficientResolution)
        {
            // Unlike ToPreShootAndDeEmphasis(preset), this uses the indexer, so a preset missing
            // from PresetPsDeValues throws KeyNotFoundException instead of falling back to zeros.
            return ToCoefficients(PresetPsDeValues[preset], resolution);
        }

        public static CoefficientsUInt ToCoefficients(PreShootDeEmphasis psde, uint resolution = DefaultCoefficientResolution)
        {
            return EqualizationCoefficients.FromPreShootDeEmphasis(psde).ToCoefficientsUInt(resolution);
        }

        public static CoefficientsUInt ToCoefficients(double preShoot, double deEmphasis, uint resolution = DefaultCoefficientResolution)
        {
            return EqualizationCoefficients.FromPreShootDeEmphasis(preShoot, deEmphasis).ToCoefficientsUInt(resolution);
        }

        public static CoefficientsUInt ToCoefficientsUInt(CoefficientsFloat coefficientsFloat, uint resolution = DefaultCoefficientResolution)
        {
            return EqualizationCoefficients.FromCoefficientsFloat(coefficientsFloat).ToCoefficientsUInt(resolution);
        }

        public static CoefficientsUInt ToCoefficientsUInt(double preCursor, double cursor, double postCursor, uint resolution = DefaultCoefficientResolution)
        {
            return EqualizationCoefficients.FromCoefficientsFloat(preCursor, cursor, postCursor).ToCoefficientsUInt(resolution);
        }

        public static PreShootDeEmphasis ToPreShootAndDeEmphasis(PCIeTransmitterPresetE preset)
        {
            // A preset with no table entry yields PS 0 and DE 0, the same nominal values as P4, so
            // callers cannot tell the fallback from P4 by value alone.
            if (PresetPsDeValues.TryGetValue(preset, out var result))
                return result;
            else
                return new PreShootDeEmphasis() { PreShoot = 0, DeEmphasis = 0 };
        }

        public static PreShootDeEmphasis ToPreShootAndDeEmphasis(CoefficientsUInt coefficients)
        {
            return EqualizationCoefficients.FromCoefficientsUInt(coefficients).ToPreShootDeEmphasis();
        }

        public static PreShootDeEmphasis ToPreShootAndDeEmphasis(uint preCursor, uint cursor, uint postCursor)
        {
            return EqualizationCoefficients.FromCoefficientsUInt(preCursor, cursor, postCursor).ToPreShootDeEmphasis();
        }

        /// <summary>
        /// Return the preset string using a strict comparison of Ps & De-Emphasis,
        /// so that a conversion will result in the same preset if PS&DE is close enough
        /// or PX if not.
        /// </summary>
        public static string ToPresetStringStrict(double preShoot, double deEmphasis)
        {
            // The checks run in this order and the first match returns, so for an input near two
            // entries the winner depends on AlmostEqual's tolerance and this order. The nominal
            // values are written here again rather than read from PresetPsDeValues, so editing the
            // table leaves this mapping unchanged.
            if (preShoot.AlmostEqual(0.0) && deEmphasis.AlmostEqual(-6))
                return "P0";
            if (preShoot.AlmostEqual(0.0) && deEmphasis.AlmostEqual(-3.5))
                return "P1";
            if (preShoot.AlmostEqual(0.0) && deEmphasis.AlmostEqual(-4.4))
                return "P2";
            if (preShoot.AlmostEqual(0.0) && deEmphasis.AlmostEqual(-2.5))
                return "P3";
            if (preShoot.AlmostEqual(0.0) && deEmphasis.AlmostEqual(0))
                return "P4";
            if (preShoot.AlmostEqual(1.9) && deEmphasis.AlmostEqual(0.0))
                return "P5";
            if (preShoot.AlmostEqual(2.5) && deEmphasis.AlmostEqual(0.0))
                return "P6";
            if (preShoot.AlmostEqual(3.5) && deEmphasis.AlmostEqual(-6))
                return "P7";
            if (preShoot.AlmostEqual(3.5) && deEmphasis.AlmostEqual(-3.5))
                return "P8";
            if (preShoot.AlmostEqual(3.5) && deEmphasis.AlmostEqual(0))
                return "P9";
            else
                return "PX";
        }


        public static PreShootDeEmphasis ToPreShootAndDeEmphasis(PCIePam4TransmitterPresetE preset)
        {
            // The fallback zeroes all three values, which equal Q0's nominal values.
            if (PresetPs_1_2_DeValues.TryGetValue(preset, out var result))
                return result;
            else
                return new PreShootDeEmphasis() { PreShoot2 = 0, PreShoot = 0, DeEmphasis = 0 };
        }

        /// <summary>
        /// a bit more strict regarding the Tolerance of Ps & De-Emphasis
        /// </summary>
        public static PCIePam4TransmitterPresetE? ToPresetPam4(PreShootDeEmphasis psde, double minTolerance = 0.05)
        {
            // Maps PreShoot to preShoot1. Passing minTolerance explicitly makes this four-argument
            // call bind to the three-value PAM4 search and not to the NRZ one.
            return ToPreset(psde.PreShoot2, psde.PreShoot, psde.DeEmphasis, minTolerance);
        }

        /// <summary>
        /// A call with exactly three doubles binds to the NRZ overload above and takes the third
        /// value as minTolerance, because C# prefers the overload that needs no default argument.
        /// Reach this search through ToPresetPam4 or by passing all four arguments.
        /// </summary>
        public static PCIePam4TransmitterPresetE? ToPreset(double preShoot2, double preShoot1, double deEmphasis, double minTolerance = 0.05)
        {
            PCIePam4TransmitterPresetE? result = null;

            double best = double.MaxValue;

            foreach (var preset in FixedPresetsPam4)
            {
                var psdeP = PresetPs_1_2_DeValues[preset];
                var dPS2 = Math.Abs(preShoot2 - psdeP.PreShoot2);
                var dPS = Math.Abs(preShoot1 - psdeP.PreShoot);
                var dDE = Math.Abs(deEmphasis - psdeP.DeEmphasis);
                // Same rule as the NRZ search, summed over three distances. Every table tolerance
                // is 0.5, so minTolerance only changes the result when it is above 0.5. For
                // example, PS2 0.0, PS1 0.2, DE -1.2 fails Q0 (DE off by 1.2) and Q4 (2.3), but
                // fits Q3 with distances 0, 0.2 and 0.4, so Q3 is returned.
                var d = dPS2 + dPS + dDE;

                if (dPS2 <= Math.Max(psdeP.PreShoot2Tolerance, minTolerance) && dPS <= Math.Max(psdeP.PreShootTolerance, minTolerance) && dDE <= Math.Max(psdeP.DeEmphasisTolerance, minTolerance) && d < best)
                {
                    result = preset;
                    best = d;
                }
            }
            return result;
        }

        /// <summary>
        /// Search order for the NRZ ToPreset. It also decides ties, and only presets listed here
        /// can be returned by the search.
        /// </summary>
        public static PCIeTransmitterPresetE[] FixedPresets = new PCIeTransmitterPresetE[]
        {
            PCIeTransmitterPresetE.P0,
            PCIeTransmitterPresetE.P1,
            PCIeTransmitterPresetE.P2,
            PCIeTransmitterPresetE.P3,
            PCIeTransmitterPresetE.P4,
            PCIeTransmitterPresetE.P5,
            PCIeTransmitterPresetE.P6,
            PCIeTransmitterPresetE.P7,
            PCIeTransmitterPresetE.P8,
            PCIeTransmitterPresetE.P9
        };

        /// <summary>
        /// Search order and tie order for the PAM4 search; only these presets can be returned.
        /// </summary>
        public static PCIePam4TransmitterPresetE[] FixedPresetsPam4 = new PCIePam4TransmitterPresetE[]
        {
            PCIePam4TransmitterPresetE.Q0,
            PCIePam4TransmitterPresetE.Q1,
            PCIePam4TransmitterPresetE.Q2,
            PCIePam4TransmitterPresetE.Q3,
            PCIePam4TransmitterPresetE.Q4,
            PCIePam4TransmitterPresetE.Q5,
            PCIePam4TransmitterPresetE.Q6,
            PCIePam4TransmitterPresetE.Q7,
            PCIePam4TransmitterPresetE.Q8,
            PCIePam4TransmitterPresetE.Q9
        };

        //Ps CU and DE Mainboard
        public static Dictionary<PCIeTransmitterPresetE, PreShootDeEmphasis> PresetPsDeValues = new Dictionary<PCIeTransmitterPresetE, PreShootDeEmphasis>()
            {
                //Ps CU DE
                { PCIeTransmitterPresetE.P0, new PreShootDeEmphasis() {PreShoot = 0.0, DeEmphasis = -6.0, PreShootTolerance = 0.0, DeEmphasisTolerance = 1.5} },
                { PCIeTransmitterPresetE.P1, new PreShootDeEmphasis() {PreShoot = 0.0, DeEmphasis = -3.5, PreShootTolerance = 0.0, DeEmphasisTolerance = 1.0 } },
                { PCIeTransmitterPresetE.P2, new PreShootDeEmphasis() {PreShoot = 0.0, DeEmphasis = -4.4, PreShootTolerance = 0.0, DeEmphasisTolerance = 1.5} },
                { PCIeTransmitterPresetE.P3, new PreShootDeEmphasis() {PreShoot = 0.0, DeEmphasis = -2.5, PreShootTolerance = 0.0, DeEmphasisTolerance = 1.0 } },
                { PCIeTransmitterPresetE.P4, new PreShootDeEmphasis() {PreShoot = 0.0, DeEmphasis = 0.0 , PreShootTolerance = 0.0, DeEmphasisTolerance = 0.0 } },
                { PCIeTransmitterPresetE.P5, new PreShootDeEmphasis() {PreShoot = 1.9, DeEmphasis = 0.0 , PreShootTolerance = 1.0, DeEmphasisTolerance = 0.0 } },
                { PCIeTransmitterPresetE.P6, new PreShootDeEmphasis() {PreShoot = 2.5, DeEmphasis = 0.0 , PreShootTolerance = 1.0, DeEmphasisTolerance = 0.0 } },
                { PCIeTransmitterPresetE.P7, new PreShootDeEmphasis() {PreShoot = 3.5, DeEmphasis = -6.0, PreShootTolerance = 1.0, DeEmphasisTolerance = 1.5} },
                { PCIeTransmitterPresetE.P8, new PreShootDeEmphasis() {PreShoot = 3.5, DeEmphasis = -3.5, PreShootTolerance = 1.0, DeEmphasisTolerance = 1.0} },
                { PCIeTransmitterPresetE.P9, new PreShootDeEmphasis() {PreShoot = 3.5, DeEmphasis = 0.0 , PreShootTolerance = 1.0, DeEmphasisTolerance = 0.0} },
            };

        /// <summary>
        /// With every tolerance at 0.5, two presets can both fit one input only if they lie within
        /// 1.0 of each other on all three axes. No pair in this table does, so while minTolerance
        /// is at most 0.5, no more than one Q preset qualifies for any input.
        /// </summary>
        public static Dictionary<PCIePam4TransmitterPresetE, PreShootDeEmphasis> PresetPs_1_2_DeValues = new Dictionary<PCIePam4TransmitterPresetE, PreShootDeEmphasis>()
            {
                //Ps 2  Ps1  DE
                { PCIePam4TransmitterPresetE.Q0, new PreShootDeEmphasis() {PreShoot2 = 0.0, PreShoot = 0.0, DeEmphasis = 0.0, PreShoot2Tolerance = 0.5, PreShootTolerance = 0.5, DeEmphasisTolerance = 0.5 } },
                { PCIePam4TransmitterPresetE.Q1, new PreShootDeEmphasis() {PreShoot2 = 0.0, PreShoot = 1.6, DeEmphasis = 0.0, PreShoot2Tolerance = 0.5, PreShootTolerance = 0.5, DeEmphasisTolerance = 0.5 } },
                { PCIePam4TransmitterPresetE.Q2, new PreShootDeEmphasis() {PreShoot2 = 0.0, PreShoot = 3.5, DeEmphasis = 0.0, PreShoot2Tolerance = 0.5, PreShootTolerance = 0.5, DeEmphasisTolerance = 0.5 } },

                { PCIePam4TransmitterPresetE.Q3, new PreShootDeEmphasis() {PreShoot2 = 0.0, PreShoot = 0.0, DeEmphasis = -1.6, PreShoot2Tolerance = 0.5, PreShootTolerance = 0.5, DeEmphasisTolerance = 0.5 } },
                { PCIePam4TransmitterPresetE.Q4, new PreShootDeEmphasis() {PreShoot2 = 0.0, PreShoot = 0.0, DeEmphasis = -3.5, PreShoot2Tolerance = 0.5, PreShootTolerance = 0.5, DeEmphasisTolerance = 0.5 } },

                { PCIePam4TransmitterPresetE.Q5, new PreShootDeEmphasis() {PreShoot2 = -1.3, PreShoot = 4.7, DeEmphasis = 0.0, PreShoot2Tolerance = 0.5, PreShootTolerance = 0.5, DeEmphasisTolerance = 0.5 } },
                { PCIePam4TransmitterPresetE.Q6, new PreShootDeEmphasis() {PreShoot2 = -1.6, PreShoot = 3.5, DeEmphasis = -3.5, PreShoot2Tolerance = 0.5, PreShootTolerance = 0.5, DeEmphasisTolerance = 0.5 } },
                { PCIePam4TransmitterPresetE.Q7, new PreShootDeEmphasis() {PreShoot2 = -2.9, PreShoot = 4.7, DeEmphasis = 0, PreShoot2Tolerance = 0.5, PreShootTolerance = 0.5, DeEmphasisTolerance = 0.5 } },

                { PCIePam4TransmitterPresetE.Q8, new PreShootDeEmphasis() {PreShoot2 = -3.5, PreShoot = 6, DeEmphasis = 0, PreShoot2Tolerance = 0.5, PreShootTolerance = 0.5, DeEmphasisTolerance = 0.5 } },
                { PCIePam4TransmitterPresetE.Q9, new PreShootDeEmphasis() {PreShoot2 = -4.4, PreShoot = 6.9, DeEmphasis = -1.6, PreShoot2Tolerance = 0.5, PreShootTolerance = 0.5, DeEmphasisTolerance = 0.5 } },
            };
    }
}
