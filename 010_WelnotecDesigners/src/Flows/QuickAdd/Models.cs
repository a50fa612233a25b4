/*
 * Supplies the models behind the flow designer's quick-add panel. Two toolbox tab models each
 * build their root tree node lazily on first access and dispose it later. A property-grid page
 * edits a newly added step, and either routes its buttons to the quick-add host or removes the
 * step on cancel. A data-tree node picks its label and forwards context updates to its tree model.
 * The "All" tab pushes context changes into its root node, while the search tab ignores them.
 */
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Tree;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions.Common;
using Welnotec.Designers.Common.Mapping;
using Welnotec.Designers.Flows.Toolbox;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Flows.QuickAdd {
	public sealed class QuickAddToolboxAllModel : IQuickAddToolboxModel {
		public QuickAddToolboxAllModel(Func<FlowQuickAddContext> contextGetter) {
			if (contextGetter == null) throw new ArgumentNullException(nameof(contextGetter));
			this.contextGetter = contextGetter;
		}

		private Func<FlowQuickAddContext> contextGetter;

		private ISilverNodeModel model = null;

		public string DisplayLabel => "All";

		/// <summary>
		/// The node is created once, on first read, and is given the getter itself rather than a
		/// context value, so it can read whichever context is current when it needs one.
		/// </summary>
		public ISilverNodeModel RootTreeNode => model ?? (model = new QuickAddRootNodeModel(contextGetter));

		public void ContextUpdated(FlowQuickAddContext context) {
			(RootTreeNode as IQuickAddContextAwareNode)?.ContextUpdated(context);
		}

		/// <summary>
		/// Does nothing if RootTreeNode was never read or the node is not disposable.
		/// </summary>
		public void Dispose() {
			(model as IDisposable)?.Dispose();
		}
	}

	public sealed class QuickAddToolboxSearchModel : IQuickAddToolboxModel {
		public QuickAddToolboxSearchModel(string flowSessionId, string criteria) {
			this.flowSessionId = flowSessionId;
			this.Criteria = criteria;
		}

		private string flowSessionId;

		public string Criteria { get; private set; }

		private FlowToolboxSearchNode model = null;

		public string DisplayLabel => "Search Results";

		public ISilverNodeModel RootTreeNode => model ?? (model = new FlowToolboxSearchNode(flowSessionId, Criteria));

		/// <summary>
		/// Clearing the field makes repeated Dispose calls harmless, and a later RootTreeNode read
		/// builds a fresh search node.
		/// </summary>
		public void Dispose() {
			if (model != null) {
				model.Dispose();
				model = null;
			}
		}

		/// <summary>
		/// Search results depend only on the session id and criteria given at construction, so
		/// context changes are ignored.
		/// </summary>
		public void ContextUpdated(FlowQuickAddContext context) {
		}
	}

	public class PropertyGridPage : ContentStepBase, IProvider<IMappingContext>, ISilverContext, NorbeTix.UI.Adorners.IAdornerLayerProvider {
		public PropertyGridPage(FlowQuickAddContext context, string stepId, ContextBuilder contextBuilder, bool hideFirstLevel = false) {
			var editor = new ContextEditor {
				ShowOkCancelButtons = false,
				EditorType = PropertyEditorType.Panel,
				HideFirstLevel = hideFirstLevel,
				TestValidationOnCommit = false,
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch
			};
			this.Content = editor;

			FlowDesigner designer = context.Designer.GetProvidedStuff<FlowDesigner>();
			if (designer == null) throw new InvalidOperationException("Flow Designer not found.");
			designer.SetAdornedComponent(String.Empty);
			this.context = new FlowMappingContext(designer, stepId);

			this.silverContext = context.Designer.GetProvidedStuff<ISilverContext>();
			if (this.silverContext == null) throw new InvalidOperationException("ISilverContext not found.");

			this.stepId = stepId;
			this.quickAddContext = context;
			editor.SetContextBuilder(contextBuilder);

			// The page starts valid with a single "Done" button, which Submit turns into "Add
			// Default".
			this.IsValid = true;
			this.NextStepButtons = new string[] { "Done" };
		}

		private FlowQuickAddContext quickAddContext;

		private FlowMappingContext context;

		private ISilverContext silverContext;

		private string stepId = null;

		/// <summary>
		/// Edits are committed before the host is called, so the host sees the edited values.
		/// "Done" maps to "Add Default" and other buttons pass through unchanged, with the step
		/// identified by stepId. Without a host, completion fires with the same mapped button name.
		/// </summary>
		public override void Submit(string button, UIElement view) {
			((ContextEditor)Content).EndEdit(true);
			var host = this.GetQuickAddHost();
			if (host != null) {
				host.HandleButton(button == "Done" ? "Add Default" : button, view, new NewFlowEntityInfo() { EntityId = stepId, EntityType = NewFlowEntityType.Step }, this.quickAddContext, true, false);
			} else {
				this.InvokeCompleted(button == "Done" ? "Add Default" : button);
			}
		}

		/// <summary>
		/// Edits are discarded and the step being edited is removed from the flow session on a
		/// background thread, before the base cancel runs.
		/// </summary>
		public override void Cancel() {
			((ContextEditor)Content).EndEdit(false);
			SilverDispatcher.StartSafeThread(DeleteStep, quickAddContext.Designer.FlowSessionId, stepId);
			base.Cancel();
		}

		private void DeleteStep(string sessionId, string stepId) {
			var service = new FlowEditServiceClient();
			service.RemoveStep(SilverServices.Context, sessionId, stepId);
			ClientEventsHandler.GetNow();
		}

		/// <summary>
		/// Any consumer asking this page for IMappingContext gets the FlowMappingContext built for
		/// stepId.
		/// </summary>
		public IMappingContext GetProvidedStuff() => context;

		public void Initialize(NorbeTix.UI.Workers.IBackgroundWorker worker) {
			throw new NotSupportedException();
		}

		#region ISilverContext

		/// <summary>
		/// These ISilverContext members delegate to the designer's context, which the constructor
		/// requires to be present.
		/// </summary>
		public Panel RootPanel => silverContext.RootPanel;

		public bool IsDesigner => silverContext.IsDesigner;

		public DesignerInformation DesignerInformation => silverContext.DesignerInformation;

		public T CreateAdornerLayer<T>(string id) where T : FrameworkElement, NorbeTix.UI.Adorners.IAdornerLayer, new() => silverContext.CreateAdornerLayer<T>(id);

		public NorbeTix.UI.Adorners.IAdornerLayer GetAdornerLayer(string id) => silverContext.GetAdornerLayer(id);

		#endregion
	}

	public class QuickAddDataNodeModel : SilverNodeModelBase<QuickAddDataTreeModel>, IQuickAddDataNode, IQuickAddContextAwareNode {
		public QuickAddDataNodeModel(string flowSessionId, string flowStepId, string outboundPath, string[] path = null, string label = null, QuickAddDataNodeType nodeType = QuickAddDataNodeType.Root, DataDescription data = null)
			: base(new QuickAddDataTreeModel(flowSessionId, flowStepId, outboundPath, path, nodeType, data)) {
			// An explicit non-blank label wins. Otherwise the last non-blank path segment is used,
			// e.g. path {"Order","Lines",""} gives "Lines", and if every segment is blank the
			// label is null. With no path, a Root node gets "Steps From Data" and other types get
			// their enum name split at camel case.
			if (!String.IsNullOrWhiteSpace(label)) Label = label;
			else if (path != null && path.Length > 0) Label = path.LastOrDefault(p => !String.IsNullOrWhiteSpace(p));
			else Label = nodeType == QuickAddDataNodeType.Root ? "Steps From Data" : StringUtils.SplitCamelCaseString(nodeType.ToString());

			DataDescription = data;
		}

		public DataDescription DataDescription { get; private set; }

		/// <summary>
		/// Context changes are forwarded to the tree model, which holds this node's session, step
		/// and path data.
		/// </summary>
		public void ContextUpdated(FlowQuickAddContext context) {
			Model.ContextUpdated(context);
		}

		/// <summary>
		/// Internal so that code in the same assembly can rename a node after construction.
		/// </summary>
		internal void UpdateLabel(string label) {
			this.Label = label;
		}
	}
}
