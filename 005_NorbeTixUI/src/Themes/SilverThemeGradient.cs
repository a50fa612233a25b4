/*
 * Wraps a named theme gradient for the editor and takes copies of its type, points, color and
 * break array. DesignerColor reads by resolving through the shared ThemeEditorContext. It writes
 * by converting the designer value back into gradient fields, then raises a change. ThemeGradient
 * returns a new plain gradient for saving.
 */
using System;
using System.ComponentModel;
using DecisionsFramework.ServiceLayer.Services.Theme;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Themes
{
	public sealed class SilverThemeGradient : ThemeGradient, INotifyPropertyChanged
	{
		public SilverThemeGradient(ThemeEditorContext editorContext, ThemeGradient themeGradient)
		{
			this.EditorContext = editorContext;
			this.Name = themeGradient.Name;
			this.GradientType = themeGradient.GradientType;
			this.StartPoint = themeGradient.StartPoint;
			this.EndPoint = themeGradient.EndPoint;
			this.Color = themeGradient.Color;
			// A new array is allocated so that replacing entries here leaves the source's array
			// untouched. A null Gradients on the source throws at Length.
			this.Gradients = new ThemeGradientBreak[themeGradient.Gradients.Length];
			Array.Copy(themeGradient.Gradients, this.Gradients, themeGradient.Gradients.Length);
		}

		public ThemeEditorContext EditorContext { get; set; }
		public DesignerColor DesignerColor
		{
			get
			{
				return this.EditorContext.ResolveThemeGradient(this).ToDesignerColor();
			}
			set
			{
				// Every field except Name is replaced with the converted gradient's values, and
				// the break array is again copied into a new array.
				ThemeGradient themeGradient = value.ConvertToThemeGradient();
				this.GradientType = themeGradient.GradientType;
				this.StartPoint = themeGradient.StartPoint;
				this.EndPoint = themeGradient.EndPoint;
				this.Color = themeGradient.Color;
				this.Gradients = new ThemeGradientBreak[themeGradient.Gradients.Length];
				Array.Copy(themeGradient.Gradients, this.Gradients, themeGradient.Gradients.Length);
				this.OnPropertyChanged("DesignerColor");
			}
		}

		public DecisionsFramework.ServiceLayer.Services.Theme.ThemeGradient ThemeGradient
		{
			get
			{
				// Gradients is handed over as this object's own array, not a copy, so element
				// changes made through the result show up here.
				return new ThemeGradient()
				{
					Name = this.Name,
					GradientType = this.GradientType,
					StartPoint = this.StartPoint,
					EndPoint = this.EndPoint,
					Color = this.Color,
					Gradients = this.Gradients
				};
			}
		}

		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
