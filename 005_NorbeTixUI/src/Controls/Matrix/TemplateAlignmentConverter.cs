/*
 * Translates between template horizontal alignments and framework HorizontalAlignment values. It
 * works both as a binding value converter and through two static helpers that TableView calls
 * directly. Center and Right map by name, Full pairs with Stretch, and every other value becomes
 * Left.
 */
using System;
using System.Windows.Data;
using System.Windows;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

namespace NorbeTix.UI.Controls.Matrix
{
    public class TemplateAlignmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are not a TemplateHorizontalAlignment, including null, convert to Left.
            HorizontalAlignment alignment = HorizontalAlignment.Left;

            if(value is TemplateHorizontalAlignment)
            {
                alignment = ToHorizontalAlignment((TemplateHorizontalAlignment)value);
            }

            return alignment;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are not a HorizontalAlignment, including null, convert back to Left.
            TemplateHorizontalAlignment alignment = TemplateHorizontalAlignment.Left;

            if(value is HorizontalAlignment)
            {
                alignment = FromHorizontalAlignment((HorizontalAlignment)value);
            }

            return alignment;
        }

        /// <summary>
        /// Every template value other than Center, Right and Full maps to Left.
        /// </summary>
        public static HorizontalAlignment ToHorizontalAlignment(TemplateHorizontalAlignment alignment)
        {
            HorizontalAlignment result = HorizontalAlignment.Left;

            if(alignment == TemplateHorizontalAlignment.Center)
            {
                result = HorizontalAlignment.Center;
            }
            else if(alignment == TemplateHorizontalAlignment.Right)
            {
                result = HorizontalAlignment.Right;
            }
            else if(alignment == TemplateHorizontalAlignment.Full)
            {
                result = HorizontalAlignment.Stretch;
            }

            return result;
        }

        /// <summary>
        /// Stretch maps back to Full, so a Full round trip keeps its value; any unlisted value
        /// becomes Left.
        /// </summary>
        public static TemplateHorizontalAlignment FromHorizontalAlignment(HorizontalAlignment alignment)
        {
            TemplateHorizontalAlignment result = TemplateHorizontalAlignment.Left;

            if(alignment == HorizontalAlignment.Center)
            {
                result = TemplateHorizontalAlignment.Center;
            }
            else if(alignment == HorizontalAlignment.Right)
            {
                result = TemplateHorizontalAlignment.Right;
            }
            else if(alignment == HorizontalAlignment.Stretch)
            {
                result = TemplateHorizontalAlignment.Full;
            }

            return result;
        }
    }
}
