/*
 * Builds a ThemeData object from a XAML-style theme definition fetched by name. The public
 * overload loads the definition element and hands it to a private builder. The builder searches
 * the whole tree for named sections (Colors, Gradients, Brushes, Fonts, Images, Defaults),
 * converts each direct child with a per-kind helper, and collects the results into arrays. The
 * three device-profile sections work differently. Each child's x:Key names a ThemeDeviceProfile
 * property, and the child's own markup is parsed by XamlReader inside a SilverDispatcher.Send
 * callback and assigned to that property by reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DecisionsFramework.ServiceLayer.Services.Theme;
using System.Net;
using System.Net.Browser;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Xml.Linq;
using DecisionsFramework.SL;
using System.Reflection;
using System.Xml;

namespace NorbeTix.UI.Themes
{
	public static class ThemeUtils
	{
		/// <summary>
		/// XAML presentation namespace. Section names such as Colors are matched only in this
		/// namespace, so a section written in another namespace is not read.
		/// </summary>
		private static XNamespace RootNamespace { get { return (XNamespace)"http://schemas.microsoft.com/winfx/2006/xaml/presentation"; } }

		/// <summary>
		/// XAML language namespace, used to read the x:Key attribute that names most entries.
		/// </summary>
		private static XNamespace KeyNamespace { get { return (XNamespace)"http://schemas.microsoft.com/winfx/2006/xaml"; } }

		public static ThemeData CreateThemeDataFromDefinition(string themeName)
		{
			XElement themeDefinition = ThemeDefinition.GetThemeDefinition(themeName);

			return CreateThemeDataFromDefinition(themeName, themeDefinition);
		}

		private static ThemeData CreateThemeDataFromDefinition(string themeName, XElement themeDefinition)
		{
			ThemeData td = new ThemeData();

			List<ThemeColor> colors = new List<ThemeColor>();
			// Descendants searches the whole tree, so several Colors sections anywhere are merged
			// in document order. Only the direct children of each section are converted.
			foreach (XElement v in themeDefinition.Descendants(RootNamespace + "Colors"))
			{
				foreach (XElement e in v.Elements())
				{
					colors.Add(ThemeColorFromXElement(e));
				}
			}

			List<ThemeGradient> gradients = new List<ThemeGradient>();
			foreach (XElement v in themeDefinition.Descendants(RootNamespace + "Gradients"))
			{
				foreach (XElement e in v.Elements())
				{
					gradients.Add(ThemeGradientFromXElement(e));
				}
			}

			List<ThemeBrush> brushes = new List<ThemeBrush>();
			foreach (XElement v in themeDefinition.Descendants(RootNamespace + "Brushes"))
			{
				foreach (XElement e in v.Elements())
				{
					brushes.Add(ThemeBrushFromXElement(e));
				}
			}

			List<ThemeFont> fonts = new List<ThemeFont>();
			foreach (XElement v in themeDefinition.Descendants(RootNamespace + "Fonts"))
			{
				foreach (XElement e in v.Elements())
				{
					fonts.Add(ThemeFontFromXElement(e));
				}
			}

			List<ThemeImage> images = new List<ThemeImage>();
			foreach (XElement v in themeDefinition.Descendants(RootNamespace + "Images"))
			{
				foreach (XElement e in v.Elements())
				{
					images.Add(ThemeImageFromXElement(e));
				}
			}

			List<ThemeDefault> defaults = new List<ThemeDefault>();
			foreach (XElement v in themeDefinition.Descendants(RootNamespace + "Defaults"))
			{
				foreach (XElement e in v.Elements())
				{
					defaults.Add(ThemeDefaultFromXElement(e));
				}
			}

			ThemeDeviceProfile desktopDefaults = null;

			foreach (XElement v in themeDefinition.Descendants(RootNamespace + "DesktopDefaults"))
			{
				foreach (XElement e in v.Elements())
				{
					// A child without x:Key makes .Value throw, which ends the whole build.
					// GetProperty looks up a public property by exact, case-sensitive name, and a
					// key matching no property is skipped silently.
					PropertyInfo pi = typeof(ThemeDeviceProfile).GetProperty(e.Attribute(KeyNamespace + "Key").Value);
					if (pi != null)
					{
						// The profile is created lazily, so it stays null unless at least one key
						// matches a property.
						if (desktopDefaults == null) desktopDefaults = new ThemeDeviceProfile();

						object value = null;
						// The child's serialized XML has ".Net" replaced by ".SL" before parsing,
						// so "Foo.Net" in the markup becomes "Foo.SL". A parse exception is
						// swallowed, which leaves value null.
						SilverDispatcher.Send(s =>
						{
							try
							{
								value = XamlReader.Load(s.Replace(".Net", ".SL"));
							}
							catch { }
						}, e.ToString());

						// If parsing failed, null is assigned to the property.
						pi.SetValue(desktopDefaults, value, null);
					}
				}
			}

			// Mobile defaults follow exactly the same steps as desktop defaults.
			ThemeDeviceProfile mobileDefaults = null;

			foreach (XElement v in themeDefinition.Descendants(RootNamespace + "MobileDefaults"))
			{
				foreach (XElement e in v.Elements())
				{
					PropertyInfo pi = typeof(ThemeDeviceProfile).GetProperty(e.Attribute(KeyNamespace + "Key").Value);
					if (pi != null)
					{
						if (mobileDefaults == null) mobileDefaults = new ThemeDeviceProfile();

						object value = null;
						SilverDispatcher.Send(s =>
						{
							try
							{
								value = XamlReader.Load(s.Replace(".Net", ".SL"));
							}
							catch { }
						}, e.ToString());

						pi.SetValue(mobileDefaults, value, null);
					}
				}
			}

			// Slate defaults follow exactly the same steps as desktop defaults.
			ThemeDeviceProfile slateDefaults = null;

			foreach (XElement v in themeDefinition.Descendants(RootNamespace + "SlateDefaults"))
			{
				foreach (XElement e in v.Elements())
				{
					PropertyInfo pi = typeof(ThemeDeviceProfile).GetProperty(e.Attribute(KeyNamespace + "Key").Value);
					if (pi != null)
					{
						if (slateDefaults == null) slateDefaults = new ThemeDeviceProfile();

						object value = null;
						SilverDispatcher.Send(s =>
						{
							try
							{
								value = XamlReader.Load(s.Replace(".Net", ".SL"));
							}
							catch { }
						}, e.ToString());

						pi.SetValue(slateDefaults, value, null);
					}
				}
			}

			// Absent sections give empty arrays here, whereas absent profiles stay null.
			td.Colors = colors.ToArray();
			td.Gradients = gradients.ToArray();
			td.Brushes = brushes.ToArray();
			td.Fonts = fonts.ToArray();
			td.Images = images.ToArray();
			td.Defaults = defaults.ToArray();
			td.DesktopDefaults = desktopDefaults;
			td.MobileDefaults = mobileDefaults;
			td.SlateDefaults = slateDefaults;

			return td;
		}

		private static ThemeColor ThemeColorFromXElement(XElement element)
		{
			// The color text is kept as a raw string and is not parsed or checked.
			return new ThemeColor { Name = element.Attribute(KeyNamespace + "Key").Value, Color = element.Value };
		}

		private static ThemeGradient ThemeGradientFromXElement(XElement element)
		{
			// An element whose local name starts with neither "Solid" nor "Linear" returns null,
			// and the caller adds that null to the gradients list.
			ThemeGradient ret = null;

			// Solid
			if (element.Name.LocalName.StartsWith("Solid"))
			{
				// Solid entries carry one Color attribute and no breaks.
				ret = new ThemeGradient
				{
					Name = element.Attribute(KeyNamespace + "Key").Value,
					GradientType = ThemeGradientType.Solid,
					Color = element.Attribute("Color").Value
				};
			}
			// Linear
			else if (element.Name.LocalName.StartsWith("Linear"))
			{
				// StartPoint and EndPoint are kept as raw strings. A missing attribute throws.
				ret = new ThemeGradient
				{
					Name = element.Attribute(KeyNamespace + "Key").Value,
					GradientType = ThemeGradientType.Linear,
					StartPoint = element.Attribute("StartPoint").Value,
					EndPoint = element.Attribute("EndPoint").Value
				};

				// Each child becomes a break. A missing Offset gives 0; otherwise it is parsed
				// with invariant culture, so "0.5" reads as 0.5 in any locale. A missing Color
				// throws.
				List<ThemeGradientBreak> gradients = new List<ThemeGradientBreak>();
				foreach (XElement e in element.Elements())
				{
					gradients.Add(new ThemeGradientBreak
					{
						Offset = e.Attribute("Offset") == null ? 0 : Double.Parse(e.Attribute("Offset").Value, CultureInfo.InvariantCulture.NumberFormat),
						Color = e.Attribute("Color").Value
					});
				}

				ret.Gradients = gradients.ToArray();
			}

			return ret;
		}

		private static ThemeBrush ThemeBrushFromXElement(XElement element)
		{
			// Brushes read an unqualified "Key" attribute, not x:Key as colors, gradients, images
			// and defaults do.
			string key = element.Attribute("Key").Value;
			string value = element.Attribute("Value").Value;

			ThemeBrush td = new ThemeBrush();

			// The last two dot-separated parts are Control and Property, and the rest is Category.
			// "Forms.Input.TextBox.Background" gives "Forms.Input", "TextBox", "Background".
			// "Button.Foreground" gives an empty Category, and a key with no dot makes Join throw.
			string[] keyParts = key.Split('.');
			td.Category = string.Join(".", keyParts, 0, keyParts.Length - 2);
			td.Control = keyParts[keyParts.Length - 2];
			td.Property = keyParts[keyParts.Length - 1];

			// The value is stored as a color reference if it starts with "C" and as a gradient
			// reference if it starts with "G". Any other value leaves both null. The test is
			// case-sensitive.
			td.Color = value.StartsWith("C") ? value : null;
			td.Gradient = value.StartsWith("G") ? value : null;
			return td;
		}

		private static ThemeFont ThemeFontFromXElement(XElement element)
		{

			// A plain ThemeFont is replaced by a ThemeLabel only when GenerateTextBlock parses
			// true. XmlConvert.ToBoolean accepts "true", "1", "false" and "0", and throws on
			// "True".
			ThemeFont ret = new ThemeFont();
			string key = element.Attribute("Key").Value;
			bool generateTextBlock = element.Attribute("GenerateTextBlock") != null ? XmlConvert.ToBoolean(element.Attribute("GenerateTextBlock").Value) : false;
			if (generateTextBlock)
			{
				// Missing attributes take defaults: NaN for Width, Height and LineHeight, 1.0
				// opacity, "Wrap" wrapping, and Left/Top alignment. Underlined is true only for
				// the exact text "Underline".
				ret = new ThemeLabel
				{
					Width = element.Attribute("Width") != null ? XmlConvert.ToDouble(element.Attribute("Width").Value) : double.NaN,
					Height = element.Attribute("Height") != null ? XmlConvert.ToDouble(element.Attribute("Height").Value) : double.NaN,
					Visibility = element.Attribute("Visibility") != null ? element.Attribute("Visibility").Value : "Visible",
					Opacity = element.Attribute("Opacity") != null ? XmlConvert.ToDouble(element.Attribute("Opacity").Value) : 1.0,
					Cursor = element.Attribute("Cursor") != null ? element.Attribute("Cursor").Value : "Arrow",
					Foreground = element.Attribute("Foreground") != null ? element.Attribute("Foreground").Value : null,
					LineHeight = element.Attribute("LineHeight") != null ? XmlConvert.ToDouble(element.Attribute("LineHeight").Value) : double.NaN,
					Text = element.Attribute("Text") != null ? element.Attribute("Text").Value : null,
					Underlined = element.Attribute("Underlined") != null ? element.Attribute("Underlined").Value == "Underline" : false,
					TextWrapping = element.Attribute("TextWrapping") != null ? element.Attribute("TextWrapping").Value : "Wrap",
					TextAlignment = element.Attribute("TextAlignment") != null ? element.Attribute("TextAlignment").Value : "Left",
					TextTrimming = element.Attribute("TextTrimming") != null ? element.Attribute("TextTrimming").Value : "None",
					VerticalAlignment = element.Attribute("VerticalAlignment") != null ? element.Attribute("VerticalAlignment").Value : "Top",
					HorizontalAlignment = element.Attribute("HorizontalAlignment") != null ? element.Attribute("HorizontalAlignment").Value : "Left"
				};
			}

			// The shared font properties are set after the label branch, so they apply to both
			// kinds. FontFamily is required.
			ret.Name = key;
			ret.FontName = element.Attribute("FontFamily").Value;
			// FontSize goes through XmlConvert.ToInt32, so "11.5" throws. A missing size defaults
			// to 11.
			ret.Size = element.Attribute("FontSize") != null ? XmlConvert.ToInt32(element.Attribute("FontSize").Value) : 11;
			// Bold is true only for the exact text "Bold", so "SemiBold" gives false. Italic
			// likewise matches only "Italic".
			ret.Bold = element.Attribute("FontWeight") != null ? element.Attribute("FontWeight").Value == "Bold" : false;
			ret.Italic = element.Attribute("FontStyle") != null ? element.Attribute("FontStyle").Value == "Italic" : false;
			ret.Stretch = element.Attribute("FontStretch") != null ? element.Attribute("FontStretch").Value : "Normal";

			return ret;
		}

		private static ThemeImage ThemeImageFromXElement(XElement element)
		{
			// The image Id is the element's text content.
			return new ThemeImage
			{
				Name = element.Attribute(KeyNamespace + "Key").Value,
				Id = element.Value
			};
		}

		private static ThemeDefault ThemeDefaultFromXElement(XElement element)
		{
			return new ThemeDefault
			{
				Name = element.Attribute(KeyNamespace + "Key").Value,
				Value = XmlConvert.ToDouble(element.Value)
			};
		}
	}
}
