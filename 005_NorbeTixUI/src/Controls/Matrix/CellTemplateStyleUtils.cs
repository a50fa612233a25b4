using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

namespace NorbeTix.UI.Controls.Matrix
{
    /// <summary>
    /// Util methods to test that two compiled cell template styles are identical in all testable features.
    /// </summary>
    public static class CellTemplateStyleUtils
    {
        /// <summary>
        /// Tests to see if two intersection style are equals.
        /// </summary>
        /// <returns>
        /// true if two style are equals.
        /// false if one or more properity differ.
        /// true if both intersection are null.
        /// </returns>
        public static bool Equals(CellTemplateStyle x, CellTemplateStyle y)
        {
            // Two null styles count as equal; one null and one set count as different. After these
            // checks both are non-null.
            if (x == null && y == null) return true;
            else if (x == null && y != null) return false;
            else if (x != null && y == null) return false;

            // Checked in a fixed order and stops at the first mismatch. Colours go through
            // DesignerColorUtilities rather than the != operator.
            if (x.MarginLeft != y.MarginLeft) return false;
            else if (x.MarginTop != y.MarginTop) return false;
            else if (x.MarginRight != y.MarginRight) return false;
            else if (x.MarginBottom != y.MarginBottom) return false;
            else if (x.HasBorder != y.HasBorder) return false;
            else if (!DesignerColorUtilities.AreEquals(x.Border, y.Border)) return false;
            else if (x.HasBackground != y.HasBackground) return false;
            else if (!DesignerColorUtilities.AreEquals(x.Background, y.Background)) return false;
            else if (NotEquals(x.TextAttributes, y.TextAttributes)) return false;
            else if (x.HorizontalAlignment != y.HorizontalAlignment) return false;
            else if (x.VerticalAlignment != y.VerticalAlignment) return false;
            else return true;
        }
        /// <summary>
        /// Tests to see if two intersection style are not equals. 
        /// </summary>
        /// <returns>
        /// true if one or more properity differ.
        /// false if two style are equals.
        /// false if both intersection are null.
        /// </returns>
        public static bool NotEquals(CellTemplateStyle x, CellTemplateStyle y)
        {
            // This is always the exact opposite of Equals, including the null cases.
            return !Equals(x, y);
        }
        /// <summary>
        /// Tests to see if two Label attributes are equals.
        /// </summary>
        /// <returns>
        /// true if two attributes are equals.
        /// false if one or more properity differ.
        /// true if two intersection are null.
        /// </returns>
        public static bool Equals(LabelAttributes x, LabelAttributes y)
        {
            // Null handling follows the style overload: both null is equal, exactly one null is
            // different.
            if (x == null && y == null) return true;
            else if (x == null && y != null) return false;
            else if (x != null && y == null) return false;

            // Only font, size, colour, bold, italic and underline take part. Any other member of
            // LabelAttributes is ignored.
            if (x.FontFamily != y.FontFamily) return false;
            else if (x.FontSize != y.FontSize) return false;
            else if (!DesignerColorUtilities.AreEquals(x.LabelColor, y.LabelColor)) return false;
            else if (x.IsBold != y.IsBold) return false;
            else if (x.IsItalic != y.IsItalic) return false;
            else if (x.IsUnderlined != y.IsUnderlined) return false;
            else return true;
        }
        /// <summary>
        /// Tests to see if two Label attributes are not equals. 
        /// </summary>
        /// <returns>
        /// true if one or more properity differ.
        /// false if two attributes are equals.
        /// false if both intersection are null.
        /// </returns>
        public static bool NotEquals(LabelAttributes x, LabelAttributes y)
        {
            return !Equals(x, y);
        }
        /// <summary>
        /// Tests to see if two cell texts are equals.
        /// </summary>
        /// <returns>
        /// true if two texts are equals.
        /// false if one or more properity differ.
        /// true if two texts are null.
        /// </returns>
        public static bool Equals(CellTextTemplate x, CellTextTemplate y)
        {
            if (x == null && y == null) return true;
            else if (x == null && y != null) return false;
            else if (x != null && y == null) return false;

            // Only the Text member is compared, using ordinal string equality, so two null texts
            // count as equal.
            if (x.Text != y.Text) return false;
            else return true;
        }
        /// <summary>
        /// Tests to see if two cell texts are not equals. 
        /// </summary>
        /// <returns>
        /// true if one or more properity differ.
        /// false if two texts are equals.
        /// false if both texts are null.
        /// </returns>
        public static bool NotEquals(CellTextTemplate x, CellTextTemplate y)
        {
            return !Equals(x, y);
        }
        /// <summary>
        /// Retruns the deafult vertical alignment.
        /// </summary>
        /// <returns>TOP</returns>
        private static TemplateVerticalAlignment DefaultVerticalAlignment
        {
            // Merge and reset treat this value as "not set", so an explicit Top can never override
            // another style.
            get { return TemplateVerticalAlignment.Top; }
        }
        /// <summary>
        /// Retruns the deafult horizontal alignment.
        /// </summary>
        /// <returns>Left</returns>
        private static TemplateHorizontalAlignment DefaultHorizontalAlignment
        {
            // As with the vertical default, an explicit Left is treated as "not set" by merge and
            // reset.
            get { return TemplateHorizontalAlignment.Left; }
        }
        /// <summary>
        /// Returns the default style of a table template style.
        /// </summary>
        /// <returns></returns>
        public static CellTemplateStyle GetDefaultTemplateStyle()
        {
            // Margins stay 0, the border and background flags stay off, and the colours stay null.
            // These are the "not set" values that MergeWidth fills and ResetToDefault restores.
            return new CellTemplateStyle()
            {
                TextAttributes = new LabelAttributes(),
                HorizontalAlignment = DefaultHorizontalAlignment,
                VerticalAlignment = DefaultVerticalAlignment
            };
        }
        /// <summary>
        /// Merges the props of the style to the current style.
        /// </summary>
        public static void MergeWidth(this CellTemplateStyle current, CellTemplateStyle style)
        {
            // A null source leaves current untouched. Current itself must not be null.
            if (style == null)
                return;
            // This calls the instance Equals inherited by CellTemplateStyle, not the static
            // overload above.
            if (current.Equals(style))
                return;

            // Each value is copied only when current still holds its "not set" value and style
            // holds something else. For example, MarginLeft 0 merged with 4 becomes 4, but 2
            // merged with 4 stays 2.
            if (current.MarginLeft == 0 
                && style.MarginLeft != 0)
                current.MarginLeft = style.MarginLeft;

            if (current.MarginTop == 0 
                && style.MarginTop != 0)
                current.MarginTop = style.MarginTop;

            if (current.MarginRight == 0 
                && style.MarginRight != 0)
                current.MarginRight = style.MarginRight;

            if (current.MarginBottom == 0 
                && style.MarginBottom != 0)
                current.MarginBottom = style.MarginBottom;

            // The flag can only be switched on by a merge, never off.
            if (!current.HasBorder 
                && style.HasBorder)
                current.HasBorder = style.HasBorder;

            // The colour reference is copied as is, so both styles then point to the same colour
            // object.
            if (current.Border == null 
                && style.Border != null)
                current.Border = style.Border;

            if (!current.HasBackground 
                && style.HasBackground)
                current.HasBackground = style.HasBackground;

            if (current.Background == null 
                && style.Background != null)
                current.Background = style.Background;

            // The attributes object is shared rather than copied, so later edits through one style
            // show up in the other.
            if (current.TextAttributes == null 
                && style.TextAttributes != null)
                current.TextAttributes = style.TextAttributes;

            // A current value of Left is taken as unset and replaced by any non-Left alignment
            // from style.
            if (current.HorizontalAlignment == DefaultHorizontalAlignment
                && style.HorizontalAlignment != DefaultHorizontalAlignment)
                current.HorizontalAlignment = style.HorizontalAlignment;

            if (current.VerticalAlignment == DefaultVerticalAlignment
                && style.VerticalAlignment != DefaultVerticalAlignment)
                current.VerticalAlignment = style.VerticalAlignment;
        }
        /// <summary>
        /// Removes the props that equal the style.
        /// </summary>
        /// <param name="current"></param>
        /// <param name="style"></param>
        public static void ResetToDefault(this CellTemplateStyle current, CellTemplateStyle style)
        {
            // A null style resets nothing. Current must not be null.
            if (style == null)
                return;
            // Uses the same instance Equals as in MergeWidth. When it matches, every member is
            // cleared to its "not set" value.
            if (current.Equals(style))
            {
                current.MarginLeft = current.MarginTop = current.MarginRight = current.MarginBottom = 0;
                current.HasBorder = current.HasBackground = false;
                current.Background = current.Border = null;
                current.TextAttributes = null;
                current.HorizontalAlignment = DefaultHorizontalAlignment;
                current.VerticalAlignment = DefaultVerticalAlignment;
            }
            else
            {
                // Any member that matches style is cleared, so only the overrides remain. For
                // example, margins of 5,0,5,0 against 5,2,3,0 leave 0,0,5,0.
                if (current.MarginLeft == style.MarginLeft) current.MarginLeft = 0;
                if (current.MarginTop == style.MarginTop) current.MarginTop = 0;
                if (current.MarginRight == style.MarginRight) current.MarginRight = 0;
                if (current.MarginBottom == style.MarginBottom) current.MarginBottom = 0;

                // When both flags are true the flag is cleared. When both are false it stays
                // false.
                if (current.HasBorder == style.HasBorder) current.HasBorder = false;
                // The colour is cleared only when DesignerColorUtilities reports the two as equal.
                if (DesignerColorUtilities.AreEquals(current.Border, style.Border)) current.Border = null;

                if (current.HasBackground == style.HasBackground) current.HasBackground = false;
                if (DesignerColorUtilities.AreEquals(current.Background, style.Background)) current.Background = null;

                // This resolves to the static LabelAttributes overload, so the comparison is field
                // by field.
                if (Equals(current.TextAttributes, style.TextAttributes)) current.TextAttributes = null;
                if (current.HorizontalAlignment == style.HorizontalAlignment) current.HorizontalAlignment = DefaultHorizontalAlignment;
                if (current.VerticalAlignment == style.VerticalAlignment) current.VerticalAlignment = DefaultVerticalAlignment;
            }
        }
    }
}
