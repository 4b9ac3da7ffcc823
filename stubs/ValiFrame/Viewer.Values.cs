// Stand-in for the framework's value helpers that the viewer uses: the parameter formatter's
// sentinel values, uncertain values, culture switching and inline HTML images.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading;

namespace TelbeRen.ValiFrame.Base
{
    public class VFParameter
    {
        /// <summary>Values that stand for a missing, invalid or empty entry in a numeric column.</summary>
        public static class Formatter
        {
            public const double NotApplicable = double.MaxValue;
            public const double Invalid = double.MinValue;
            public const double EmptyString = double.Epsilon;
        }
    }

    /// <summary>A value with its uncertainty.</summary>
    public class VFUncertainValue : VFValue
    {
    }

    public static class VFCulture
    {
        public static void SetCultureInvariant(Thread thread)
        {
            thread.CurrentCulture = CultureInfo.InvariantCulture;
            thread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        public static void SetCultureEnglishOnCurrentThread()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
        }
    }

    public static class VFImageExtensions
    {
        /// <summary>The image as the src of an HTML img element: an inline PNG.</summary>
        public static string CreateHtmlImageSource(this Image image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return "data:image/png;base64," + Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
