/*
 * Context menu item that, when clicked, runs its custom UI object editor with a null context.
 */
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;

namespace Welnotec.Designers.Reports.ContextMenu.FiltersMenu
{
	public class ObjectEditorMenuItem : ContextMenuItem
	{
		private readonly IObjectEditorCustomUI nonUIEditor;

		public ObjectEditorMenuItem(IObjectEditorCustomUI editor)
		{
			this.nonUIEditor = editor;
		}
		protected override void Clicked()
		{
			nonUIEditor.Execute((ISilverContext)null);
		}
	}
}
