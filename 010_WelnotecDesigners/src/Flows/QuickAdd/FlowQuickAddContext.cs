/*
 * Holds the state shared by a quick-add session: the designer, the target point, the source step's
 * id, path and port, and the first page. Only StepName and Host can be changed after construction.
 * The constructor rejects a null designer or target and converts the target into designer
 * coordinates once.
 */
using System;
using NorbeTix.UI.Providers;


namespace Welnotec.Designers.Flows.QuickAdd
{

	public sealed class FlowQuickAddContext
	{
		public FlowDesignerContent Designer{get;private set;}
		public NorbeTix.UI.GlobalPoint RawTargetLocation{get;private set;}
		public System.Windows.Point TargetLocation { get; private set; } 

		public string FromStepId{get;private set;}
		public string FromStepPath { get; private set; }
		public int FromStepPort{get;private set;}
		public string StepName { get; set; } 

		public IQuickAddStep FirstPage{get;private set;}

		public QuickAddHost Host{get;set;}

		public FlowQuickAddContext(FlowDesignerContent designer, NorbeTix.UI.GlobalPoint target,
										string fromStepId, string fromStepPath, int fromStepPort, IQuickAddStep firstPage)
		{
			if (designer == null)
				throw new ArgumentNullException("designer");
			if (target == null)
				throw new ArgumentNullException("target");

			this.Designer = designer;
			this.RawTargetLocation = target;
			// Computed only once here, so later changes to contentContainer's layout are not
			// reflected. RawTargetLocation keeps the original point.
			this.TargetLocation = target.GetPoint(designer.contentContainer);
			this.FromStepId = fromStepId;
			this.FromStepPath = fromStepPath;
			this.FromStepPort = fromStepPort;
            
			this.FirstPage = firstPage;

			if (firstPage is IDisposable)
			{
				FlowDesigner flowDesigner = designer.GetProvidedStuff<FlowDesigner>();
				// When the designer provides no FlowDesigner, a disposable first page is not
				// registered for cleanup.
				if (flowDesigner != null)
					flowDesigner.NeedsCleanup((IDisposable)firstPage);
			}
		}

		public string FlowSessionId
		{
			get { return this.Designer.FlowSessionId; }
		}
	}
}
