/*
 * Wraps a theme brush for the editor, copying its category, control, property, color and gradient
 * names at construction. DesignerColor resolves those names through the shared ThemeEditorContext,
 * preferring the named color over the gradient. Update and Refresh raise a DesignerColor change so
 * that bindings re-read the resolved value. ThemeBrush gives back a new plain brush for saving.
 */
using DecisionsFramework.ServiceLayer.Services.Theme;
using NorbeTix.UI.Utilities;
using System.ComponentModel;

namespace NorbeTix.UI.Themes
{
	public sealed class SilverThemeBrush : ThemeBrush, INotifyPropertyChanged
	{
		public SilverThemeBrush(ThemeEditorContext editorContext, ThemeBrush themeBrush)
		{
			this.EditorContext = editorContext;
			this.Category = themeBrush.Category;
			this.Control = themeBrush.Control;
			this.Property = themeBrush.Property;
			this.Color = themeBrush.Color;
			this.Gradient = themeBrush.Gradient;
		}

		public ThemeEditorContext EditorContext { get; set; }
		public DesignerColor DesignerColor
		{
			get
			{
				DesignerColor designerColor = null;
				// A color name takes precedence, and the gradient is looked up only when Color is
				// null. The result is null when neither is set or when the context finds no match.
				if (this.Color != null)
				{
					SilverThemeColor silverThemeColor = this.EditorContext.GetThemeColor(this.Color);
					if (silverThemeColor != null)
					{
						designerColor = silverThemeColor.DesignerColor;
					}
				}
				else if (this.Gradient != null)
				{
					SilverThemeGradient silverThemeGradient = this.EditorContext.GetThemeGradient(this.Gradient);
					if (silverThemeGradient != null)
					{
						designerColor = silverThemeGradient.DesignerColor;
					}
				}

				return designerColor;
			}
		}

		/// <summary>
		/// No data changes here. Bindings re-read DesignerColor after the color or gradient this
		/// brush names has been edited elsewhere.
		/// </summary>
		internal void Refresh()
		{
			this.OnPropertyChanged("DesignerColor");
		}

		/// <summary>
		/// Only Color and Gradient are taken from the other brush. Category, Control and Property
		/// keep this brush's values.
		/// </summary>
		internal void Update(SilverThemeBrush silverThemeBrush)
		{
			this.Color = silverThemeBrush.Color;
			this.Gradient = silverThemeBrush.Gradient;
			this.OnPropertyChanged("DesignerColor");
		}

		public DecisionsFramework.ServiceLayer.Services.Theme.ThemeBrush ThemeBrush
		{
			get
			{
				// Each call builds a new object, so changes to the result do not reach this brush.
				return new ThemeBrush()
				{
					Category = this.Category,
					Control = this.Control,
					Property = this.Property,
					Color = this.Color,
					Gradient = this.Gradient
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
