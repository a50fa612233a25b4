/*
 * Supplies the quick-add entries for report pages: a handler that creates its root item once on
 * first access, and a root listing four page entries (report element, image, text and other).
 */
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public class ReportPageQuickAddHandler : IFormQuickAddHandler
	{
		private ReportPageQuickAddRootItem root = null;

		public ReportPageQuickAddHandler()
		{
		}

		public IFormQuickAddItem RootQuickAddItem
		{
			get
			{
				if (this.root == null)
					this.root = new ReportPageQuickAddRootItem();

				return this.root;
			}
		}
	}

	public class ReportPageQuickAddRootItem : QuickAddSyncItemBase
	{
		public ReportPageQuickAddRootItem()
			: base("")
		{
		}

		public override IFormQuickAddItem[] SubItems
		{
			get
			{
				// A new array and new item instances are built on every read.
				return new IFormQuickAddItem[]
				{
					new PageQuickAddItem<PageReportTypeStep> ("Report Element", null),
					new PageQuickAddItem<ImagePickerStep> ("Image", null),
					new PageQuickAddItem<PageTextInputStep> ("Text", null),
					new PageQuickAddItem<PageToolBoxTreeItem> ("Other", null)
				};
			}
		}
	}
}
