/*
 * Holds one PCIe 6 eye measurement as calibration values read by column name: eye height, eye
 * width, the CTLE used and the vertical scale. All four fields start as NaN until assigned. The
 * name constants and ColumnNames are marked JsonIgnore, which leaves the four public fields for
 * Json.NET to write.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct
{
    public class PCIe6EyeHeightEyeWidthResult : ICalValues
    {
        [JsonIgnore]
        public const string EyeHeightName = "Eye Height";

        [JsonIgnore]
        public const string EyeWidthName = "Eye Width";

        [JsonIgnore]
        public const string UsedCtleName = "CTLE";

        [JsonIgnore]
        public const string VerticalScaleName = "Vertical Scaling";

        public double EyeHeight;
        public double EyeWidth;
        public double UsedCtle;
        public double VerticalScale;

        public PCIe6EyeHeightEyeWidthResult()
        {
            EyeHeight = double.NaN;
            EyeWidth = double.NaN;
            UsedCtle = double.NaN;
            VerticalScale = double.NaN;
        }

        /// <summary>
        /// The column order is CTLE, vertical scaling, eye height, eye width, which differs from
        /// the field order; anything that iterates ColumnNames sees this order.
        /// </summary>
        private static readonly IEnumerable<string> m_ColumnNames = new[]
        {
            UsedCtleName,
            VerticalScaleName,
            EyeHeightName,
            EyeWidthName
        };

        [JsonIgnore]
        public IEnumerable<string> ColumnNames
        {
            get { return m_ColumnNames; }
        }

        /// <summary>
        /// Names must match the constants exactly, including case; any other name throws an
        /// ArgumentException that carries that name.
        /// </summary>
        public double GetValue(string name)
        {
            switch (name)
            {
                case EyeHeightName: return EyeHeight;
                case EyeWidthName: return EyeWidth;
                case UsedCtleName: return UsedCtle;
                case VerticalScaleName: return VerticalScale;

                default:
                    throw new ArgumentException(name);
            }
        }
    }
}
