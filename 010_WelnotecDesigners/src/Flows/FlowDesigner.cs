/*
 * Hosts the flow editor inside a designer context. Initialize opens an edit session on the flow
 * edit service from the registrationId parameter, then queues the steps, links and annotations it
 * fetches onto the FlowDesignerContent canvas. Selection is kept in step between the canvas
 * adorned component, the component inspector tree and DesignerInformation.CurrentFlowStepId.
 * Toolbar, top-area and toolbox-drag handlers turn user actions into service calls that carry
 * flowSessionId, so nothing that talks to the service works before Initialize has set it. Most of
 * these methods check SilverDispatcher.IsOnUIThread and, when on the UI thread, re-run themselves
 * on another thread or queue themselves as a worker, doing the service work in the other branch.
 */
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using static NorbeTix.UI.SilverServices;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Workers;
using Welnotec.Controls.Editors;
using Welnotec.Core.Helpers;
using Welnotec.Designers.Common;
using Welnotec.Designers.Common.Mapping;
using Welnotec.Designers.Common.Validation;
using Welnotec.Designers.Flows.Adorners;
using Welnotec.Designers.Flows.AnnotationViews;
using Welnotec.Designers.Flows.Hints;
using Welnotec.Designers.Flows.QuickAdd;
using Welnotec.Designers.Flows.Toolbox;
using Welnotec.Designers.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Flow.Service.Debugging;
using DecisionsFramework.Design.Flow.CoreSteps;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Flows {
	/// <summary>
	/// Besides the designer context, it provides its FlowDesignerInformation and a
	/// FlowMappingContext through two IProvider implementations. EnqueueSlave and
	/// WorkerQueueChanged are the members that feed the worker queue and react to it.
	/// </summary>
	public sealed class FlowDesigner : DesignerContext, IPersistPopupSize, IProvider<FlowDesignerInformation>, IProvider<IMappingContext>, IFlowDesignerSlaveOverseer {
		/// <summary>
		/// Serves both as the toolbar button label and as the exact name GetApiUrl searches for
		/// among the flow's actions, so the two uses must stay equal.
		/// </summary>
		public const string VIIEW_API_ACTION_NAME = "View Integration Details";
		
		/// <summary>
		/// The canvas; every drawing and selection call goes through it. Dispose sets it to null.
		/// </summary>
		FlowDesignerContent designer;
		FlowToolboxCategoryNodeModel toolboxModel;
		/// <summary>
		/// Stays null until Initialize runs; becomes an empty string when no "Templates" folder
		/// exists under the templates root.
		/// </summary>
		string templateFolderId = null;
		ComponentInspectorRootNode inspector;
		/// <summary>
		/// Null until Initialize opens the session; its ShowInitialScreen flag drives quick add on
		/// load and the selection-layer toggle.
		/// </summary>
		private FlowEditSession session;
		/// <summary>
		/// Taken from the registrationId parameter and used for the registration lookup, the
		/// debugger and action lookups.
		/// </summary>
		private string flowId;
		/// <summary>
		/// Passed to nearly every FlowEditServiceClient call in this class; Initialize throws
		/// rather than leave it blank.
		/// </summary>
		private string flowSessionId;
		/// <summary>
		/// Created by CreateZoomDisplay, which Initialize queues, so handlers that touch it check
		/// for null first.
		/// </summary>
		private ZoomWindow zoom;
		internal ZoomTools zoomTools;
		Button btnSave, btnCreateCheckPoint, btnCloseDesigner, btnToggleSelectionLayer;
		/// <summary>
		/// Created only in CreateToolbar; until then the selection and clipboard handlers skip
		/// them.
		/// </summary>
		Button btnCopy = null, btnCut = null, btnPaste = null;
		/// <summary>
		/// Last known clipboard status, kept so CreateToolbar can apply it to a paste button built
		/// after the notification arrived.
		/// </summary>
		bool pasteEnabled;
		
		/// <summary>
		/// The ContentUpdated handler refreshes the zoom preview only once CreateZoomDisplay has
		/// made it. The inspector hookup is skipped when no ComponentInspector exists at
		/// construction.
		/// </summary>
		public FlowDesigner(IDictionary<string, string> parameters) : base(parameters) {
			designer = new FlowDesignerContent(this);
			designer.AdornedComponentChanged += OnAdornedComponentChanged;
			designer.ContentUpdated += (s, a) => {
				if (zoom != null)
					zoom.UpdateImage();
			};
			if (ComponentInspector != null)
				ComponentInspector.SelectedNodeChanged += OnSelectedComponentInspectorNodeChanged;
		}
		/// <summary>
		/// Moves inspector selection onto the canvas. A step node whose component no longer exists
		/// clears the canvas selection, while an annotation node whose view is missing or is not a
		/// FrameworkElement leaves the selection as it was, because CenterOf needs an element.
		/// </summary>
		void OnSelectedComponentInspectorNodeChanged(object sender, SilverTreeNodeEventArgs args) {
			var ins = args.NodeModel as ComponentInspectorNode;
			if (ins != null) {
				var comp = designer.GetComponentById(ins.FlowComponentId);
				if (comp == null)
					designer.SetAdornedComponent(null, null);
				else designer.SetAdornedComponent(comp, comp.CenterOf());
			} else if (args.NodeModel is ComponentInspectorAnnotationNode) {
				var annotation = designer.annotationLayer.GetAnnotationView(((ComponentInspectorAnnotationNode)args.NodeModel).FlowAnnotationId);
				if (annotation != null && annotation is FrameworkElement)
					designer.SetAdornedComponent(annotation, ((FrameworkElement)annotation).CenterOf());
			}
		}
		/// <summary>
		/// Same mapping as the inspector handler, applied to nodes picked in the component search
		/// results after the base handling.
		/// </summary>
		protected override void OnComponentSearchInspectorSelectedNodeChanged(ISilverNodeModel rawNode) {
			base.OnComponentSearchInspectorSelectedNodeChanged(rawNode);
			var ins = rawNode as ComponentInspectorNode;
			if (ins != null) {
				var comp = designer.GetComponentById(ins.FlowComponentId);
				if (comp == null)
					designer.SetAdornedComponent(null, null);
				else designer.SetAdornedComponent(comp, comp.CenterOf());
			} else if (rawNode is ComponentInspectorAnnotationNode) {
				var annotation = designer.annotationLayer.GetAnnotationView(((ComponentInspectorAnnotationNode)rawNode).FlowAnnotationId);
				if (annotation != null && annotation is FrameworkElement)
					designer.SetAdornedComponent(annotation, ((FrameworkElement)annotation).CenterOf());
			}
		}
		/// <summary>
		/// Moves canvas selection into the inspector and DesignerInformation. SelectedNode is
		/// assigned only when it differs, so a selection that came from the inspector is not set on
		/// it again. When FindNode finds no match the inspector selection becomes null.
		/// </summary>
		void OnAdornedComponentChanged(ISelectableObject obj) {
			var component = obj as FlowComponent;
			if (component == null) {
				// Copy and cut apply only to steps, so they are disabled for annotations and for
				// an empty selection.
				if (btnCopy != null)
					btnCopy.IsEnabled = false;
				if (btnCut != null)
					btnCut.IsEnabled = false;
				var annotation = obj as IAnnotationView;
				if (annotation == null) {
					if (ComponentInspector.SelectedNode != null)
						ComponentInspector.SelectedNode = null;
					// With nothing selected the current step id is an empty string, never null.
					DesignerInformation.CurrentFlowStepId = string.Empty;
				}
				else {
					var node = ComponentInspector.FindNode(nm => nm is ComponentInspectorAnnotationNode && ((ComponentInspectorAnnotationNode)nm).FlowAnnotationId == annotation.Annotation.Id);
					if (ComponentInspector.SelectedNode != node)
						ComponentInspector.SelectedNode = node;
					// An annotation is selected in the inspector but is not a flow step, so the
					// current step id is still cleared.
					DesignerInformation.CurrentFlowStepId = string.Empty;
				}
			} else {
				var node = ComponentInspector.FindNode(nm => nm is ComponentInspectorNode && ((ComponentInspectorNode)nm).FlowComponentId == component.FlowStepId);
				if (ComponentInspector.SelectedNode != node)
					ComponentInspector.SelectedNode = node;
				DesignerInformation.CurrentFlowStepId = component.FlowStepId;
				if (btnCopy != null)
					btnCopy.IsEnabled = true;
				if (btnCut != null)
					btnCut.IsEnabled = true;
			}
		}
		
		/// <summary>
		/// Order matters: the session must exist before the title, designer information, page views
		/// and data fetches, all of which need flowSessionId or the registration. The method throws
		/// InvalidOperationException when registrationId is absent or the service returns no
		/// session id.
		/// </summary>
		public override void Initialize(IBackgroundWorker worker) {
			base.Initialize(worker);
			worker.ShowMessage("creating flow editing session...");
			var client = new FlowEditServiceClient();

			worker.ShowMessage("looking up templates folder id...");
			// Looks for a child folder named "Templates" under the system TemplatesRoot folder.
			var templateFolder = SilverServices.FolderService.GetFolderByParentIDAndName(SilverServices.Context, SilverServices.FolderService.GetSystemFolderID(SilverServices.Context, SystemFolder.TemplatesRoot), "Templates");
            templateFolderId = templateFolder == null ? string.Empty : templateFolder.FolderID;

			if (parameters.ContainsKey("registrationId")) {
				// flowId is assigned inside the argument list, so it is set even when opening the
				// session fails.
				session = client.OpenFlowForEditing(SilverServices.Context, flowId = GetParameter("registrationId", string.Empty));
				flowSessionId = session == null ? null : session.FlowSessionId;

				if (string.IsNullOrWhiteSpace(flowSessionId))
					throw new InvalidOperationException("Flow editing session could not be created.");

				var registration = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, flowId);
				// A flow counts as an agent only when its attributes contain Agent and not
				// Service.
				bool isAgentMixin = registration != null
					&& registration.ElementAttribute != null
					&& registration.ElementAttribute.Contains(ElementType.Agent)
					&& !registration.ElementAttribute.Contains(ElementType.Service);

				if (registration != null)
					WindowTitle = string.Format("{1}Flow : {0}", registration.Name, isAgentMixin ? "Agent " : string.Empty);
				else WindowTitle = string.Format("{0}Flow", isAgentMixin ? "Agent " : string.Empty);

				worker.ShowMessage("flow editing session: {0}.", flowSessionId);
				var settings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
				var productName = settings.ProductNameToShowInDesigners;
				var designerName = string.Format("{0} Flow Designer", productName);

				// registration may be null here, as the title code above allows; the folder ids are
				// then passed as null.
				DesignerInformation = new FlowDesignerInformation(designerName, flowId, registration != null ? registration.EntityFolderID : null, isAgentMixin, flowSessionId);
				InitializePageViews(worker, registration != null ? registration.EntityFolderID : null, registration != null ? registration.HistoryFolderID : null, registration);
			} else throw new InvalidOperationException("No flow id found.");
			// All three fetches run on the worker; only non-empty arrays are handed to the canvas,
			// and the component queue is filled before the link queue.
			var display = client.GetStepDisplayData(SilverServices.Context, flowSessionId);
			var annotations = client.GetAnnotations(SilverServices.Context, flowSessionId);
			var links = client.GetStepConnectionData(SilverServices.Context, flowSessionId);

			if (display != null && display.Length > 0) {
				SilverDispatcher.BeginInvoke(this, designer.AddFlowComponents, display);
			}
			if (links != null && links.Length > 0) {
				SilverDispatcher.BeginInvoke(this, designer.AddFlowComponentLinks, links);
			}

			if (annotations != null && annotations.Length > 0) {
				SilverDispatcher.BeginInvoke(this, designer.annotationLayer.AddAnnotations, annotations);
			}

			InitializeModels(worker, true);
			// Validation starts here; its notification bus id comes from the canvas validation
			// watcher.
			RunFlowValidation();
			ValidationNotificationBusId = designer.validationWatcher.NotificationBusId;

			// The initial clipboard status is asked for under the static ClientId shared by every
			// designer in the process, then applied once the listener is set up.
			var canPaste = client.CanPasteFlowStep(SilverServices.Context, ClientId);
			SilverDispatcher.BeginInvoke(this, SetupCopyPasteDataStatus, canPaste);

			SilverDispatcher.BeginInvoke(this, CreateZoomDisplay);
			designer.Initialize();

			worker.ShowMessage("loading hints...");
			LocalServicesHelper.HintService.ShowHints(new FlowHintsHandler(this));
		}
		/// <summary>
		/// Opens quick add automatically when settings allow it, the session asks for the initial
		/// screen and the step count is at most ShowFlowQuickAddMaxStepsCount. It walks
		/// breadth-first from each "Start Step" along outbound links to the first step whose output
		/// paths outnumber its links.
		/// </summary>
		protected override void OnDesignerContextLoaded() {
			base.OnDesignerContextLoaded();
			var settings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
			if (settings != null && settings.AutoShowQuickAdd && session != null && session.ShowInitialScreen) {
				if (settings.ShowFlowQuickAddMaxStepsCount >= (designer.GetComponents() ?? new FlowComponent[0]).Length) {
					Queue<FlowComponent> calculatedPosition = new Queue<FlowComponent>();
					List<string> visited = new List<string>();
					// Every start step seeds the queue, so flows with several starts are searched
					// from all of them.
					foreach (var start in (designer.GetComponents() ?? new FlowComponent[0]).Where(start => start.DisplayData != null && start.DisplayData.StepType == "Start Step"))
						calculatedPosition.Enqueue(start);
					while (calculatedPosition.Count > 0) {
						var currentParent = calculatedPosition.Dequeue();
						visited.Add(currentParent.FlowStepId);
						// Steps with no output paths, such as end steps, cannot take a new
						// connection and are skipped.
						if (currentParent.DisplayData == null || currentParent.DisplayData.OutputPaths == null || currentParent.DisplayData.OutputPaths.Length == 0)
							continue;
						var linkFrom = designer.GetLinksForComponent(currentParent.FlowStepId, FlowComponentLinkDirection.Outbound);
						if (linkFrom == null || linkFrom.Length < currentParent.DisplayData.OutputPaths.Length) {
							// Picks the first output path with no outbound link. For a step with
							// paths ["Done","Error"] and one link from "Done", it picks "Error".
							var emptyPath = currentParent.DisplayData.OutputPaths.FirstOrDefault(o => linkFrom == null || !linkFrom.Any(l => l.ConnectionFromStepPath == o));
							if (!string.IsNullOrWhiteSpace(emptyPath)) {
								SetAdornedComponent(currentParent.FlowStepId);
								var connector = GetCurrentAdorner() as ConnectAdorner;
								if (connector != null) {
									// The quick-add page opens 200 units to the right of the step
									// at the same Y. The walk stops only when an adorner was
									// available; otherwise it goes on to later steps.
									connector.FakeQuickAddConnection(emptyPath, new GlobalPoint(designer, new Point(currentParent.DisplayData.X + 200, currentParent.DisplayData.Y)), new FlowQuickAddFirstPage());
									break;
								}
							}
						}
						foreach (var link in linkFrom ?? new FlowComponentLink[0]) {
							var linkedComponent = designer.GetComponentById(link.ConnectionToStepId);
							// The visited list stops cycles in the flow from looping forever.
							if (linkedComponent != null && !visited.Contains(linkedComponent.FlowStepId)) {
								calculatedPosition.Enqueue(linkedComponent);
							}
						}
					}
				}
			}
			// Always runs, so the toggle button reflects the ShowSelectionLayer setting even when
			// quick add did not open.
			UpdateToggleLayerButton(true);
		}
		
		/// <summary>
		/// Called on the UI thread, it restarts itself through StartSafeThread; the service request
		/// runs in the else branch, and the result is applied to the components through
		/// BeginInvoke.
		/// </summary>
		public void RunFlowValidation() {
			if (SilverDispatcher.IsOnUIThread) {
				SilverDispatcher.StartSafeThread(RunFlowValidation);
			} else {
				var client = new FlowEditServiceClient();
				var issues = client.GetValidationIssues(SilverServices.Context, flowSessionId);
				// Components are reset on every reply, so an empty issue list clears issues
				// shown before.
				if (issues != null) {
					SilverDispatcher.BeginInvoke(this, validationIssues => {
						// Issues are grouped by their Source cast to string; issues whose Source
						// is not a string fall into a null-keyed group that no component id
						// matches.
						var issuesBySource = validationIssues.GroupBy(issue => issue.Source as string);
						foreach (var component in designer.GetComponents() ?? new FlowComponent[0]) {
							var group = issuesBySource.FirstOrDefault(g => g.Key == component.FlowStepId);
							component.ValidationIssues = group == null ? new ValidationIssue[0] : group.ToArray();
						}
					}, issues);
				}
			}
		}
		/// <summary>
		/// Static, so one id is made per process and shared by every FlowDesigner; clipboard calls
		/// pass it to identify this client.
		/// </summary>
		internal static string ClientId = "flow.designer." + Guid.NewGuid().ToString();
		/// <summary>
		/// Static as well: the bus is registered with ClientEventsHandler once for all designers,
		/// while each instance still adds its own listener.
		/// </summary>
		private static string clientListeningBus = string.Empty;
		private void SetupCopyPasteDataStatus(bool canPaste) {
			if (string.IsNullOrWhiteSpace(clientListeningBus)) {
				clientListeningBus = "flowdesigner.client.copyPasteListener";
				ClientEventsHandler.Register(ClientId, clientListeningBus);
			}
			
			this.AddListener<FlowServiceCopyPasteDataNotification>(clientListeningBus, OnCopyPasteDataNotificationReceived);
			// Feeds the initial query result through the same handler as a ClipboardStatus
			// notification, so both paths set the paste state the same way.
			OnCopyPasteDataNotificationReceived(new FlowServiceCopyPasteDataNotification() { FlowId = string.Empty, HasCopyPasteData = canPaste, NotificationType = FlowServiceNotificationType.ClipboardStatus });
		}
		private void OnCopyPasteDataNotificationReceived(FlowServiceCopyPasteDataNotification notification) {
			// btnPaste is only created in CreateToolbar, which may run after the first notification;
			// the state is kept for it.
			pasteEnabled = notification.HasCopyPasteData;
			if (btnPaste != null) btnPaste.IsEnabled = pasteEnabled;
		}

		/// <summary>
		/// The zoom window draws the annotation, presenter and link layers, and its view rectangle
		/// follows the scroll viewer's offsets, viewport and extent through one-way bindings.
		/// Moving the rectangle calls UpdateViewAction, which scrolls the canvas to match.
		/// </summary>
		void CreateZoomDisplay() {
			AddRightViewControl("Diagram", zoom = new ZoomWindow(designer.contentContainer, new FrameworkElement[] { designer.annotationLayer, designer.presenter, designer.linkLayer }));
			zoom.SetBinding(ZoomWindow.ViewLeftProperty, new System.Windows.Data.Binding("HorizontalOffset") { Source = designer.scrollView, Mode = System.Windows.Data.BindingMode.OneWay });
			zoom.SetBinding(ZoomWindow.ViewTopProperty, new System.Windows.Data.Binding("VerticalOffset") { Source = designer.scrollView, Mode = System.Windows.Data.BindingMode.OneWay });
			zoom.SetBinding(ZoomWindow.ViewWidthProperty, new System.Windows.Data.Binding("ViewportWidth") { Source = designer.scrollView, Mode = System.Windows.Data.BindingMode.OneWay });
			zoom.SetBinding(ZoomWindow.ViewHeightProperty, new System.Windows.Data.Binding("ViewportHeight") { Source = designer.scrollView, Mode = System.Windows.Data.BindingMode.OneWay });
			zoom.SetBinding(ZoomWindow.DiagramWidthProperty, new System.Windows.Data.Binding("ExtentWidth") { Source = designer.scrollView, Mode = System.Windows.Data.BindingMode.OneWay });
			zoom.SetBinding(ZoomWindow.DiagramHeightProperty, new System.Windows.Data.Binding("ExtentHeight") { Source = designer.scrollView, Mode = System.Windows.Data.BindingMode.OneWay });
			zoom.UpdateViewAction = (x, y) => {
				designer.scrollView.ScrollToHorizontalOffset(x);
				designer.scrollView.ScrollToVerticalOffset(y);
			};
		}
		/// <summary>
		/// Unhooks the slider of any earlier ZoomTools before replacing it, so a rebuilt top area
		/// leaves no old slider wired to this designer.
		/// </summary>
		UIElement CreateZoomTools() {
			if (zoomTools != null) {
				zoomTools.zoomSlider.ValueChanged -= OnZoomSliderValueChanged;
			}
			zoomTools = new ZoomTools();
			if (zoomTools != null) {
				zoomTools.zoomSlider.ValueChanged += OnZoomSliderValueChanged;
			}
			return zoomTools;
		}
		/// <summary>
		/// The slider value is a uniform scale: 0.5 draws the canvas at half size on both axes. It
		/// does nothing while the canvas transform or content does not exist yet.
		/// </summary>
		void OnZoomSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
			if (designer.contentScale == null || designer.content == null)
				return;
			designer.contentScale.ScaleX = designer.contentScale.ScaleY = e.NewValue;
			designer.content.ApplyLayoutTransform();
		}

		/// <summary>
		/// Built on first read with the session id; UpdateToolbox sets it to null so the next read
		/// rebuilds it.
		/// </summary>
		protected override ISilverNodeModel ToolboxModel {
			get {
				if (toolboxModel == null) {
					toolboxModel = new FlowToolboxCategoryNodeModel(null, flowSessionId, null, true);
				}
				return toolboxModel;
			}
		}

		/// <summary>
		/// Built once on first read and tied to the canvas.
		/// </summary>
		protected override ISilverNodeModel ComponentInspectorModel {
			get {
				if (inspector == null) {
					inspector = new ComponentInspectorRootNode(designer);
				}
				return inspector;
			}
		}

		protected override System.Windows.UIElement Designer {
			get {
				return designer;
			}
		}
		internal string FlowSessionId {
			get {
				return flowSessionId;
			}
		}
		internal bool AutoShowLayer {
			get { return session != null && session.ShowInitialScreen; }
		}
		internal string FlowId {
			get { return flowId; }
		}
		internal void AddContextCreatedHandler(ContextCreatedEventHandler handler) {
			// The handler is attached through WithContextEditor rather than directly.
			WithContextEditor(editor => editor.ContextCreated += handler);
		}
		internal IContextProvider GetContextProvider() {
			return ContextEditor.Context;
		}
		internal string SelectedFlowStepId {
			get {
				// Annotations and an empty selection both yield an empty string, never null.
				var flowStepId = (designer.AdornedComponent as FlowComponent)?.FlowStepId;
				if (flowStepId == null) {
					flowStepId = string.Empty;
				}
				return flowStepId;
			}
		}
		/// <summary>
		/// Clears the selection and sets the same object back without a position, so the selection
		/// is applied afresh; with nothing selected it only clears.
		/// </summary>
		internal void RefreshSelectedComponent() {
			var current = designer.AdornedComponent;
			designer.SetAdornedComponent(null, null);
			if (current != null)
				designer.SetAdornedComponent(current, null);
		}

		public string WindowId {
			get { return "flow designer"; }
		}
		public event Action<FlowDesigner> Disposing;
		/// <summary>
		/// Subscribers to Disposing run after the base dispose but while the canvas still exists.
		/// The selection is cleared before the canvas is disposed and the field nulled.
		/// </summary>
		public override void Dispose(bool isDisposing) {
			base.Dispose(isDisposing);
			if (Disposing != null)
				Disposing(this);
			
			if (designer != null) {
				designer.SetAdornedComponent(null, null);
				designer.Dispose();
				designer = null;
			}
			if (zoomTools != null) {
				zoomTools.zoomSlider.ValueChanged -= OnZoomSliderValueChanged;
			}
			if (zoom != null) {
				zoom.Dispose();
				zoom = null;
			}
		}

		/// <summary>
		/// A blank id clears the selection; an id with no component passes null from
		/// GetComponentById, which clears it as well.
		/// </summary>
		internal void SetAdornedComponent(string stepId) {
			if (string.IsNullOrWhiteSpace(stepId)) {
				designer.SetAdornedComponent(null, null);
			} else {
				var component = designer.GetComponentById(stepId);
				designer.SetAdornedComponent(component, null);
			}
		}
		protected override void OnValidationSourceSelected(IValidationWatcherSource source) {
			if (source is ISelectableObject) {
				// Only sources that are selectable objects are selected, with the position given
				// as this designer's origin.
				designer.SetAdornedComponent((ISelectableObject)source, new GlobalPoint(this, new Point(0, 0)));
			}
		}
		protected override void OnRefreshValidationButtonClick() {
			base.OnRefreshValidationButtonClick();
			// The canvas validation watcher is refreshed after the base handling.
			designer.validationWatcher.RefreshValidation();
		}

		#region IProvider<FlowDesignerInformation>
		/// <summary>The designer information of a flow, with its session and selected step.</summary>
		new FlowDesignerInformation DesignerInformation {
			// The cast relies on Initialize having stored a FlowDesignerInformation in the base
			// property.
			get { return (FlowDesignerInformation)base.DesignerInformation; }
			set { base.DesignerInformation = value; }
		}
		FlowDesignerInformation IProvider<FlowDesignerInformation>.GetProvidedStuff() {
			return DesignerInformation.CloneData();
		}
		#endregion
		#region IProvider<IMappingContext> Members
		IMappingContext IProvider<IMappingContext>.GetProvidedStuff() {
			// A new mapping context is built on each request.
			return new FlowMappingContext(this);
		}
		#endregion
		protected override bool CanSearchToolbox {
			get { return true; }
		}
		protected override ISilverNodeModel GetSearchModel(string searchString) {
			// Search results are scoped to this edit session.
			return new FlowToolboxSearchNode(flowSessionId, searchString);
		}

		public ISelectableObject SelectedComponent {
			get { return designer.AdornedComponent; }
		} 

		internal FlowComponent GetFlowStepById(string stepId) {
			return designer.GetComponentById(stepId);
		}
		internal void UpdateToolbox() {
			// Dropping the cached model makes ToolboxModel build a fresh one when
			// RefreshToolboxModel reads it.
			toolboxModel = null;
			RefreshToolboxModel();
		}
		internal string TemplateFolderId {
			get {
				return templateFolderId;
			}
		}
		internal IAdornerManager GetCurrentAdorner() {
			return designer.Adorner;
		}
		internal UIElement GetValidationAdorner(string stepId) {
			return designer.GetValidationAdorner(stepId);
		}
		internal void BringStepIntoView(string stepId, double offset) {
			designer.BringStepIntoView(stepId, offset);
		}

		/// <summary>
		/// The Debug Flow button, set when CreateToolbar runs.
		/// </summary>
		internal Button ShowDesignerButton { get; private set; }

		private void Deserialize(byte[] buffer) { }

		/// <summary>
		/// Save and Create Checkpoint appear only when canSave, Close only when canClose; the
		/// integration, debug, validate and clipboard buttons are always added.
		/// </summary>
		protected override void CreateToolbar(Panel toolbar) {
			base.CreateToolbar(toolbar);

			if (toolbar == null)
				return;

			if (canSave) {
				btnSave = FormDesigner.CreateButton("Save Flow", string.Empty, DefaultSaveButtonClickHandler);

				toolbar.Children.Add(btnSave);
				BindBusyStateToButton(btnSave);

			}

			if (canClose) {
				btnCloseDesigner = FormDesigner.CreateButton("Close Flow", string.Empty, CloseWindowButtonClickHandler);

				toolbar.Children.Add(btnCloseDesigner);
				BindBusyStateToButton(btnCloseDesigner);
			}

			if (canSave) {
				btnCreateCheckPoint = FormDesigner.CreateButton("Create Checkpoint", string.Empty, DefaultSaveBackupButtonClickHandler);

				toolbar.Children.Add(btnCreateCheckPoint);
				BindBusyStateToButton(btnCreateCheckPoint);
			}
			toolbar.Children.Add(FormDesigner.CreateButton(VIIEW_API_ACTION_NAME, string.Empty, GetApiUrl));

			toolbar.Children.Add(FormDesigner.CreateButtonSeparator());

			ShowDesignerButton = FormDesigner.CreateButton("Debug Flow", string.Empty, OnDebugFlowClick);
			toolbar.Children.Add(ShowDesignerButton);

			toolbar.Children.Add(FormDesigner.CreateButton("Validate Flow", string.Empty, OnValidateFlowClick));

			toolbar.Children.Add(FormDesigner.CreateButtonSeparator());

			toolbar.Children.Add(btnCopy = FormDesigner.CreateButton("Copy", string.Empty, OnCopyButtonClick));
			toolbar.Children.Add(btnCut = FormDesigner.CreateButton("Cut", string.Empty, OnCutButtonClick));
			toolbar.Children.Add(btnPaste = FormDesigner.CreateButton("Paste", string.Empty, OnPasteButtonClick));

			toolbar.Children.Add(FormDesigner.CreateButtonSeparator());

			// Copy and cut stay off until a step is selected; paste follows the last clipboard status.
			btnCopy.IsEnabled = btnCut.IsEnabled = false;
			btnPaste.IsEnabled = pasteEnabled;

		}
		
		/// <summary>
		/// Looks up the flow registration's action headers off the UI thread and runs the one named
		/// VIIEW_API_ACTION_NAME on the UI thread. When no action has that name nothing happens.
		/// </summary>
		void GetApiUrl(object sender, RoutedEventArgs e) {
			SilverInvoker.SafeExecuteAsync(() => {

				var actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof(ElementRegistration).FullName, this.flowId);

				var defaultAction = actions.FirstOrDefault(actionItem => actionItem.Name == VIIEW_API_ACTION_NAME);
				if (defaultAction == null)
					return;
				
				SilverInvoker.SafeExecuteUI(() => {
					ActionHelper.ExecuteCommand(defaultAction, SilverServices.Context, typeof(ElementRegistration).FullName, flowId, flowId);
				});
			});
				
		}

		/// <summary>
		/// Adds a left separator, the zoom tools and the selection-layer toggle. The toggle's first
		/// label is replaced by UpdateToggleLayerButton once the session state is known.
		/// </summary>
		protected override void CreateTopArea(Panel host) {
			base.CreateTopArea(host);
			if (host == null)
				return;
			var sepLeft = FormDesigner.CreateButtonSeparator();
			sepLeft.HorizontalAlignment = HorizontalAlignment.Left;
			sepLeft.Margin = new Thickness(5, 1, 14, 0);

			var topArea = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
			topArea.Children.Add(sepLeft);
			topArea.Children.Add(CreateZoomTools());
			topArea.Children.Add(FormDesigner.CreateButtonSeparator());
			topArea.Children.Add(btnToggleSelectionLayer = FormDesigner.CreateButton("Toggle Layer Off", string.Empty, OnToggleSelectionLayerClick));
			host.Children.Add(topArea);
		}
		void OnToggleSelectionLayerClick(object sender, RoutedEventArgs e) {
			ToggleSelectionLayer();
		}
		/// <summary>
		/// A null forceValue flips ShowInitialScreen; true enables and false disables it whatever
		/// its current value. Without a session it does nothing, and on the UI thread it restarts
		/// itself on another thread before calling the service.
		/// </summary>
		internal void ToggleSelectionLayer(bool? forceValue = null) {
			if (session == null)
				return;
			if (SilverDispatcher.IsOnUIThread) {
				SilverDispatcher.StartSafeThread(ToggleSelectionLayer, forceValue);
				return;
			}
			var client = new FlowEditServiceClient();
			// Truth table: current true with null, or forced false, disables; current false with
			// null, or forced true, enables.
			if ((session.ShowInitialScreen && forceValue == null) || (forceValue != null && !forceValue.Value)) {
				client.DisableStartupScreen(SilverServices.Context, flowSessionId);
				session.ShowInitialScreen = false;
			} else if ((!session.ShowInitialScreen && forceValue == null) || (forceValue != null && forceValue.Value)) {
				client.EnableStartupScreen(SilverServices.Context, flowSessionId);
				session.ShowInitialScreen = true;
			}
			SilverDispatcher.Send(() => {
				// The change is made on the service session, so the designer is marked dirty on
				// the UI thread for it to be saved.
				IsDirty = true;
			});
			SilverDispatcher.Send(UpdateToggleLayerButton, false);
		}
		/// <summary>
		/// The label names the action: "Toggle Layer Off" while the layer is shown. On initial load
		/// a false ShowSelectionLayer setting turns the local session flag off without telling the
		/// service.
		/// </summary>
		private void UpdateToggleLayerButton(bool initialLoad) {
			if (session == null || btnToggleSelectionLayer == null)
				return;
			bool showLayer = session.ShowInitialScreen;
			if (initialLoad) {
				var settings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
				if (settings != null && !settings.ShowSelectionLayer) {
					showLayer = false;
					session.ShowInitialScreen = false;
				}
			}
			if (showLayer)
				btnToggleSelectionLayer.Content = "Toggle Layer Off";
			else btnToggleSelectionLayer.Content = "Toggle Layer On";
		}
		
		public override string SaveDialogTitle {
			get { return "Save Flow"; }
		}
		void OnValidateFlowClick(object obj, RoutedEventArgs ea) {
			RunFlowValidation();
		}
		void OnDebugFlowClick(object obj, RoutedEventArgs ea) {
			// Debugging goes through the save process first, with DebugFlow passed as the step to
			// run after the save.
			StartSaveProcess(true, DebugFlow);
		}
		/// <summary>
		/// On the UI thread the save is queued as a worker that calls Save again off the UI thread.
		/// There, pending context edits are completed, display data saved, the preview rendered on
		/// the UI thread through Send, and the flow saved with it. Any failure shows the error and
		/// calls SaveFailed; the busy state is always reset.
		/// </summary>
		protected override void Save(bool isUserAction, string comment, Action afterSave) {
			if (SilverDispatcher.IsOnUIThread) {
				AppendWorker(new FlowDesignerTypedSlave<bool, string, Action>("saving flow", Save, isUserAction, comment, afterSave));
			}
			else {
				var client = new FlowEditServiceClient();
				try {
					SetIsBusy(true);
					var ctxEditor = ContextEditor;
					if (ctxEditor.Context != null)
						ctxEditor.Context.EditComplete(EditCompleteType.Save);
					designer.SaveFlowElementsDisplayData(false);
					DecisionsFramework.Utilities.Storage<byte[], byte[]> storage = null;
					SilverDispatcher.Send(() => {
						// The preview is taken inside Send because rendering WPF elements has to
						// happen on their own thread.
						storage = GetPreview();
					});
					client.SaveFlowWithPreview(SilverServices.Context, flowSessionId, storage.First, storage.Second);
					CompleteSave(flowId, comment, afterSave);
					ClientEventsHandler.GetNow();

				}
				catch (Exception e) {
					SilverErrorPopup.ShowExeption(e);
					SaveFailed();
				}
				finally {
					SetIsBusy(false);
				}
			}
		}

		#region helpers
		private Storage<byte[], byte[]> GetPreview() {
			byte[] previewPdf, previewPng;
			// The out parameters come back PNG first, PDF second, while the result holds the PDF
			// in First and the PNG in Second, matching SaveFlowWithPreview.
			GetPreviewAndThumbnail(designer.contentContainer, out previewPng, out previewPdf, designer.annotationLayer, designer.linkLayer, designer.presenter);
			return new Storage<byte[], byte[]>(previewPdf, previewPng);
		}
		/// <summary>
		/// Asks the debug service on a new thread whether the flow names its own debugger class; a
		/// null or empty name means the default debugger.
		/// </summary>
		void DebugFlow() {
			SilverDispatcher.StartThread(() => {
				var client = new FlowDebugServiceClient();
				var className = client.GetOverrideDebugUIClassName(SilverServices.Context, flowId);
				if (string.IsNullOrEmpty(className))
					RunDefaultDebugger();
				else RunCustomDebugger(className);
			});
		}
		/// <summary>
		/// Moves itself onto the UI thread, then creates the named type through its parameterless
		/// constructor. It throws when the type is not found or does not implement
		/// ICustomFlowDebugger.
		/// </summary>
		void RunCustomDebugger(string className) {
			if (!SilverDispatcher.IsOnUIThread) {
				SilverDispatcher.Send(() => RunCustomDebugger(className));
			}
			else {
				var type = TypeUtilities.FindTypeByFullName(className);
				if (type == null)
					throw new Exception(string.Format("Debugger type '{0}' was not found", className));
				var debugger = Activator.CreateInstance(type) as ICustomFlowDebugger;
				if (debugger == null)
					throw new Exception(string.Format("Type '{0}' does not implement ICustomFlowDebugger", type));
				debugger.Start(flowId);
			}
		}
		/// <summary>
		/// Initializes the debug host in a background worker and, once that completes, closes the
		/// worker and shows the host on the UI thread. Closing the host sets the current canvas
		/// selection again.
		/// </summary>
		void RunDefaultDebugger() {
			if (!SilverDispatcher.IsOnUIThread) {
				SilverDispatcher.SafeSend(RunDefaultDebugger);
			}
			else {
				var debugger = new DebugFlowHost(flowId);
				debugger.Closed += (s, a) => {
					designer.SetAdornedComponent(designer.AdornedComponent, null);
				};
				var worker = new BackgroundWorker {
					CanCloseWhenCrashed = true 
				};
				worker.Completed += (s, a) => {
					SilverDispatcher.Send(() => {
						worker.Close();
						debugger.Show();
					});
				};
				worker.Show();
				worker.Start(debugger.Initialize);
			}
		}

		/// <summary>
		/// Slaves join the same worker queue as saves and step edits.
		/// </summary>
		public void EnqueueSlave(IFlowDesignerSlave slave) {
			AppendWorker(slave);
		}
		/// <summary>
		/// Runs on the UI thread. Gathers the step ids of every queued flow-designer slave and
		/// gives them to the canvas to mark as working; an empty queue passes an empty array, and
		/// after Dispose the canvas is skipped.
		/// </summary>
		protected override void WorkerQueueChanged() {
			if (!SilverDispatcher.IsOnUIThread) {
				SilverDispatcher.Send(WorkerQueueChanged);
			} else {
				var currentSlaves = (WorkItems ?? new IBackgroundWorkItem[0]).OfType<IFlowDesignerSlave>();
				var stepIds = (from slave in currentSlaves
							   from stepId in slave.FlowStepIds
							   select stepId).ToArray();
				if (designer != null)
					designer.UpdateStepWorkingState(stepIds);
			}
		}
		#endregion

		void OnCopyButtonClick(object sender, RoutedEventArgs e) {
			// The second argument is false for copy and true for cut; a selection that is not a
			// step passes null.
			designer.CopyFlowComponent(designer.AdornedComponent as FlowComponent, false);
		}
		void OnCutButtonClick(object sender, RoutedEventArgs e) {
			designer.CopyFlowComponent(designer.AdornedComponent as FlowComponent, true);

		}
		/// <summary>
		/// Leaves the UI thread before calling the service. A false result means nothing was on the
		/// clipboard for this ClientId; a success is followed by ClientEventsHandler.GetNow, as
		/// after the other service edits in this class.
		/// </summary>
		void OnPasteButtonClick(object sender, RoutedEventArgs e) {
			if (SilverDispatcher.IsOnUIThread) {
				SilverDispatcher.StartThread(OnPasteButtonClick, sender, e);
			} else try {
				var client = new FlowEditServiceClient();
				if (!client.PasteFlowStep(SilverServices.Context, ClientId, flowSessionId))
					MessageDialog.Warn("You must copy something first!");
				else ClientEventsHandler.GetNow();
			} catch (Exception ex) {
				MessageDialog.Error(ex.Message);
			}
		}

		#region from Designer Context
		protected override bool ShowAddBorderOnDrag {
			get { return false; }
		}
		/// <summary>
		/// Only toolbox step nodes can be dragged; each gets a 64 by 64 placeholder image.
		/// </summary>
		protected override FrameworkElement CreateToolboxNodeDragView(ISilverNodeModel nodeModel) {
			var flowNodeModel = nodeModel as FlowToolboxStepNodeModel;
			if (flowNodeModel == null)
				return null;
			var img = ResourceLoader.GetImage("welnotec.designer;component/flows/unknown_component.png");
			img.Width = img.Height = 64;
			return img;
		}
		/// <summary>
		/// A drop outside the canvas is ignored. Over a step, the topmost one by z-index is offered
		/// for replacement; over a link, the new step can be inserted into it; otherwise the step
		/// is created at the drop point. Width and Height stay 0 here.
		/// </summary>
		protected override void OnToolboxNodeDragEnd(FrameworkElement dragElement, ISilverNodeModel nodeModel, Point dragLocation) {
			var flowNodeModel = nodeModel as FlowToolboxStepNodeModel;
			if (flowNodeModel == null)
				return;

			var target = new GlobalPoint(this, dragLocation);
			if (designer.IsInside(target)) {
				var newLoc = target.GetPoint(designer.presenter);
				var newFlowStepInformation = new FlowStepCreateInformation() {
					StepConfigNodes = flowNodeModel.Information.StepNode,
					StepConfigId = flowNodeModel.Information.StepId,
					AdditionalData = flowNodeModel.Information.AdditionalData,
					X = newLoc.X,
					Y = newLoc.Y,
					Width = 0,
					Height = 0,
					LinkFromStepId = null,
					LinkFromStepPath = null,
					LinkFromStepPort = 0
				};

				var components = designer.GetComponents();
				var further = components.Where(step => target.IsInside(step)).OrderBy(step => ((UIElement)step).GetZIndex()).LastOrDefault();
				if (further == null) {
					GlobalPoint hitPoint;
					var link = designer.linkLayer.HitTest(target, out hitPoint);
					if (link == null) {
						CreateFlowStep(newFlowStepInformation);
					} else {
						var popup = MessageDialog.Show("Step on Link", "Do you want to place this step on the existing link?",
							MessageDialogButton.YesNoCancel, MessageDialogIcon.Warning,
							OnFlowStepPlaceOnLinkDialogClosed);
						if (popup != null)
							popup.Tag = new Tuple<FlowStepCreateInformation, string, GlobalPoint>(newFlowStepInformation, link.FlowStepConnectionId, hitPoint);
					}
				} else {
					var popup = MessageDialog.Show("Step Replace", "Do you want to replace the existing '{0}' step?",
						MessageDialogButton.YesNoCancel, MessageDialogIcon.Warning,
						OnFlowStepReplaceDialogClosed,
						further.Label);
					if (popup != null)
						popup.Tag = new Tuple<FlowStepCreateInformation, string>(newFlowStepInformation, further.FlowStepId);
				}
			}
		}
		/// <summary>
		/// Yes replaces the existing step, No adds the new step beside it at the drop point, Cancel
		/// does nothing.
		/// </summary>
		void OnFlowStepReplaceDialogClosed(MessageDialogBase dialog, MessageDialogEventArgs args) {
			var replaceInformation = dialog == null ? null : dialog.Tag as Tuple<FlowStepCreateInformation, string>;
			if (replaceInformation == null)
				return;
			if (args.MessageDialogResult == MessageDialogButton.Yes) {
				ReplaceFlowStep(replaceInformation.Item2, replaceInformation.Item1);
			} else if (args.MessageDialogResult == MessageDialogButton.No) {
				CreateFlowStep(replaceInformation.Item1);
			}
		}
		/// <summary>
		/// No creates an unlinked step at the drop point. Yes centres the step on the hit point and
		/// rewires the link's two ends through the new step.
		/// </summary>
		void OnFlowStepPlaceOnLinkDialogClosed(MessageDialogBase dialog, MessageDialogEventArgs args) {
			var replaceInformation = dialog == null ? null : dialog.Tag as Tuple<FlowStepCreateInformation, string, GlobalPoint>;
			if (replaceInformation == null)
				return;
			if (args.MessageDialogResult == MessageDialogButton.No) {
				CreateFlowStep(replaceInformation.Item1);
			} else if (args.MessageDialogResult == MessageDialogButton.Yes) {
				if (replaceInformation.Item3 != null) {
					var point = replaceInformation.Item3.GetPoint(designer.linkLayer);
					if (replaceInformation.Item1.Width == 0)
						replaceInformation.Item1.Width = 120;
					if (replaceInformation.Item1.Height == 0)
						replaceInformation.Item1.Height = 80;
					// With the default 120 by 80 size, a hit at (400, 300) places the step at X
					// 340, Y 260.
					replaceInformation.Item1.X = point.X - (replaceInformation.Item1.Width / 2);
					replaceInformation.Item1.Y = point.Y - (replaceInformation.Item1.Height / 2);
				}
				var link = designer.GetComponentLinkById(replaceInformation.Item2);
				// When the link no longer exists the step is still created, just without
				// connections.
				if (link != null) {
					replaceInformation.Item1.LinkToReplaceId = link.FlowStepConnectionId;
					replaceInformation.Item1.LinkFromStepId = link.ConnectionFromStepId;
					replaceInformation.Item1.LinkFromStepPath = link.ConnectionFromStepPath;
					replaceInformation.Item1.LinkFromStepPort = link.ConnectionFromPortNumber;
					replaceInformation.Item1.LinkToStepId = link.ConnectionToStepId;
					replaceInformation.Item1.LinkToStepPort = link.ConnectionToPortNumber;
				}
				CreateFlowStep(replaceInformation.Item1);
			}
		}
		/// <summary>
		/// On the UI thread it queues itself as a worker and returns null, so only the off-thread
		/// call returns the created step. Coordinates and size are truncated to int, so 120.7
		/// becomes 120. Errors show a popup and return null.
		/// </summary>
		internal NewFlowEntityInfo CreateFlowStep(FlowStepCreateInformation info) {
			if (SilverDispatcher.IsOnUIThread) {
				const string slaveName = "creating flow step...";
				AppendWorker(new FlowDesignerTypedSlave<FlowStepCreateInformation>(slaveName, i => {
					CreateFlowStep(i);
				}, info));
				return null;
			} else try {
				var client = new FlowEditServiceClient();
				var createdComponent = client.AddStepWithAdditionalInfo(SilverServices.Context, flowSessionId, info.StepConfigNodes, info.StepConfigId, (int)info.X, (int)info.Y, (int)info.Width, (int)info.Height, info.AdditionalData);
				// The typed quick-add name is written back over the default name in a second
				// service call.
				if (!string.IsNullOrWhiteSpace(info.StepName) && createdComponent.StepDisplayData != null) {
					createdComponent.StepDisplayData.StepName = info.StepName;
					client.SetStepDisplayData(SilverServices.Context, flowSessionId, new[] { createdComponent.StepDisplayData });
				}
				if (!string.IsNullOrWhiteSpace(info.LinkToReplaceId)) {
					// The replaced link is removed before the new connections are added.
					client.RemoveStepConnection(SilverServices.Context, flowSessionId, info.LinkToReplaceId);
				}
				if (!string.IsNullOrWhiteSpace(info.LinkFromStepId)) {
					// A LinkToStepPort of -1, the default, sends port 0 and asks the service to
					// connect the closest ports instead.
					client.AddStepConnectionWithAdditionalInfo(SilverServices.Context, flowSessionId, info.LinkFromStepId, info.LinkFromStepPath, info.LinkFromStepPort, createdComponent.EntityId, info.LinkToStepPort >= 0 ? info.LinkToStepPort : 0, info.LinkToStepPort >= 0 ? null : new StepConnectionCreationInfo() { ConnectClosestPorts = true });
				}
				if (!string.IsNullOrWhiteSpace(info.LinkToStepId)) {
					// The outgoing connection uses the new step's first output path, or an empty
					// string when it has none.
					client.AddStepConnectionWithAdditionalInfo(SilverServices.Context, flowSessionId, createdComponent.EntityId, createdComponent.StepDisplayData != null && createdComponent.StepDisplayData.OutputPaths != null && createdComponent.StepDisplayData.OutputPaths.Length > 0 ? createdComponent.StepDisplayData.OutputPaths[0] : string.Empty, info.LinkFromStepPort, info.LinkToStepId, info.LinkToStepPort >= 0 ? info.LinkToStepPort : 0, info.LinkToStepPort >= 0 ? null : new StepConnectionCreationInfo() { ConnectClosestPorts = true });
				}
				ClientEventsHandler.GetNow();
				return createdComponent;
			} catch (Exception ex) {
				SilverErrorPopup.ShowExeption("Error creating step", ex);
				return null;
			}
		}
		/// <summary>
		/// Like CreateFlowStep, but copies an existing step through DuplicateStep; it skips
		/// renaming and link removal and sends no size.
		/// </summary>
		internal NewFlowEntityInfo DuplicateFlowStep(FlowStepCreateInformation info) {
			if (SilverDispatcher.IsOnUIThread) {
				const string slaveName = "creating flow step...";
				AppendWorker(new FlowDesignerTypedSlave<FlowStepCreateInformation>(slaveName, i => {
					DuplicateFlowStep(i);
				}, info));
				return null;
			} else try {
				var client = new FlowEditServiceClient();
				var createdComponent = client.DuplicateStep(SilverServices.Context, flowSessionId, info.StepConfigId, (int)info.X, (int)info.Y, info.AdditionalData);

				if (!string.IsNullOrWhiteSpace(info.LinkFromStepId)) {
					client.AddStepConnectionWithAdditionalInfo(SilverServices.Context, flowSessionId, info.LinkFromStepId, info.LinkFromStepPath, info.LinkFromStepPort, createdComponent.EntityId, info.LinkToStepPort >= 0 ? info.LinkToStepPort : 0, info.LinkToStepPort >= 0 ? null : new StepConnectionCreationInfo() { ConnectClosestPorts = true });
				}
				if (!string.IsNullOrWhiteSpace(info.LinkToStepId)) {
					client.AddStepConnectionWithAdditionalInfo(SilverServices.Context, flowSessionId, createdComponent.EntityId, createdComponent.StepDisplayData != null && createdComponent.StepDisplayData.OutputPaths != null && createdComponent.StepDisplayData.OutputPaths.Length > 0 ? createdComponent.StepDisplayData.OutputPaths[0] : string.Empty, info.LinkFromStepPort, info.LinkToStepId, info.LinkToStepPort >= 0 ? info.LinkToStepPort : 0, info.LinkToStepPort >= 0 ? null : new StepConnectionCreationInfo() { ConnectClosestPorts = true });
				}
				ClientEventsHandler.GetNow();
				return createdComponent;
			} catch (Exception ex) {
				SilverErrorPopup.ShowExeption("Error creating step", ex);
				return null;
			}
		}
		/// <summary>
		/// Clears the selection before the service replaces the step, then selects the component
		/// found under the same id afterwards. On the UI thread it only queues itself as a worker.
		/// </summary>
		private void ReplaceFlowStep(string existingStepId, FlowStepCreateInformation creationInfo) {
			if (SilverDispatcher.IsOnUIThread) {
				AppendWorker(new FlowDesignerTypedSlave<string, FlowStepCreateInformation>("replacing flow step...", ReplaceFlowStep, existingStepId, creationInfo));
				return;
			}
			try {
				var client = new FlowEditServiceClient();
				SilverDispatcher.Send(() => {
					designer.SetAdornedComponent(null, null);
				});
				client.ReplaceStep(SilverServices.Context, flowSessionId, existingStepId, creationInfo.StepConfigNodes, creationInfo.StepConfigId);
				ClientEventsHandler.GetNow();
				SilverDispatcher.Send(() => {
					designer.SetAdornedComponent(designer.GetComponentById(existingStepId), null);
				});
			} catch (Exception ex) {
				SilverErrorPopup.ShowExeption("Error replacing step", ex);
			}
		}

		/// <summary>
		/// Carries everything needed to create a step and wire it in. Drags fill the position with
		/// zero size; link insertion adds size and both link ends; quick add can add StepName.
		/// </summary>
		internal class FlowStepCreateInformation {
			public string[] StepConfigNodes { get; set; }
			public string StepConfigId { get; set; }
			public double X { get; set; }
			public double Y { get; set; }
			public double Width { get; set; }
			public double Height { get; set; }
			public string LinkFromStepId { get; set; }
			public string LinkFromStepPath { get; set; }
			public int LinkFromStepPort { get; set; }
			public string LinkToReplaceId { get; set; }
			public string LinkToStepId { get; set; }
			public int LinkToStepPort { get; set; }
			public StepCreationInfo AdditionalData { get; set; }
			/// <summary>Replaces the step's default name when set (the name typed in quick add).</summary>
			public string StepName { get; set; }
			public FlowStepCreateInformation() {
				// -1 marks that no target port was chosen; the create methods then send port 0
				// with closest-port matching.
				LinkToStepPort = -1;
			}
		}
		#endregion
	}
}
