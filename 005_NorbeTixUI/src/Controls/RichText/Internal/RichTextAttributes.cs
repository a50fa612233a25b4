/*
 * Converts text formatting (font family, size, bold, italic, underline and color) between three
 * forms: dependency property values on WPF selections and text elements, the "style" attributes of
 * XML span markup, and CSS-like "name:value;..." strings. Every reader fills a fresh instance,
 * with null meaning "not set or mixed", and the XML reader works by first merging attributes into
 * one style string and handing it to the string parser. ToString writes the same keys that the
 * string parser reads. Fill pushes the values back onto a selection or element, so the class is
 * also the round-trip path between markup and the live document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Linq;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    /// <summary>
    /// Class used to transfer between rich text objects and control attributes and
    /// parse/stringify CSS properties
    /// </summary>
    internal sealed class RichTextAttributes
    {
        #region Public properties

        /// <summary>
        /// Null in any of these properties means the value is unknown or mixed, and it maps to
        /// UnsetValue or to an omitted CSS key.
        /// </summary>
        public string FontFamily { get; set; }
        public double? FontSize { get; set; }
        public bool? IsBold { get; set; }
        public bool? IsItalic { get; set; }
        public bool? IsUnderline { get; set; }
        /// <summary>
        /// A color name as produced and consumed by DesignerColorUtilities, kept as a string so it
        /// can be written straight into a style.
        /// </summary>
        public string Color { get; set; }

        #endregion


        internal RichTextAttributes()
        {
        }


        #region Control Attribute I/O

        /// <summary>
        /// A new all-null instance is built on each access, so a caller can change the returned
        /// object without affecting later callers.
        /// </summary>
        internal static RichTextAttributes Default
        {
            get
            {
                return new RichTextAttributes
                {
                    FontFamily      = null,
                    FontSize        = null,
                    Color           = null,
                    IsBold          = null,
                    IsItalic        = null,
                    IsUnderline     = null,
                };
            }
        }

        internal static RichTextAttributes FillFrom(TextSelection selection)
        {
            return FillFrom(prop => selection.GetPropertyValue(prop));
        }

        internal static RichTextAttributes FillFrom(TextElement element)
        {
            return FillFrom(prop => element.GetValue(prop));
        }

        /// <summary>
        /// Each property is read through the getter, and an UnsetValue or a value of an unexpected
        /// type becomes null. TextSelection.GetPropertyValue returns UnsetValue when the selection
        /// spans differing values, so a mixed selection reports null rather than a guess.
        /// </summary>
        private static RichTextAttributes FillFrom(Func<DependencyProperty, object> getter)
        {
            RichTextAttributes attributes = new RichTextAttributes();

            object value;

            value = getter(Inline.FontFamilyProperty);
            if (value == DependencyProperty.UnsetValue || !(value is System.Windows.Media.FontFamily))
                attributes.FontFamily       = null;
            else
                attributes.FontFamily       = ((System.Windows.Media.FontFamily)value).Source;

            value = getter(Inline.FontSizeProperty);
            if (value == DependencyProperty.UnsetValue || !(value is double))
                attributes.FontSize         = null;
            else
                attributes.FontSize         = (double)value;

            value = getter(Inline.FontWeightProperty);
            if (value == DependencyProperty.UnsetValue || !(value is FontWeight))
                attributes.IsBold           = null;
            else
                attributes.IsBold           = Equals((FontWeight)value,FontWeights.Bold);

            value = getter(Inline.FontStyleProperty);
            if (value == DependencyProperty.UnsetValue || !(value is FontStyle))
                attributes.IsItalic         = null;
            else
                attributes.IsItalic         = Equals((FontStyle)value,FontStyles.Italic);

            value = getter(Inline.TextDecorationsProperty);
            if (value == DependencyProperty.UnsetValue || !(value is TextDecorationCollection))
                attributes.IsUnderline      = null;
            else
                attributes.IsUnderline      = (TextDecorationCollection)value == TextDecorations.Underline;

            value = getter(Inline.ForegroundProperty);
            if (value == DependencyProperty.UnsetValue || !(value is Brush))
                attributes.Color            = null;
            else
                attributes.Color            = Utilities.DesignerColorUtilities.ConvertToDesignerColor((Brush)value).ColorName;

            return attributes;
        }

        internal static RichTextAttributes FillFrom(XElement element)
        {
            return FillFrom(element, "style");
        }

        /// <summary>
        /// Returns Default for a null element, or when neither the element nor its descendants
        /// carry the style attribute.
        /// </summary>
        internal static RichTextAttributes FillFrom(XElement element, string styleAttributeName)
        {
            if (element == null)
                return Default;

            //If the element used to initialize the command has the attribute "merged", it means that it's within a selection of runs with different formatting.
            //In this case, we want to look at all the parent (span) elements to see what formatting we need to display. If we have 2 bold spans in a row in
            //a paragraph that is not currently bold, but the style command is pressed, we'll remove the <span> tags, and put in "merged" styles on the two
            //separate spans, since we need to remove the formatting from both spans.
            if (element.Attribute("merged") != null && element.Parent != null)
            {
                while (element.Parent != null && element.Parent.Name.LocalName == "span")
                {
                    element = element.Parent;

                }
            }

            var rawValues = new Dictionary<string, string>();
            // The element is visited before its descendants in document order, and a later
            // duplicate key overwrites an earlier one. For example, an outer span with
            // "font-weight:bold;color:red" and an inner span with "color:blue" merge to
            // "font-weight:bold;color:blue".
            foreach (XElement descendant in element.DescendantsAndSelf())
            {
                var attribute = descendant.Attribute(styleAttributeName);
                if (attribute != null)
                {
                    foreach (var token in attribute.Value.Split(';'))
                    {
                        var tokenParts = token.Split(':');
                        // Tokens without a colon, such as the empty piece after a trailing ';',
                        // are skipped.
                        if (tokenParts.Length < 2)
                            continue;
                        var propertyName = tokenParts[0].Trim();
                        var propertyValue = tokenParts[1].Trim();
                        if (!rawValues.ContainsKey(propertyName))
                            rawValues.Add(propertyName, string.Empty);
                        rawValues[propertyName] = propertyValue;
                    }
                }
            }

            if (rawValues.Count == 0)
                return Default;

            // The merged keys are rebuilt into one style string so that all value parsing stays in
            // the string overload.
            var strings = new List<string>();
            foreach (var val in rawValues)
            {
                strings.Add(string.Format("{0}:{1}", val.Key, val.Value));
            }
            var mergedStyles = String.Join(";", strings);
            return FillFrom(mergedStyles);
        }


        internal static RichTextAttributes FillFrom(string styleString)
        {
            if (string.IsNullOrWhiteSpace(styleString))
                return Default;

            // Splitting on ';' drops empty entries. Each token is split at its first colon only,
            // and a token with no colon is stored under its untrimmed text with an empty value.
            // Keys are matched case-insensitively, and a later duplicate wins.
            var tokens = styleString.Split(new []{';'}, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string,string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var s in tokens)
            {
                int i = s.IndexOf(':');
                map[i == -1 ? s : s.Substring(0, i).Trim()] = i == -1 ? string.Empty : s.Substring(i + 1).Trim();
            }

            RichTextAttributes attributes = new RichTextAttributes();

            if (map.ContainsKey("font-family"))
                attributes.FontFamily   = RemoveQuotes(map["font-family"]);
            else
                attributes.FontFamily   = null;

            double tempDoubleValue;
            // A "px" suffix is removed before parsing with the current culture. "12px" gives 12,
            // while "12pt" or "large" fails and leaves FontSize null.
            if (!map.ContainsKey("font-size") || !double.TryParse(map["font-size"].Replace("px",""), out tempDoubleValue))
                attributes.FontSize     = null;
            else
                attributes.FontSize     = tempDoubleValue;

            if (map.ContainsKey("color"))
                attributes.Color        = RemoveQuotes(map["color"]);
            else
                attributes.Color        = null;

            // Any present value other than "bold" gives false rather than null. For example,
            // "font-weight:700" gives IsBold false.
            if (map.ContainsKey("font-weight"))
                attributes.IsBold       = string.Compare(map["font-weight"], "bold", StringComparison.OrdinalIgnoreCase) == 0;
            else
                attributes.IsBold       = null;

            if (map.ContainsKey("font-style"))
                attributes.IsItalic     = string.Compare(map["font-style"], "italic", StringComparison.OrdinalIgnoreCase) == 0;
            else
                attributes.IsItalic     = null;

            if (map.ContainsKey("text-decoration"))
                attributes.IsUnderline  = string.Compare(map["text-decoration"], "underline", StringComparison.OrdinalIgnoreCase) == 0;
            else
                attributes.IsUnderline  = null;

            return attributes;
        }


        /// <summary>
        /// Only non-null properties are written, and the key names match what FillFrom(string)
        /// reads. FontSize is written without a unit using the current culture, and FontFamily is
        /// written without quotes.
        /// </summary>
        public override string ToString()
        {
            var map = new Dictionary<string,string>();
            if (FontFamily != null)
                map["font-family"]      = FontFamily;
            if (FontSize != null)
                map["font-size"]        = FontSize.ToString();
            if (IsBold != null)
                map["font-weight"]      = IsBold.Value ? "bold" : "normal";
            if (IsItalic != null)
                map["font-style"]       = IsItalic.Value ? "italic" : "normal";
            if (IsUnderline != null)
                map["text-decoration"]  = IsUnderline.Value ? "underline" : "none";
            if (Color != null)
                map["color"]            = Color;

            // An instance with nothing set produces an empty string instead of an empty join.
            if (map.Count == 0)
                return string.Empty;
            return string.Join(";", map.Select(pair => string.Format("{0}:{1}", pair.Key, pair.Value)).ToArray());
        }


        internal void Fill(TextSelection selection)
        {
            Fill((prop, value) => selection.ApplyPropertyValue(prop, value));
        }

        internal void Fill(TextElement element)
        {
            Fill((prop, value) => element.SetValue(prop, value));
        }

        /// <summary>
        /// Every one of the six properties is always passed to the setter, and null ones are passed
        /// as UnsetValue. A false IsUnderline writes null decorations, and a false IsBold or
        /// IsItalic writes Normal.
        /// </summary>
        private void Fill(Action<DependencyProperty, object> setter)
        {
            setter(Inline.FontFamilyProperty,           FontFamily == null ? DependencyProperty.UnsetValue : new FontFamily(FontFamily)             );
            setter(Inline.FontSizeProperty,             FontSize   == null ? DependencyProperty.UnsetValue : FontSize.Value                           );
            setter(Inline.FontWeightProperty,           IsBold     == null ? DependencyProperty.UnsetValue : IsBold.Value ? FontWeights.Bold : FontWeights.Normal          );
            setter(Inline.FontStyleProperty,            IsItalic   == null ? DependencyProperty.UnsetValue : IsItalic.Value ? FontStyles.Italic : FontStyles.Normal        );
            setter(Inline.TextDecorationsProperty,      IsUnderline== null ? DependencyProperty.UnsetValue : Equals(IsUnderline.Value,true) ? TextDecorations.Underline : null                          );

            if (Color == null)
                setter(Inline.ForegroundProperty, DependencyProperty.UnsetValue);
            else
            {
                // The color name is wrapped as a solid, fully opaque DesignerColor so the existing
                // converter can build the brush.
                var brush = Utilities.DesignerColorUtilities.ConvertToBrush(new Utilities.DesignerColor { Type = DecisionsFramework.ServiceLayer.Services.Theme.ThemeGradientType.Solid, Opacity = 1, ColorName = Color });
                setter(Inline.ForegroundProperty, brush);
            }
        }

        /// <summary>
        /// Trims the token and strips one pair of matching outer quotes. For example, "'Arial'"
        /// becomes Arial, while "\"Arial'" and a single quote character are returned unchanged.
        /// </summary>
        private static string RemoveQuotes(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
                return string.Empty;

            token = token.Trim();
            if (token.Length < 2)
                return token;
            if ((token.StartsWith("\"") || token.StartsWith("'")) && token[0] == token[token.Length - 1])
                token = token.Substring(1,token.Length - 2);
            return token;
        }

        #endregion
    }
}
