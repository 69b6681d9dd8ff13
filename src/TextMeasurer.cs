using System.Windows;
using System.Windows.Media;

namespace TelneBex
{
    /// <summary>
    /// Measures text with WPF, independent of Revit text notes.
    /// </summary>
    public static class TextMeasurer
    {
        /// <summary>
        /// Returns width of rendered WPF text in millimeters.
        /// fontFamily: e.g. "Segoe UI"
        /// fontSizePt: font size in points (e.g. 10)
        /// </summary>
        public static double MeasureTextWidthMM(string text, string fontFamily, double fontSizePt)
        {
            // typeface
            var typeface = new Typeface(new FontFamily(fontFamily), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

            // FormattedText uses DIPs (1/96 inch), so the size in points (1/72 inch) is converted
            var formatted = new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                typeface,
                fontSizePt * 96.0 / 72.0,
                Brushes.Black,
                VisualTreeHelper.GetDpi(new System.Windows.Controls.TextBlock()).PixelsPerDip);

            // width in DIPs
            double widthDip = formatted.Width;

            // convert DIPs to inches: 1 inch = 96 dip
            double inches = widthDip / 96.0;

            // convert inches to millimeters
            double mm = inches * 25.4;
            // For example, 48 DIPs is 0.5 inch, which is 12.7 mm.
            return mm;
        }
    }
}
