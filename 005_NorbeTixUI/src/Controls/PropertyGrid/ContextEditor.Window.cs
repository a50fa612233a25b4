using System.Windows;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
	/// The editor shown in a window of its own, at a default size, and the read-only mode in which
	/// its property editors take no input.
	/// </summary>
	public partial class ContextEditor
	{
		/// <summary>
		/// The size ShowInWindow opens the editor at; an empty size keeps the editor's own size.
		/// </summary>
		public Size DefaultWindowSize { get; set; }

		/// <summary>
		/// True shows the context's values without letting them be changed.
		/// </summary>
		public bool IsReadOnly { get; set; }

		/// <summary>
		/// Shows the editor in a dialog window with the title, at DefaultWindowSize; returns the window.
		/// </summary>
		public NorbeTix.UI.Controls.Layers.SilverWindowBase ShowInWindow(string title)
		{
			if (this.DefaultWindowSize.Width > 0)
				this.Width = this.DefaultWindowSize.Width;
			if (this.DefaultWindowSize.Height > 0)
				this.Height = this.DefaultWindowSize.Height;
			return NorbeTix.UI.Controls.Layers.Extenders.ShowInWindow(this, title);
		}
	}
}
