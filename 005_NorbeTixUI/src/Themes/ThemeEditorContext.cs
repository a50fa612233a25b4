using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.Theme;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// A theme being viewed or edited: its colors, gradients and brushes as editable objects. A
	/// color may name another color of the theme instead of a value; Resolve follows such names
	/// to the value. Fonts, images and constants (defaults) are edited in place in the theme data;
	/// the device profiles through DevicesEditorContext. ThemeData gives the theme as edited.
	/// </summary>
	public class ThemeEditorContext
	{
		private readonly ObservableCollection<SilverThemeColor> colors;
		private readonly ObservableCollection<SilverThemeGradient> gradients;
		private readonly List<SilverThemeBrush> brushes;
		private readonly ThemeData themeData;
		private readonly ThemeDevicesContextProvider devicesEditorContext;

		public ThemeEditorContext(ThemeData themeData)
			: this(themeData, false)
		{
		}

		public ThemeEditorContext(ThemeData themeData, bool readOnly)
		{
			if (themeData == null)
				throw new ArgumentNullException("themeData");
			this.themeData = themeData;
			this.ReadOnly = readOnly;
			this.colors = new ObservableCollection<SilverThemeColor>((themeData.Colors ?? new ThemeColor[0]).Select(c => new SilverThemeColor(this, c)));
			this.gradients = new ObservableCollection<SilverThemeGradient>((themeData.Gradients ?? new ThemeGradient[0]).Select(g => new SilverThemeGradient(this, g)));
			this.brushes = (themeData.Brushes ?? new ThemeBrush[0]).Select(b => new SilverThemeBrush(this, b)).ToList();
			this.devicesEditorContext = new ThemeDevicesContextProvider(themeData);
		}

		/// <summary>
		/// The theme as edited: the colors, gradients and brushes of this context and the device
		/// profiles of DevicesEditorContext are written into the theme data given at the start.
		/// </summary>
		public ThemeData ThemeData
		{
			get
			{
				this.themeData.Colors = this.colors.Select(c => c.ThemeColor).ToArray();
				this.themeData.Gradients = this.gradients.Select(g => g.ThemeGradient).ToArray();
				this.themeData.Brushes = this.brushes.Select(b => b.ThemeBrush).ToArray();
				this.devicesEditorContext.WriteTo(this.themeData);
				return this.themeData;
			}
		}

		/// <summary>
		/// The device profiles (desktop, mobile, slate) of the theme as an editable context.
		/// </summary>
		public IContextProvider DevicesEditorContext { get { return this.devicesEditorContext; } }

		public IEnumerable<ThemeFont> Fonts { get { return this.themeData.Fonts ?? new ThemeFont[0]; } }

		public IEnumerable<ThemeImage> Images { get { return this.themeData.Images ?? new ThemeImage[0]; } }

		public IEnumerable<ThemeDefault> Defaults { get { return this.themeData.Defaults ?? new ThemeDefault[0]; } }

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

		/// <summary>
		/// Adds the designer color as a new color of the theme, named "C-" and the first free number.
		/// </summary>
		public SilverThemeColor AddThemeColor(DesignerColor value)
		{
			if (value == null)
				return null;
			SilverThemeColor color = new SilverThemeColor(this, new ThemeColor { Name = this.NewName("C-"), Color = value.ColorName });
			this.AddThemeColor(color);
			return color;
		}

		public void RemoveThemeColor(string name)
		{
			SilverThemeColor color = this.GetThemeColor(name);
			if (color != null)
				this.RemoveThemeColor(color);
		}

		/// <summary>
		/// Adds the designer color's gradient as a new gradient of the theme, named "G-" and the
		/// first free number; a gradient without points runs from top to bottom.
		/// </summary>
		public SilverThemeGradient AddThemeGradient(DesignerColor value)
		{
			ThemeGradient themeGradient = value.ConvertToThemeGradient();
			if (themeGradient == null)
				return null;
			themeGradient.Name = this.NewName("G-");
			themeGradient.StartPoint = themeGradient.StartPoint ?? "0.5,0";
			themeGradient.EndPoint = themeGradient.EndPoint ?? "0.5,1";
			SilverThemeGradient gradient = new SilverThemeGradient(this, themeGradient);
			this.AddThemeGradient(gradient);
			return gradient;
		}

		public void RemoveThemeGradient(string name)
		{
			SilverThemeGradient gradient = this.GetThemeGradient(name);
			if (gradient != null)
				this.RemoveThemeGradient(gradient);
		}

		/// <summary>
		/// Points the brush at the color or gradient of the name (a gradient when the theme has a
		/// gradient of that name).
		/// </summary>
		public void UpdateThemeBrush(SilverThemeBrush brush, string colorOrGradient)
		{
			if (brush == null)
				return;
			bool gradient = this.GetThemeGradient(colorOrGradient) != null;
			brush.Update(new SilverThemeBrush(this, new ThemeBrush { Color = gradient ? null : colorOrGradient, Gradient = gradient ? colorOrGradient : null }));
		}

		private string NewName(string prefix)
		{
			int number = 1;
			while (this.GetThemeColor(prefix + number) != null || this.GetThemeGradient(prefix + number) != null)
				number++;
			return prefix + number;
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
			string startPoint = gradient.StartPoint, endPoint = gradient.EndPoint;
			gradient.DesignerColor = value;
			gradient.StartPoint = gradient.StartPoint ?? startPoint;
			gradient.EndPoint = gradient.EndPoint ?? endPoint;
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
