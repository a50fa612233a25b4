using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// The device profiles of the theme being edited (ThemeEditorContext.DevicesEditorContext) in a
	/// property grid. Close lets go of the context.
	/// </summary>
	public class DeviceProfilesPanel : ContentControl
	{
		private readonly ContextEditor editor = new ContextEditor();

		public DeviceProfilesPanel()
		{
			this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
			this.VerticalContentAlignment = VerticalAlignment.Stretch;
			this.Content = this.editor;
		}

		public void SetEditorContext(IContextProvider context)
		{
			this.editor.Context = context;
		}

		public void Close()
		{
			this.editor.Context = null;
		}
	}
}
