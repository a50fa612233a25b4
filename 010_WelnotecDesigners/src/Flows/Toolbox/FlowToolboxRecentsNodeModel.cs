using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using Welnotec.Designers.Flows.QuickAdd;

namespace Welnotec.Designers.Flows.Toolbox
{
	public class FlowToolboxRecentsNodeModel : SilverNodeModelBase<FlowToolboxRecentsTreeModel>, ISilverNodeExpandedModel, IQuickAddContextAwareNode
	{
		/// <summary>
		/// Construct a new FlowToolboxRecentsNodeModel, backed by the Toolbox information for flow step recents
		/// tree in the current flow session.
		/// </summary>
		/// <param name="flowSessionId">The flow session ID, which is necessary for retrieval of state-dependent information from the service.</param>
		/// <param name="autoExpand">Whether the node was requested to expand automatically.</param>
		public FlowToolboxRecentsNodeModel(string flowSessionId, bool autoExpand)
			: base(new FlowToolboxRecentsTreeModel(flowSessionId))
		{
			// The label is fixed here; the node's children come from FlowToolboxRecentsTreeModel
			// for the same flow session.
			Label = "Recent Steps";
			this.autoExpand = autoExpand;
		}

		internal void Refresh()
		{
			Model.Refresh();
		}

		#region ISilverNodeExpandedModel Members

		public bool IsExpanded
		{
			// Always reports collapsed, whatever autoExpand was passed.
			get { return false; }
		}

		#endregion

		#region IQuickAddContextAwareNode Members

		/// <summary>
		/// Any change to the quick-add context reloads the recent steps, whatever the new context
		/// holds.
		/// </summary>
		public void ContextUpdated(FlowQuickAddContext context)
		{
			Model.Refresh();
		}

		#endregion

		private bool autoExpand;
	}
}
