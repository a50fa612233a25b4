/*
 * Builds a child property context by asking the parent context to add a value of the given item
 * type at the given path, then reports the result through OnContextCreated. The inBackground flag
 * is not consulted.
 */
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Designers.Reports.ReportWizard.Controls
{
	internal sealed class ItemContextBuilder : AsyncContextBuilder
	{
		private string[] path;
		private string itemType;
		public ItemContextBuilder(DecisionsFramework.Design.Properties.IContextProvider context, string[] path, string itemType)
			: base(context)
		{
			this.path = path;
			this.itemType = itemType;
		}
		protected override void CreateContext(bool inBackground)
		{
			DecisionsFramework.Design.Properties.IContextProvider result = ParentContext.AddValueAndCreateContext(path, itemType);
			OnContextCreated(result);
		}
	}
}
