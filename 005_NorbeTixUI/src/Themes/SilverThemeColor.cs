/*
 * Wraps a named theme color for the editor, exposing it as a DesignerColor resolved through the
 * shared ThemeEditorContext and raising a change when it is set. ThemeColor returns a new plain
 * copy for saving.
 */
using System.ComponentModel;
using DecisionsFramework.ServiceLayer.Services.Theme;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Themes
{
	public sealed class SilverThemeColor : ThemeColor, INotifyPropertyChanged
	{
		public SilverThemeColor(ThemeEditorContext editorContext, ThemeColor themeColor)
		{
			this.EditorContext = editorContext;
			this.Name = themeColor.Name;
			this.Color = themeColor.Color;
		}

		public ThemeEditorContext EditorContext { get; set; }
		public DesignerColor DesignerColor
		{
			get
			{
				// The value is resolved on every read, so it follows changes the context can see.
				return this.EditorContext.ResolveThemeColor(this).ToDesignerColor();
			}
			set
			{
				// Only the color name is stored. Name stays as it is.
				this.Color = value.ColorName;
				this.OnPropertyChanged("DesignerColor");
			}
		}

		public ThemeColor ThemeColor
		{
			get
			{
				return new ThemeColor()
				{
					Name = this.Name,
					Color = this.Color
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
