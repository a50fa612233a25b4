/*
 * Base for toolbox leaf nodes that carry a typed data value, a label and a description, and that
 * offer a single add action when a report element handler is attached.
 */
#region

using NorbeTix.UI.Controls;
using NorbeTix.UI.Tree;

#endregion

namespace Welnotec.Designers.Reports.ToolBox
{
	public abstract class ReportElementNodeBase <TData> : SilverNodeModelBase<DummyTreeModel>, ISilverNodeActionModel{
		readonly TData nodeData;
		readonly string description;
		
		protected ReportElementNodeBase(TData nodeData, string label, string description) : this()
        {
		    this.nodeData = nodeData;
			Label = label;
			this.description = description;
		}

		protected ReportElementNodeBase() : base(new DummyTreeModel())
		{
		}

	    public TData NodeData {
	        get { return nodeData; }
	    }

		public string Description {
			get { return description; }
		}

	    public IReportElementHandler ReportElementHandler { get; set; }

		#region ISilverNodeActionModel Members

		public bool HasActions
		{
			get { return ReportElementHandler != null; }
		}

		public ContextMenuItem[] GetActions()
		{
			// The handler property is read again when the action runs, so the handler present at
			// that moment receives the node; without a handler GetActions returns null rather than
			// an empty array.
			var reportElementHandlerAction = ReportElementHandler != null
			                                 ? new ContextMenuItem("add", data => ReportElementHandler.AddReportElement(this))
			                                 : null;

			return reportElementHandlerAction != null
			       	? new[] { reportElementHandlerAction }
			       	: null;
		}

		#endregion
	}
}
