// Stand-in for the framework's transmitter equalization maths: pre-shoot/de-emphasis and the
// three tap coefficients (pre-cursor c-1, cursor c0, post-cursor c+1), by the standard PCIe
// definitions. With tap magnitudes normalised to |c-1| + c0 + |c+1| = 1:
//   Va = c0 - |c-1| + |c+1|  (first bit after a transition)
//   Vb = c0 - |c-1| - |c+1|  (steady bits)
//   Vc = c0 + |c-1| - |c+1|  (bit before a transition)
//   PreShoot = 20 log10(Vc / Vb), DeEmphasis = 20 log10(Vb / Va)
using System;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>Pre-shoot(s) and de-emphasis in dB, with the tolerances of a preset table entry.</summary>
    public class PreShootDeEmphasis
    {
        public double PreShoot { get; set; }
        public double PreShoot2 { get; set; }
        public double DeEmphasis { get; set; }
        public double PreShootTolerance { get; set; }
        public double PreShoot2Tolerance { get; set; }
        public double DeEmphasisTolerance { get; set; }
    }

    /// <summary>Tap magnitudes in steps of a resolution (they sum to it).</summary>
    public class CoefficientsUInt
    {
        public CoefficientsUInt(uint preCursor, uint cursor, uint postCursor)
        {
            PreCursor = preCursor;
            Cursor = cursor;
            PostCursor = postCursor;
        }

        public uint PreCursor { get; }
        public uint Cursor { get; }
        public uint PostCursor { get; }
    }

    /// <summary>Tap values as fractions of the full swing.</summary>
    public class CoefficientsFloat
    {
        public CoefficientsFloat(double preCursor, double cursor, double postCursor)
        {
            PreCursor = preCursor;
            Cursor = cursor;
            PostCursor = postCursor;
        }

        public double PreCursor { get; }
        public double Cursor { get; }
        public double PostCursor { get; }
    }

    /// <summary>One equalization setting, held as normalised tap magnitudes.</summary>
    public class EqualizationCoefficients
    {
        private readonly double m_pre, m_cursor, m_post;

        private EqualizationCoefficients(double preCursor, double cursor, double postCursor)
        {
            double sum = Math.Abs(preCursor) + Math.Abs(cursor) + Math.Abs(postCursor);
            m_pre = Math.Abs(preCursor) / sum;
            m_cursor = Math.Abs(cursor) / sum;
            m_post = Math.Abs(postCursor) / sum;
        }

        public static EqualizationCoefficients FromPreShootDeEmphasis(PreShootDeEmphasis psde)
        {
            return FromPreShootDeEmphasis(psde.PreShoot, psde.DeEmphasis);
        }

        public static EqualizationCoefficients FromPreShootDeEmphasis(double preShoot, double deEmphasis)
        {
            // Va = 1 - 2|c-1| and Vc = 1 - 2|c+1|, so Va + Vc = 1 + Vb.
            double vcToVb = Math.Pow(10, preShoot / 20);
            double vbToVa = Math.Pow(10, deEmphasis / 20);
            double vb = 1 / (1 / vbToVa + vcToVb - 1);
            double pre = (1 - vb / vbToVa) / 2;
            double post = (1 - vb * vcToVb) / 2;
            return new EqualizationCoefficients(pre, 1 - pre - post, post);
        }

        public static EqualizationCoefficients FromCoefficientsFloat(CoefficientsFloat coefficients)
        {
            return FromCoefficientsFloat(coefficients.PreCursor, coefficients.Cursor, coefficients.PostCursor);
        }

        public static EqualizationCoefficients FromCoefficientsFloat(double preCursor, double cursor, double postCursor)
        {
            return new EqualizationCoefficients(preCursor, cursor, postCursor);
        }

        public static EqualizationCoefficients FromCoefficientsUInt(CoefficientsUInt coefficients)
        {
            return FromCoefficientsUInt(coefficients.PreCursor, coefficients.Cursor, coefficients.PostCursor);
        }

        public static EqualizationCoefficients FromCoefficientsUInt(uint preCursor, uint cursor, uint postCursor)
        {
            return new EqualizationCoefficients(preCursor, cursor, postCursor);
        }

        /// <summary>Pre- and post-cursor rounded to steps of the resolution; the cursor takes the rest.</summary>
        public CoefficientsUInt ToCoefficientsUInt(uint resolution)
        {
            uint pre = (uint)Math.Round(m_pre * resolution);
            uint post = (uint)Math.Round(m_post * resolution);
            return new CoefficientsUInt(pre, resolution - pre - post, post);
        }

        public PreShootDeEmphasis ToPreShootDeEmphasis()
        {
            double va = m_cursor - m_pre + m_post;
            double vb = m_cursor - m_pre - m_post;
            double vc = m_cursor + m_pre - m_post;
            return new PreShootDeEmphasis { PreShoot = 20 * Math.Log10(vc / vb), DeEmphasis = 20 * Math.Log10(vb / va) };
        }
    }
}
