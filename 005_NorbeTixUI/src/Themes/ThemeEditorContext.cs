using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.Theme;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// A theme being viewed or edited: its colors, gradients and brushes as editable objects. A
	/// color may name another color of the theme instead of a value; Resolve follows such names
	/// to the value.
	/// </summary>
	public class ThemeEditorContext
	{
		private readonly List<SilverThemeColor> colors;
		private readonly List<SilverThemeGradient> gradients;
		private readonly List<SilverThemeBrush> brushes;

		public ThemeEditorContext(ThemeData themeData)
			: this(themeData, false)
		{
		}

		public ThemeEditorContext(ThemeData themeData, bool readOnly)
		{
			if (themeData == null)
				throw new ArgumentNullException("themeData");
			this.ThemeData = themeData;
			this.ReadOnly = readOnly;
			this.colors = (themeData.Colors ?? new ThemeColor[0]).Select(c => new SilverThemeColor(this, c)).ToList();
			this.gradients = (themeData.Gradients ?? new ThemeGradient[0]).Select(g => new SilverThemeGradient(this, g)).ToList();
			this.brushes = (themeData.Brushes ?? new ThemeBrush[0]).Select(b => new SilverThemeBrush(this, b)).ToList();
		}

		public ThemeData ThemeData { get; private set; }

		public bool ReadOnly { get; private set; }

		public IEnumerable<SilverThemeColor> Colors { get { return this.colors; } }

		public IEnumerable<SilverThemeGradient> Gradients { get { return this.gradients; } }

		public IEnumerable<SilverThemeBrush> Brushes { get { return this.brushes; } }

		public SilverThemeColor GetThemeColor(string name)
		{
			return this.colors.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public SilverThemeGradient GetThemeGradient(string name)
		{
			return this.gradients.FirstOrDefault(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The color with its value: a Color naming another color of the theme is replaced by that
		/// color's value (following chains, stopping at a loop).
		/// </summary>
		public ThemeColor ResolveThemeColor(ThemeColor color)
		{
			if (color == null)
				return null;
			return new ThemeColor { Name = color.Name, Color = this.ResolveColorValue(color.Color) };
		}

		/// <summary>
		/// The gradient with its color and the colors of its breaks resolved.
		/// </summary>
		public ThemeGradient ResolveThemeGradient(ThemeGradient gradient)
		{
			if (gradient == null)
				return null;
			return new ThemeGradient
			{
				Name = gradient.Name,
				GradientType = gradient.GradientType,
				StartPoint = gradient.StartPoint,
				EndPoint = gradient.EndPoint,
				Color = this.ResolveColorValue(gradient.Color),
				Gradients = (gradient.Gradients ?? new ThemeGradientBreak[0]).Select(b => new ThemeGradientBreak { Offset = b.Offset, Color = this.ResolveColorValue(b.Color) }).ToArray()
			};
		}

		private string ResolveColorValue(string value)
		{
			HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			while (value != null && seen.Add(value))
			{
				SilverThemeColor named = this.GetThemeColor(value);
				if (named == null || named.Color == value)
					break;
				value = named.Color;
			}
			return value;
		}

		public void AddThemeColor(SilverThemeColor color)
		{
			this.colors.Add(color);
			this.RefreshBrushes();
		}

		public void UpdateThemeColor(SilverThemeColor color)
		{
			this.RefreshBrushes();
		}

		public void RemoveThemeColor(SilverThemeColor color)
		{
			this.colors.Remove(color);
			this.RefreshBrushes();
		}

		public void AddThemeGradient(SilverThemeGradient gradient)
		{
			this.gradients.Add(gradient);
			this.RefreshBrushes();
		}

		public void UpdateThemeGradient(SilverThemeGradient gradient)
		{
			this.RefreshBrushes();
		}

		/// <summary>
		/// Gives the color of the name the designer color's value.
		/// </summary>
		public void UpdateThemeColor(string name, NorbeTix.UI.Utilities.DesignerColor value)
		{
			SilverThemeColor color = this.GetThemeColor(name);
			if (color == null || value == null)
				return;
			color.DesignerColor = value;
			this.UpdateThemeColor(color);
		}

		/// <summary>
		/// Gives the gradient of the name the designer color's gradient.
		/// </summary>
		public void UpdateThemeGradient(string name, NorbeTix.UI.Utilities.DesignerColor value)
		{
			SilverThemeGradient gradient = this.GetThemeGradient(name);
			if (gradient == null || value == null)
				return;
			gradient.DesignerColor = value;
			this.UpdateThemeGradient(gradient);
		}

		/// <summary>
		/// False while another color, a gradient (or one of its breaks) or a brush names the color.
		/// </summary>
		public bool CanRemoveColor(string name)
		{
			Func<string, bool> names = v => string.Equals(v, name, StringComparison.OrdinalIgnoreCase);
			return !this.colors.Any(c => !names(c.Name) && names(c.Color))
				&& !this.gradients.Any(g => names(g.Color) || (g.Gradients ?? new ThemeGradientBreak[0]).Any(b => b != null && names(b.Color)))
				&& !this.brushes.Any(b => names(b.Color));
		}

		/// <summary>
		/// False while a brush uses the gradient.
		/// </summary>
		public bool CanRemoveGradient(string name)
		{
			return !this.brushes.Any(b => string.Equals(b.Gradient, name, StringComparison.OrdinalIgnoreCase));
		}

		public void RemoveThemeGradient(SilverThemeGradient gradient)
		{
			this.gradients.Remove(gradient);
			this.RefreshBrushes();
		}

		/// <summary>
		/// Brushes read their colors through the context, so they are told to read them again.
		/// </summary>
		private void RefreshBrushes()
		{
			foreach (SilverThemeBrush brush in this.brushes)
				brush.Refresh();
		}
	}
}
