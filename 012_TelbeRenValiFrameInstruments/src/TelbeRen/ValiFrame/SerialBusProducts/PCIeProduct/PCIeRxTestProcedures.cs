/*
 * Helpers for Rx test results. One extension method collects jitter components from an
 * IRxTestJitter, converts each to seconds through the procedure and hands them to the procedure's
 * own maximum-SJ calculation. The other two map one BER result (received bits, error bits, BER) to
 * a table cell color and to a display string. Both BER helpers treat a received-bit count of zero
 * or less as a failure to synchronize, and they check it before anything else.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;

namespace TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct
{
    public static class PCIeRxTestProcedures
    {
        /// <summary>
        /// Converts the second-tone SJ amplitude, the RJ and the spur to seconds with the
        /// procedure's converter, then calls the five-argument overload. The frequency and the SSC
        /// deviation pass through unchanged.
        /// </summary>
        public static double GetMaxSinusoidalJitterInSeconds(this IRxTestProcedure testProcedure, IRxTestJitter testJitter, double frequency)
        {
            double sjSecondTone = testProcedure.GetJitterValueInSeconds(testJitter.SecondToneSinusoidalJitterAmplitude);
            double rj = testProcedure.GetJitterValueInSeconds(testJitter.RandomJitter);
            double spur = testProcedure.GetJitterValueInSeconds(testJitter.SinSpur);
            return testProcedure.GetMaxSinusoidalJitterInSeconds(frequency, rj, sjSecondTone, spur, testJitter.SSCDeviation);
        }

        /// <summary>
        /// Checks run top to bottom and the first match wins. An error count within allowedErrors
        /// is plain Green whatever the BER. Otherwise the BER is binned by decade: for example,
        /// 5e-9 fails the 1e-9 test and becomes Yellow at the 1e-8 step, and anything above 1e-3 is
        /// Red.
        /// </summary>
        public static VFColor GetCellColorFromBer(double receivedBits, double errorBits, double ber, double allowedErrors)
        {
            // No received bits means no sync, shown as DarkRed; this case takes precedence over
            // the error and BER checks.
            if (receivedBits <= 0.0)
            {
                return VFColor.CellColor.DarkRed;
            }
            else if (errorBits <= allowedErrors)
            {
                return VFColor.CellColor.Green;
            }
            else if (ber <= 1e-11)
            {
                return VFColor.CellColor.Green1;
            }
            else if (ber <= 1e-10)
            {
                return VFColor.CellColor.Green2;
            }
            else if (ber <= 1e-9)
            {
                return VFColor.CellColor.Green3;
            }
            else if (ber <= 1e-8)
            {
                return VFColor.CellColor.Yellow;
            }
            else if (ber <= 1e-7)
            {
                return VFColor.CellColor.Yellow1;
            }
            else if (ber <= 1e-6)
            {
                return VFColor.CellColor.Yellow2;
            }
            else if (ber <= 1e-5)
            {
                return VFColor.CellColor.Orange;
            }
            else if (ber <= 1e-4)
            {
                return VFColor.CellColor.Orange1;
            }
            else if (ber <= 1e-3)
            {
                return VFColor.CellColor.DarkOrange;
            }
            else
            {
                return VFColor.CellColor.Red;
            }
        }

        /// <summary>
        /// Examples: received 0 gives "BER: no sync"; 3 errors gives "BER: 3 Errors"; 25 errors
        /// with a BER of 1.234e-12 gives "BER: 1.23e-12".
        /// </summary>
        public static string GetFormattedBerResult(double receivedBits, double errorBits, double ber)
        {
            string result;

            if (receivedBits > 0.0)
            {
                // Exactly one error takes the singular. Every count up to ten, including zero,
                // takes the plural, so a clean run reads "BER: 0 Errors".
                if (errorBits == 1)
                {
                    result = "1 Error";
                }
                else if (errorBits <= 10)
                {
                    result = $"{errorBits} Errors";
                }
                else
                {
                    // Above ten errors the BER itself is shown in exponent form with two decimals,
                    // for example 4.5e-7 prints as "4.50e-7".
                    result = string.Format("{0:0.00e+0}", ber);
                }
            }
            else
            {
                result = "no sync";
            }

            return $"BER: {result}";
        }
    }
}
