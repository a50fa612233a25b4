using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using DecisionsFramework.ServiceLayer.Services.Theme;

namespace NorbeTix.UI.Utilities
{
	/// <summary>
	/// Turns color text and DesignerColors into WPF colors and brushes.
	/// </summary>
	public static class ColorUtilities
	{
		/// <summary>
		/// Reads "#RGB", "#RRGGBB", "#AARRGGBB" or a named color (as in Colors); anything else is
		/// transparent.
		/// </summary>
		public static Color GetColorFromString(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return Colors.Transparent;
			text = text.Trim();
			if (text.StartsWith("#"))
			{
				string hex = text.Substring(1);
				if (hex.Length == 3)
					hex = new string(hex.SelectMany(c => new[] { c, c }).ToArray());
				if (hex.Length == 6)
					hex = "FF" + hex;
				uint value;
				if (hex.Length == 8 && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
					return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
				return Colors.Transparent;
			}
			PropertyInfo known = typeof(Colors).GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
			return known == null ? Colors.Transparent : (Color)known.GetValue(null, null);
		}

		/// <summary>
		/// As GetColorFromString(text); result tells whether the text was a color (else the color
		/// is transparent).
		/// </summary>
		public static Color GetColorFromString(string text, out bool result)
		{
			result = false;
			if (string.IsNullOrWhiteSpace(text))
				return Colors.Transparent;
			string trimmed = text.Trim();
			if (trimmed.StartsWith("#"))
			{
				string hex = trimmed.Substring(1);
				uint value;
				result = (hex.Length == 3 || hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
			}
			else
				result = typeof(Colors).GetProperty(trimmed, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase) != null;
			return result ? GetColorFromString(trimmed) : Colors.Transparent;
		}

		/// <summary>
		/// The brush painting the color: a solid brush, or a gradient from left to right (linear) or
		/// from the centre out (radial). Null gives null.
		/// </summary>
		public static Brush GetBrush(this DesignerColor color)
		{
			if (color == null)
				return null;
			DesignerGradientStop[] stops = color.GradientStops ?? new DesignerGradientStop[0];
			string type = color.Type.ToString();
			if (stops.Length > 0 && type.Contains("Radial"))
			{
				RadialGradientBrush radial = new RadialGradientBrush();
				foreach (DesignerGradientStop stop in stops)
					radial.GradientStops.Add(new GradientStop(GetColorFromString(stop.ColorName), stop.Offset));
				return radial;
			}
			if (stops.Length > 0 && type.Contains("Linear"))
			{
				LinearGradientBrush linear = new LinearGradientBrush { StartPoint = new Point(0, 0.5), EndPoint = new Point(1, 0.5) };
				foreach (DesignerGradientStop stop in stops)
					linear.GradientStops.Add(new GradientStop(GetColorFromString(stop.ColorName), stop.Offset));
				return linear;
			}
			return new SolidColorBrush(GetColorFromString(color.ColorName)) { Opacity = color.Opacity };
		}
	}

	/// <summary>
	/// Conversions between DesignerColors, WPF colors and theme colors.
	/// </summary>
	public static class DesignerColorUtilities
	{
		/// <summary>
		/// A background text of the color stays readable on: the given background when its
		/// brightness differs enough from the color's, else black behind a light color and white
		/// behind a dark one.
		/// </summary>
		public static Brush GetContrast(DesignerColor color, Brush background)
		{
			if (color == null)
				return background;
			double colorLuminance = Luminance(ColorUtilities.GetColorFromString(color.ColorName));
			SolidColorBrush solid = background as SolidColorBrush;
			if (solid != null && System.Math.Abs(Luminance(solid.Color) - colorLuminance) >= 0.4)
				return background;
			return colorLuminance > 0.5 ? Brushes.Black : Brushes.White;
		}

		private static double Luminance(Color c)
		{
			return (0.299 * c.R + 0.587 * c.G + 0.114 * c.B) / 255.0;
		}

		public static Brush ConvertToBrush(this DesignerColor color)
		{
			return ColorUtilities.GetBrush(color);
		}

		/// <summary>
		/// The solid DesignerColor of a color, as "#AARRGGBB".
		/// </summary>
		public static DesignerColor ConvertToDesignerColor(Color color)
		{
			return new DesignerColor { ColorName = string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B) };
		}

		/// <summary>
		/// The solid DesignerColor of a brush: a solid brush's color, a gradient's first color,
		/// transparent for any other brush; with the brush's opacity.
		/// </summary>
		public static DesignerColor ConvertToDesignerColor(Brush brush)
		{
			SolidColorBrush solid = brush as SolidColorBrush;
			GradientBrush gradient = brush as GradientBrush;
			Color value = solid != null ? solid.Color
				: gradient != null && gradient.GradientStops.Count > 0 ? gradient.GradientStops[0].Color
				: Colors.Transparent;
			DesignerColor color = ConvertToDesignerColor(value);
			color.Opacity = brush == null ? 1 : brush.Opacity;
			return color;
		}

		/// <summary>
		/// Two null colors are equal; otherwise they must describe the same paint.
		/// </summary>
		public static bool AreEquals(DesignerColor x, DesignerColor y)
		{
			if (x == null || y == null)
				return x == null && y == null;
			return x.Equals(y);
		}

		/// <summary>
		/// The theme gradient painting the color.
		/// </summary>
		public static ThemeGradient ConvertToThemeGradient(this DesignerColor color)
		{
			if (color == null)
				return null;
			return new ThemeGradient
			{
				GradientType = color.Type,
				Color = color.ColorName,
				Gradients = (color.GradientStops ?? new DesignerGradientStop[0]).Select(s => new ThemeGradientBreak { Offset = s.Offset, Color = s.ColorName }).ToArray()
			};
		}

		public static DesignerColor ToDesignerColor(this ThemeColor color)
		{
			return color == null ? null : new DesignerColor { ColorName = color.Color };
		}

		public static DesignerColor ToDesignerColor(this ThemeGradient gradient)
		{
			if (gradient == null)
				return null;
			return new DesignerColor
			{
				Type = gradient.GradientType,
				ColorName = gradient.Color,
				GradientStops = (gradient.Gradients ?? new ThemeGradientBreak[0]).Select(b => new DesignerGradientStop { Offset = b.Offset, ColorName = b.Color }).ToArray()
			};
		}
	}
}
