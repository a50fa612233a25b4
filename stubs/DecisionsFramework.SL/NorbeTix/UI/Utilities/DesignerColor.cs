// Value classes of the client's NorbeTix.UI.Utilities namespace that data classes of the framework's client
// assembly (DecisionsFramework.SL) carry: CellTemplateStyle's Border/Background are DesignerColor and its
// TextAttributes a LabelAttributes. They must therefore live in this assembly, below the client; the
// namespace stays the one the client code names.
using System;
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.Theme;

namespace NorbeTix.UI.Utilities
{
	/// <summary>
	/// A color as designers store it: a solid color (ColorName, "#RRGGBB", "#AARRGGBB" or a known
	/// color name) or a gradient given by its stops.
	/// </summary>
	public class DesignerColor
	{
		public DesignerColor()
		{
			this.GradientStops = new DesignerGradientStop[0];
		}

		public ThemeGradientType Type { get; set; }

		public string ColorName { get; set; }

		/// <summary>
		/// The opacity the color is painted with (1 opaque).
		/// </summary>
		public double Opacity { get; set; } = 1;

		public DesignerGradientStop[] GradientStops { get; set; }

		public override bool Equals(object obj)
		{
			DesignerColor other = obj as DesignerColor;
			if (other == null)
				return false;
			if (this.Type != other.Type || !string.Equals(this.ColorName, other.ColorName, StringComparison.OrdinalIgnoreCase))
				return false;
			DesignerGradientStop[] a = this.GradientStops ?? new DesignerGradientStop[0];
			DesignerGradientStop[] b = other.GradientStops ?? new DesignerGradientStop[0];
			return a.Length == b.Length && a.Zip(b, (x, y) => x.Offset == y.Offset && string.Equals(x.ColorName, y.ColorName, StringComparison.OrdinalIgnoreCase)).All(e => e);
		}

		public override int GetHashCode()
		{
			return (this.ColorName ?? string.Empty).ToLowerInvariant().GetHashCode() ^ this.Type.GetHashCode();
		}

		public override string ToString()
		{
			return this.ColorName;
		}
	}

	/// <summary>
	/// One stop of a gradient DesignerColor.
	/// </summary>
	public class DesignerGradientStop
	{
		public double Offset { get; set; }

		public string ColorName { get; set; }
	}
}
