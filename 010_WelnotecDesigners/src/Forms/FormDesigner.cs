/*
 * Provides the designer for four element kinds: form, formBackground, page and endform. Initialize
 * loads a saved element registration, checks that its element attributes match the kind,
 * deserializes the stored bytes into the design surface on the UI thread, and picks a handler from
 * a static registry keyed by kind and subtype; that handler supplies the toolbox and quick-add
 * behaviour. Presenter events keep the dirty flag, zoom image and component inspector in step,
 * while mouse handlers on the presenter grid drive selection, dragging between containers and a
 * right-click actions menu. Save moves itself onto a worker and returns to the UI thread to
 * serialize and validate. It then stores the serialized graph, preview, thumbnail, input data,
 * outcome data and element usages.
 */
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Workers;
using Welnotec.Designers.Common;
using Welnotec.Designers.Common.Validation;
using Welnotec.Designers.Flows;
using Welnotec.Designers.Forms.Containers;
using Welnotec.Designers.Forms.Containers.Internals;
using Welnotec.Designers.Forms.Editors;
using Welnotec.Designers.Forms.Handlers.Form;
using Welnotec.Designers.Forms.Handlers.Page;
using Welnotec.Designers.Forms.Inspector;
using Welnotec.Designers.Forms.Toolbox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Controls=System.Windows.Controls;

namespace Welnotec.Designers.Forms
{
    public sealed class FormDesigner : DesignerContext, ISilverForm, IPersistPopupSize, IFormDesignerContext
    {
        /// <summary>
        /// Parameter keys for the flow session and step. Both must be non-blank for the designer to
        /// count as opened from a flow, and both are then passed to a form handler's Initialize.
        /// </summary>
        public const string ParameterFlowSessionId = "PARAM_FlowSessionId";
        public const string ParameterFlowStepId = "PARAM_FlowStepId";
        
        /// <summary>
        /// Parameter key that selects how CanSave treats outcomes. The value is compared against
        /// the three mode strings below; an unrecognised value matches none of the checks and
        /// behaves like IGNORE in CanSave, but still marks the element dirty in Initialize.
        /// </summary>
        public const string OUTCOMES_VALIDATION__KEY = "PARAM_OutcomesValidation";
        public const string OUTCOMES_VALIDATION_IGNORE = "IGNORE";// default
        public const string OUTCOMES_VALIDATION_REQUIRED = "REQUIRED"; // at least one outcome should be specified
        public const string OUTCOMES_VALIDATION_ADD_DEFAULT = "ADD_DEFAULT"; // otherwise add [Done] outcome

        /// <summary>
        /// Marker compared by reference against FrameworkElement.Tag. Any element carrying it, or
        /// any element with such an ancestor in the visual tree, is skipped by
        /// OnMouseLeftButtonDown, so clicking it never starts a component drag.
        /// </summary>
        public static readonly object IGNORE_ME_TAG = new object();
        private static readonly Log log = new Log("Form/Page Designer");

        /// <summary>
        /// Built lazily by ComponentInspectorModel on first access and then reused, so the
        /// inspector tree always wraps the same presenter.
        /// </summary>
        private InspectorRootNode componentInspectorModel;
        private FormDesignerContent designer;
        private string elementType;
        private string flowSessionId;
        private string flowStepId;
        /// <summary>
        /// True only when both flow parameters are present and non-blank. It is forwarded to
        /// IFormDesignerHandler.Initialize together with the two ids.
        /// </summary>
        private bool isRanFromFlow;
        /// <summary>
        /// Stays null until CreateZoomDisplay runs, and every image refresh below checks for null
        /// first. Dispose disposes it and clears it.
        /// </summary>
        private Welnotec.Designers.Flows.ZoomWindow zoom;
        /// <summary>
        /// Chosen in Initialize from FormDesignerHandlerRegistry. It may be null, so the toolbox
        /// model, quick-add handler and component pre-processor all check for null before using it.
        /// </summary>
        private IDesignerHandler handler;
        /// <summary>
        /// Filled only in CreateToolbar, and only when saving is allowed. Save reads it to reload
        /// the registration, and the preview buttons pass it on, so the toolbar must be built
        /// before these run.
        /// </summary>
        private string registrationId;
        private Button btnSave;
        private Button btnCreateCheckPoint;
        private Button btnCloseDesigner;

        /// <summary>
        /// Holds one of the OUTCOMES_VALIDATION_* strings. Although readonly, the constructor
        /// writes it through TryGetValue's out argument, which is allowed inside a constructor.
        /// </summary>
        private readonly string outcomeValidation = OUTCOMES_VALIDATION_IGNORE;
        /// <summary>
        /// Id of the folder named "Templates" inside the system templates folder, or an empty
        /// string when that lookup returns nothing. It is pre-filled into the save-as-template
        /// helper.
        /// </summary>
        private string templateFolderId = null;
        /// <summary>
        /// Subtype taken from the loaded registration, and null for an element that has not been
        /// saved. It is passed to the template service and, through DesignerInformation, to
        /// handlers.
        /// </summary>
        private string subElementType = null;
        /// <summary>
        /// Non-null exactly while tab-order editing is active. IsInTabEditMode reads it, and
        /// toolbox dragging is refused while it is set.
        /// </summary>
        private TabEditorController controller = null;

        /// <summary>
        /// Runs once before the first designer is created and fills the handler registry. The empty
        /// subtype is the entry looked up for new elements; Initialize looks up saved elements with
        /// their registration's SubElementType, for example "ReportPage" for ReportPageHandler.
        /// </summary>
        static FormDesigner()
        {
            FormDesignerHandlerRegistry.Register("form", "", typeof(DefaultFormHandler));
            FormDesignerHandlerRegistry.Register("formBackground", "", typeof(DefaultFormBackgroundHandler));
            FormDesignerHandlerRegistry.Register("endform", "", typeof(DefaultEndFormHandler));
            FormDesignerHandlerRegistry.Register("page", "", typeof(DefaultPageHandler));
            FormDesignerHandlerRegistry.Register("page", "ReportPage", typeof(ReportPageHandler));
            FormDesignerHandlerRegistry.Register("page", "PrintPageTemplate", typeof(PrintPageTemplateHandler));
        }

        /// <summary>
        /// Rejects any kind other than the four supported strings before touching the parameters.
        /// It reads the flow and outcome-validation parameters and subscribes to presenter events
        /// and presenter-grid mouse events; Dispose detaches the left-button, move and presenter
        /// subscriptions.
        /// </summary>
        public FormDesigner(string elementType, System.Collections.Generic.IDictionary<string, string> parameters)
            : base(parameters)
        {
            if (elementType != "form" && elementType != "formBackground" && elementType != "page" && elementType != "endform")
                throw new InvalidOperationException("Invalid element type.");

            this.elementType = elementType; // form, formBackground, page or endform

            // TryGetValue leaves the field null when the key is missing, which makes isRanFromFlow
            // false below.
            parameters.TryGetValue(ParameterFlowSessionId, out this.flowSessionId); // will be null unless designer was run as a result of clicking on a form node in a flow
            parameters.TryGetValue(ParameterFlowStepId, out this.flowStepId);
            this.isRanFromFlow = !string.IsNullOrWhiteSpace(flowSessionId) && !string.IsNullOrWhiteSpace(flowStepId);
            
            this.designer = new FormDesignerContent();
            designer.presenter.ComponentAdded += OnComponentAdded;
            designer.presenter.ComponentSelected += OnComponentAdorned;
            designer.presenter.ComponentRemoved += OnComponentRemoved;
            // Only pages are barred from having a form background. Forms, backgrounds and end
            // forms keep the option.
            designer.presenter.CanHaveFormBackground = elementType != "page";

            // The handler is registered with handledEventsToo set to true, so it still fires when
            // a child control inside the grid has already marked the press as handled. A plain +=
            // subscription would miss those clicks, and components hosting interactive controls
            // could not then be dragged.
            designer.PresenterGrid.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
            designer.PresenterGrid.MouseLeftButtonUp += OnMouseLeftButtonUp;
            designer.PresenterGrid.MouseRightButtonDown += OnPresenterMouseRightButtonDown;
            designer.PresenterGrid.MouseRightButtonUp += OnPresenterMouseRightButtonUp;
            designer.PresenterGrid.MouseMove += OnMouseMove;

            // On a miss, TryGetValue overwrites the field with null, discarding its initializer.
            // The fallback therefore has to reassign IGNORE explicitly.
            if (!parameters.TryGetValue(OUTCOMES_VALIDATION__KEY, out this.outcomeValidation))
                this.outcomeValidation = OUTCOMES_VALIDATION_IGNORE;
        }

        /// <summary>
        /// Initializes this element designer: loads the saved element if there is one, sets up the
        /// designer handler and the toolbox, and sets the window title.
        /// </summary>
        /// <param name="worker">The background worker that provides progress us.</param>
        public override void Initialize(IBackgroundWorker worker)
        {
            // do the bulk of initialization
            base.Initialize(worker);

            // Initialize models.
            InitializeModels(worker, false);

            // Copies the presenter's validation watcher bus id onto this context, so validation
            // notifications for this context use the same bus as the presenter's watcher.
            this.ValidationNotificationBusId = designer.presenter.validationWatcher.NotificationBusId;

            // expected titles and mime types and other
            // properties...
            string typeName = this.elementType;
            // Upper-cases only the first character to build the base title. For example,
            // "formBackground" becomes "FormBackground" and "page" becomes "Page". A saved element
            // later gets " : " plus its registration name appended.
            if (typeName.Length > 0)
                typeName = char.ToUpper(typeName[0]) + (typeName.Length > 0 ? typeName.Substring(1) : string.Empty);
            string title = typeName;

            worker.ShowMessage("looking up templates folder id...");
            // Looks up a child folder named "Templates" under the system Templates folder. A null
            // result is tolerated and becomes an empty id.
            Folder templatesFolder = SilverServices.FolderService.GetFolderByParentIDAndName(
                    SilverServices.Context, SilverServices.FolderService.GetSystemFolderID(SilverServices.Context, SystemFolder.Templates), "Templates");
            this.templateFolderId = templatesFolder == null ? string.Empty : templatesFolder.FolderID;

            // for Page designer, need to create the default structure
            if (elementType == "page")
            {
                // Builds the default three-column page layout on the UI thread through a blocking
                // Send. It runs before the saved data, if any, is deserialized further down.
                SilverDispatcher.Send(new Action(CreateDefaultPageStructure));
            }

            // deserialize byte back
            if (parameters.ContainsKey("registrationId"))
            {
                // Stays null unless the configuration data is fetched. The check before
                // Deserialize guards against both null and zero length.
                byte[] buffer = null;

                worker.ShowMessage("loading saved {0}...", elementType);

                // it's an existing element, load it...
                string id = parameters["registrationId"];

                // first create the config service client, check element registration (for validity)
                // then create history, then get the config data...

                worker.ShowMessage("creating configuration service client...");
                // Creates the configuration storage client. It is used below for the registration
                // lookup and the configuration-data fetch.
                var client = new ConfigurationStorageServiceClient();
                if (client == null)
                    throw new Exception("Could not create configuration service client.");
                worker.ShowMessage("configuration service clients created.");

                worker.ShowMessage("finding {0}...", elementType);
                // A registration id that resolves to nothing stops initialization with an
                // exception, rather than opening an empty designer.
                var reg = client.GetByID(SilverServices.Context, id);
                if (reg == null)
                    throw new InvalidOperationException("Element registration not found.");

                // confirm
                bool typeOk = false;
                // At least one attribute must equal the kind being edited. For example, a
                // registration whose attributes are [Form] opened with elementType "page" finds no
                // match and throws. Registrations with a null or empty attribute list also throw.
                if (reg.ElementAttribute != null && reg.ElementAttribute.Length > 0)
                {
                    foreach (var et in reg.ElementAttribute)
                    {
                        if ((elementType == "form" && et == ElementType.Form) ||
                            (elementType == "page" && et == ElementType.Page) ||
                            (elementType == "formBackground" && et == ElementType.FormBackground) ||
                            (elementType == "endform" && et == ElementType.EndForm))
                        {
                            typeOk = true;
                            break;
                        }
                    }
                }
                if (!typeOk)
                    throw new InvalidOperationException(string.Format("Incorrect element registration type. Must be '{0}'.", elementType));

                // Kept for template creation, and also used below to choose the handler and build
                // DesignerInformation.
                subElementType = reg.SubElementType;

                // now get data from history (important to maintain revision)
                buffer = client.GetConfigurationData(SilverServices.Context, reg.ComponentRegistrationId);
                // An empty payload is reported to the worker but is not fatal. Deserialization is
                // skipped further down, so the designer keeps its default content, which is the
                // three-column layout for a page.
                if (buffer == null || buffer.Length == 0)
                    worker.ShowError("Empty configuration data received.");

                title = title + " : " + reg.Name;

                // Sets up the page views from the registration's entity and history folders. This
                // happens before DesignerInformation is assigned.
                InitializePageViews(worker, reg.EntityFolderID, reg.HistoryFolderID, reg);

                // setup designer information
                var settings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
                string productName = settings.ProductNameToShowInDesigners;
                // Combines the configured product name with the raw kind string, for example
                // "<product> page Designer". The result is passed through CapitalizeString when
                // DesignerInformation is built.
                string windowTitle = string.Format("{0} {1} Designer", productName, elementType);

                this.DesignerInformation = new DesignerInformation(StringUtils.CapitalizeString(windowTitle), reg.ComponentRegistrationId, 
                    reg.EntityFolderID, GetElementType(), reg.SubElementType);

                // handle handler
                this.handler = FormDesignerHandlerRegistry.GetHandler(elementType, reg.SubElementType);

                if (buffer != null && buffer.Length > 0)
                {
                    worker.ShowMessage("Loaded {0} bytes. Deserializing...", buffer.Length);
                    // Deserialize touches UI objects, so it is sent to the UI thread. Send blocks
                    // until it finishes, which also clears the dirty flag before the rest of
                    // Initialize runs.
                    SilverDispatcher.Send<byte[]>(Deserialize, buffer);
                }
            }
            else
            {
                // New, unsaved elements always use the default handler registered with an empty
                // subtype.
                this.handler = FormDesignerHandlerRegistry.GetHandler(elementType, string.Empty);
            }

            // must be after DesignerInformationProvider is created or handler won't get it.
            if (this.handler != null)
            {
                // Form handlers receive the surface, DesignerInformation and the flow context.
                // Page handlers receive only DesignerInformation. A handler implementing neither
                // interface is used without any initialization call.
                if (this.handler is IFormDesignerHandler)
                    ((IFormDesignerHandler)handler).Initialize(Surface, DesignerInformation, isRanFromFlow, flowSessionId, flowStepId);
                else if(this.handler is IPageDesignerHandler)
                    ((IPageDesignerHandler)handler).Initialize(DesignerInformation);
            }

            // Initialize toolbox.
            InitializeToolbox(worker);

            // done with initialization. Set the title.
            this.WindowTitle = title;

            //If we need a user to define an outcome path, on the initial form dropped on the page don't show validation
            if(outcomeValidation == OUTCOMES_VALIDATION_IGNORE)
                this.IsDirty = false;
            else
                this.IsDirty = true;
        }

        /// <summary>
        /// Runs the whole method on the UI thread, re-dispatching itself with the same arguments
        /// when it is called from a worker. After the base models exist, it registers the presenter
        /// as the ISilverFormSurface object provided to the context editor.
        /// </summary>
        protected override void InitializeModels(IBackgroundWorker worker, bool initializeToolbox = true)
        {
            // When called from Initialize on a worker, this branch runs. The synchronous Send
            // makes the caller wait until the models exist.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(new Action<IBackgroundWorker, bool>(InitializeModels), worker, initializeToolbox);
                return;
            }

            base.InitializeModels(worker, initializeToolbox);

            // add form surface to editor
            WithContextEditor(editor => editor.AddProvidedObject(this.designer.presenter as ISilverFormSurface));
        }

        /// <summary>
        /// Parses the kind case-insensitively against ElementType names. For example, "endform"
        /// matches EndForm and "formBackground" matches FormBackground. A failed parse returns
        /// None.
        /// </summary>
        private ElementType GetElementType() {
            ElementType type;
            if (! Enum.TryParse(elementType, true, out type))
                return ElementType.None;
            return type;
        }

        /// <summary>
        /// Adds a "Diagram" panel on the right showing a miniature of the presenter grid. The panel
        /// tracks the scroll viewer through one-way bindings and scrolls it back through
        /// UpdateViewAction.
        /// </summary>
        private void CreateZoomDisplay()
        {
            this.AddRightViewControl("Diagram", this.zoom = new Welnotec.Designers.Flows.ZoomWindow(this.designer.presenterGrid, this.designer.presenter));

            // The four bindings pass the viewer's scroll offsets and viewport size, so the zoom
            // window can draw the visible rectangle. The extent bindings below give it the full
            // diagram size to scale against.
            this.zoom.SetBinding(Welnotec.Designers.Flows.ZoomWindow.ViewLeftProperty, new Binding("HorizontalOffset") { Source = this.designer.view, Mode = BindingMode.OneWay });
            this.zoom.SetBinding(Welnotec.Designers.Flows.ZoomWindow.ViewTopProperty, new Binding("VerticalOffset") { Source = this.designer.view, Mode = BindingMode.OneWay });
            this.zoom.SetBinding(Welnotec.Designers.Flows.ZoomWindow.ViewWidthProperty, new Binding("ViewportWidth") { Source = this.designer.view, Mode = BindingMode.OneWay });
            this.zoom.SetBinding(Welnotec.Designers.Flows.ZoomWindow.ViewHeightProperty, new Binding("ViewportHeight") { Source = this.designer.view, Mode = BindingMode.OneWay });

            this.zoom.SetBinding(Welnotec.Designers.Flows.ZoomWindow.DiagramWidthProperty, new Binding("ExtentWidth") { Source = this.designer.view, Mode = BindingMode.OneWay });
            this.zoom.SetBinding(Welnotec.Designers.Flows.ZoomWindow.DiagramHeightProperty, new Binding("ExtentHeight") { Source = this.designer.view, Mode = BindingMode.OneWay });

            // This is the reverse direction. Moving the rectangle in the zoom window scrolls the
            // real view to the given offsets; the one-way bindings above then report the new
            // position back.
            this.zoom.UpdateViewAction = (x, y) =>
            {
                this.designer.view.ScrollToHorizontalOffset(x);
                this.designer.view.ScrollToVerticalOffset(y);
            };
        }

        /// <summary>
        /// Turns the root into a grid of three equal columns and one row, with an empty vertical
        /// stack in each cell.
        /// </summary>
        private void CreateDefaultPageStructure()
        {
            // The root container type must be switched first, because the cast below assumes the
            // root is now a SilverGrid.
            designer.presenter.RootContainerType = RootContainerType.Grid;
            // configure as given
            SilverGrid grid = (SilverGrid) designer.presenter.RootContainer;

            grid.Columns = new SilverGridColumn[]{
                new SilverGridColumn()
                {
                    // All three columns share the same requested size and layout type, so none of
                    // them is given more space than the others.
                    RequestedSize = 1,
                    LayoutType = LayoutElementType.Resize
                },
                new SilverGridColumn()
                {
                    RequestedSize = 1,
                    LayoutType = LayoutElementType.Resize
                },
                new SilverGridColumn()
                {
                    RequestedSize = 1,
                    LayoutType = LayoutElementType.Resize
                },
            };

            // A single row spans the full height, so each stack fills its whole column.
            grid.Rows = new SilverGridRow[]{
                new SilverGridRow()
                {
                    RequestedSize = 1,
                    LayoutType = LayoutElementType.Resize
                }
            };

            SilverVerticalStack s1 = new SilverVerticalStack();
            SilverVerticalStack s2 = new SilverVerticalStack();
            SilverVerticalStack s3 = new SilverVerticalStack();

            // With one row and three columns, the index arguments place s1, s2 and s3 in row 0,
            // columns 0, 1 and 2, each spanning one cell.
            grid.AddChild(s1, s1, 0, 0, 1, 1);
            grid.AddChild(s2, s2, 0, 1, 1, 1);
            grid.AddChild(s3, s3, 0, 2, 1, 1);
        }

        /// <summary>
        /// Maps an inspector selection back onto the design surface. A component node adorns that
        /// component, the surface node selects the surface, and the root-container node adorns the
        /// root. Any other node type changes nothing beyond the base behaviour.
        /// </summary>
        protected override void OnComponentSearchInspectorSelectedNodeChanged(ISilverNodeModel rawNode) {
            base.OnComponentSearchInspectorSelectedNodeChanged(rawNode);
            if (rawNode is ISilverComponentNode)
            {
                ISilverFormComponent component = ((ISilverComponentNode)rawNode).Component;
                designer.presenter.SetAdornedChild(component);
            }
            else if (rawNode is InspectorSurfaceNode)
            {
                SelectSurface();
            }
            else if (rawNode is InspectorRootContainerNode)
            {
                SelectRootContainer();
            }
        }

        /// <summary>
        /// Clears the adorned component, points the context editor at the presenter itself so
        /// surface properties can be edited, and then marks the inspector's surface node as
        /// selected if it exists.
        /// </summary>
        internal void SelectSurface()
        {
            designer.presenter.SetAdornedChild(null);
            SetContextBuilder(new KnownContextBuilder(new ReflectionContextProvider(designer.presenter)));

            SilverNode node = ComponentInspector.FindNode((n) => n is InspectorSurfaceNode);
            if (node != null)
                node.Selected = true;
        }

        /// <summary>
        /// Adorning the root fires ComponentSelected, so OnComponentAdorned then syncs the
        /// inspector and the editor.
        /// </summary>
        internal void SelectRootContainer()
        {
            designer.presenter.SetAdornedChild(designer.presenter.RootContainer);
        }

        /// <summary>
        /// Watches every component in the added subtree for property changes. It then refreshes the
        /// zoom image and marks the element dirty.
        /// </summary>
        private void OnComponentAdded(ISilverFormContainer sender, SilverFormContainerEventArgs args)
        {
            // The components inside an added container are watched too (a reopened form adds its
            // containers whole).
            if(args.Target != null)
                foreach (ISilverFormComponent component in args.Target.EnumerateChildrenAndSelf())
                {
                    // Removing the handler before adding it keeps one subscription per component,
                    // even when the same component is added again. A drag move, for example,
                    // removes a component and then re-adds it.
                    component.PropertyChanged -= OnComponentPropertyChanged;
                    component.PropertyChanged += OnComponentPropertyChanged;
                }

            if (zoom != null)
                zoom.UpdateImage();

            this.IsDirty = true;
        }

        /// <summary>
        /// Mirrors OnComponentAdded for the whole removed subtree, so removed components stop
        /// affecting the dirty flag and the zoom image.
        /// </summary>
        private void OnComponentRemoved(ISilverFormContainer sender, SilverFormContainerEventArgs args)
        {
            if (args.Target != null)
                foreach (ISilverFormComponent component in args.Target.EnumerateChildrenAndSelf())
                    component.PropertyChanged -= OnComponentPropertyChanged;

            if (zoom != null)
                zoom.UpdateImage();
            this.IsDirty = true;
        }

        /// <summary>
        /// Among property changes, only a TabOrder change marks the element dirty here. Every
        /// change refreshes the zoom image.
        /// </summary>
        void OnComponentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TabOrder")
                this.IsDirty = true;
            if (zoom != null)
                zoom.UpdateImage();
        }

        /// <summary>
        /// Keeps the inspector, context editor, optional actions menu and toolbox in step with the
        /// newly adorned component. A null target, meaning nothing is adorned, is ignored.
        /// </summary>
        private void OnComponentAdorned(ISilverFormContainer sender, SilverFormContainerEventArgs args)
        {
            if (args.Target == null)
                return;

            if (zoom != null)
                zoom.UpdateImage();

            // update inspector (must be before Validation selection because it will adorn, which will select inspector without looking to see if node is already selected)
            SilverNode node = args.Target.Container != null ? ComponentInspector.FindNode((n) => n is ISilverComponentNode && ((ISilverComponentNode)n).Component == args.Target) :
                ComponentInspector.FindNode((n) => n is InspectorRootContainerNode);
            // A component inside a container maps to its own inspector node, and the root, which
            // has no container, maps to the root-container node. The setter runs only when the
            // node differs, so an already-selected node is not selected again.
            if (ComponentInspector.SelectedNode != node) ComponentInspector.SelectedNode = node;

            // update our context editor
            ObjectEditorInformation editorInformation;
            IContextProvider editorContext;
            // Rebuilds the property editor for the target, letting its container substitute a
            // custom provider.
            RefreshContextEditor(args.Target, out editorInformation, out editorContext);

            // check if we should show context menu on adorn as opposed to select...
            var designerSettings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
            // Settings may be missing. In that case the actions menu opens only on a right-click,
            // not on every selection.
            if (designerSettings != null && designerSettings.AutoShowRightClickMenu)
                ShowComponentContextMenu(args.Target);

            // Selecting a container brings the toolbox into view, since containers are where
            // toolbox items can be dropped.
            if (args.Target is ISilverFormContainer)
                BringToolboxIntoView();
        }

        /// <summary>
        /// Builds and shows the floating actions menu for a component. A null target hides any open
        /// menu instead. rightClickLocation is set only by the right-click path; selections pass
        /// null, so Quick Add is then never offered.
        /// </summary>
        private void ShowComponentContextMenu(ISilverFormComponent target, GlobalPoint rightClickLocation = null)
        {
            if (target == null)
            {
                ContextMenuView.HideMenu();
                return;
            }

            // Select parent
            ContextMenuItem parentMenuItem = new ContextMenuItem();
            // A null container means the target is the root container. Its "parent" entry then
            // selects the surface instead of a parent.
            ISilverFormContainer container = target.Container;

            if (container == null)
            {
                parentMenuItem.Label = "Select Surface";
                parentMenuItem.Disabled = false;
                parentMenuItem.Click += OnMenuItemSelectSurfaceClick;
            }
            else
            {
                // Only a parent that itself has a container is named by its ToString. A parent
                // with no container is the root, so the entry reads "Select Root Container".
                parentMenuItem.Label = container.Container != null ?
                    string.Format("Select Parent [{0}]", container.ToString()) :
                    "Select Root Container";
                parentMenuItem.Disabled = false;
                parentMenuItem.Click += OnMenuItemSelectParentClick;
                parentMenuItem.Tag = container;
            }

            // delete
            ContextMenuItem deleteMenuItem = new ContextMenuItem();
            deleteMenuItem.Label = "Delete";
            // The root container cannot be deleted, so its Delete entry is shown but disabled.
            if (target == null || target.Container == null) {
                deleteMenuItem.Disabled = true;
            }
            else {
                deleteMenuItem.Disabled = false;
                deleteMenuItem.Tag = target;
                deleteMenuItem.Click += OnMenuItemDeleteClick;
            }

            //copy
            ContextMenuItem copyItem = new ContextMenuItem();
            copyItem.Label = "Copy";
            copyItem.Disabled = false;
            copyItem.Tag = target;
            copyItem.Click += OnMenuItemCopyClick;

            //cut
            ContextMenuItem cutItem = new ContextMenuItem();
            cutItem.Label = "Cut";
            cutItem.Disabled = false;
            cutItem.Tag = target;
            cutItem.Click += OnMenuItemCutClick;

            //Save as template
            ContextMenuItem saveTemplateItem = new ContextMenuItem();
            saveTemplateItem.Label = "Save as Template";
            saveTemplateItem.Disabled = false;
            saveTemplateItem.Tag = target;
            saveTemplateItem.Click += OnMenuItemSaveTemplateClick;

            // Fixed items come first in this order: parent, delete, copy, cut and save as
            // template, with separators between the groups. Paste, object actions and Quick Add
            // are appended after them.
            List<ContextMenuItem> listMenuItems = new List<ContextMenuItem>(new ContextMenuItem[]{ 
                parentMenuItem,
                deleteMenuItem,
                ContextMenuItem.SeparatorItem,
                copyItem,
                cutItem,
                ContextMenuItem.SeparatorItem,
                saveTemplateItem});

            // for pasting containers, if stuff on clipboard, allow pasting
            if (target is ISilverFormContainer && ((ISilverFormContainer)target).CanPaste)
            {
                ContextMenuItem pasteMenuItem = new ContextMenuItem();
                pasteMenuItem.Label = "Paste";
                // The clipboard store is keyed by this designer's kind. A component copied in a
                // page designer is therefore not offered for pasting in a form designer, and the
                // reverse is also true.
                if (CopyPasteProvider.HasStoredComponent(elementType))
                {
                    pasteMenuItem.Disabled = false;
                    pasteMenuItem.Tag = target;
                    pasteMenuItem.Click += OnMenuItemPasteClick;
                }
                else
                {
                    pasteMenuItem.Disabled = true;
                }
                listMenuItems.Add(pasteMenuItem);
            }

            // object editors
            IContextProvider provider = new ReflectionContextProvider(target);
            ObjectEditorInformation editorInformation = provider.GetObjectEditors();
            // Only add these items if there is an action available.
            if (editorInformation != null && editorInformation.Editors != null && editorInformation.Editors.Length > 0)
            {
                listMenuItems.Add(ContextMenuItem.SeparatorItem);
                foreach (EditorInformation info in editorInformation.Editors)
                {
                    // Only support regular action editors or Eval editors (not things like RegEx editors).
                    if (info.EditorType != ObjectEditorType.ActionEditor && info.EditorType != ObjectEditorType.EvaluateEditor) {
                        continue;
                    }
                    // Each action item carries both the provider and the editor description.
                    // OnMenuItemObjectActionClick unpacks them to run the editor against this
                    // target.
                    listMenuItems.Add(
                        new ContextMenuItem(info.Name, string.Empty, OnMenuItemObjectActionClick, false)
                        {
                            Tag = new Storage<IContextProvider, EditorInformation>(
                                provider,
                                new SilverFormEditorInformation(info, target))
                        });
                }
            }

            // Quick Add for SilverCanvas with last right click location
            GlobalPoint location = null;
            // Quick Add is offered only for a canvas target opened by a right-click. It receives
            // the click location so the new component can be placed there; other menus anchor
            // beside the target instead.
            if (target is SilverCanvas && rightClickLocation != null)
            {
                listMenuItems.Add(ContextMenuItem.SeparatorItem);
                listMenuItems.Add(new ContextMenuItem("Quick Add", string.Empty, ((SilverCanvas)target).OnQuickAddMenuItemClick, false)
                {
                    Tag = rightClickLocation
                });
                // The menu is anchored at the right-click point instead of beside the component.
                location = rightClickLocation;
            }
            else
            {
                // Default position 10px to the left of the target.
                location = GlobalRelativePoint.Create((UIElement)target, -10, double.NaN, double.NaN, double.NaN);
            }

            // Only show the menu if there is an item that's not disabled.
            if (!listMenuItems.All(item => item.Disabled))
            {
                // The menu is right-aligned to the anchor with a connector arrow and closes and
                // hides itself automatically. The provider is stored as its Tag so the hide
                // handler can cancel the pending edit.
                var contextMenuView = new ContextMenuView(listMenuItems)
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    StickTo = location,
                    HasRightConnector = true,
                    HasCloseButton = true,
                    AutoCloseMenu = true,
                    AutoHideMenu = true,
                    Title = "Actions",
                    Tag = provider
                };
                contextMenuView.MenuHidden += this.OnComponentContextMenuHidden;
                contextMenuView.Show();
            }
            else
            {
                // When every item is disabled, no menu is shown. The provider's edit is cancelled
                // at once, because no hide event will arrive to do it.
                provider.EditComplete(EditCompleteType.Cancel);
                ContextMenuView.HideMenu();
            }
        }

        /// <summary>
        /// Cancels the edit on the provider that the menu carried, whatever hid the menu. Menus
        /// shown elsewhere with other tags are left alone.
        /// </summary>
        private void OnComponentContextMenuHidden(object sender, EventArgs e)
        {
            if (sender is ContextMenuView)
            {
                ContextMenuView view = (ContextMenuView)sender;
                if (view.Tag is IContextProvider)
                {
                    ((IContextProvider)view.Tag).EditComplete(EditCompleteType.Cancel);
                }
            }
        }

        /// <summary>
        /// Rebuilds the property editor for whatever is currently adorned. With nothing adorned, it
        /// clears the editor.
        /// </summary>
        public void RefreshContextEditor()
        {
            ObjectEditorInformation editorInformation;
            IContextProvider editorContext;
            RefreshContextEditor(this.Surface.GetAdornedChild(), out editorInformation, out editorContext);
        }

        /// <summary>
        /// Starts with a reflection provider over the component and lets a container implementing
        /// ISilverFormContainerEx replace it for its children; a null replacement keeps the
        /// reflection provider. The chosen provider becomes the context builder, and its editor
        /// list is returned. A null component clears the builder and returns nulls.
        /// </summary>
        private void RefreshContextEditor(ISilverFormComponent component, out ObjectEditorInformation editorInformation, out IContextProvider editorContext)
        {
            editorInformation = null;
            editorContext = null;

            if (component != null)
            {
                // check if the container has custom property provider
                editorContext = new ReflectionContextProvider(component);
                if (component.Container != null && component.Container is ISilverFormContainerEx)
                {
                    var customProvider = ((ISilverFormContainerEx)component.Container).OverrideContextProvider(component, editorContext);
                    if (customProvider != null)
                        editorContext = customProvider;
                }

                SetContextBuilder(new KnownContextBuilder(editorContext));
                editorInformation = editorContext.GetObjectEditors();
            }
            else
                SetContextBuilder(null);
        }

        private void OnMenuItemSelectSurfaceClick(ContextMenuItem item)
        {
            SelectSurface();
        }

        /// <summary>
        /// Runs the chosen editor against the provider captured when the menu was built, using this
        /// context's ISilverContext.
        /// </summary>
        private void OnMenuItemObjectActionClick(ContextMenuItem item)
        {
            if (item != null && item.Tag is Storage<IContextProvider, EditorInformation>)
            {
                var info = (Storage<IContextProvider, EditorInformation>)item.Tag;
                ObjectEditorHelper.ExecuteObjectEditor(info.Second, this.GetProvidedStuff<ISilverContext>(), info.First);
            }
        }

        /// <summary>
        /// Opens an OK/Cancel editor over a CreateElementTemplateHelper that wraps the component,
        /// with the template folder pre-filled. The template is created only in
        /// OnCreateElementTemplateEditorCompleted.
        /// </summary>
        private void OnMenuItemSaveTemplateClick(ContextMenuItem item)
        {
            if (item != null && item.Tag is ISilverFormComponent)
            {
                // create
                var editor = new ContextEditor();
                editor.ShowOkCancelButtons = true;
                editor.EditorType = DecisionsFramework.ServiceLayer.Actions.Common.PropertyEditorType.ActionEditor; // need a layout
                editor.SetContextBuilder(new KnownContextBuilder(new ReflectionContextProvider(new CreateElementTemplateHelper(item.Tag as ISilverFormComponent) { FolderId = this.templateFolderId })));
                editor.EditComplete += OnCreateElementTemplateEditorCompleted;
                var window = editor.ShowInWindow("Create Template");
            }
        }

        /// <summary>
        /// Creates the template only when the window was closed with OK and its context is still a
        /// reflection provider over the helper. Cancel, or any other result, just unsubscribes.
        /// </summary>
        private void OnCreateElementTemplateEditorCompleted(object sender, EventArgs e)
        {
            // unsubscribe always if we have a context editor
            if (sender is ContextEditor)
                ((ContextEditor)sender).EditComplete -= this.OnCreateElementTemplateEditorCompleted;

            // if no context editor or context not reflection or not DialogResult true
            if (!(sender is ContextEditor 
                && ((ContextEditor)sender).Context is ReflectionContextProvider
                && ((ContextEditor)sender).DialogResult == true))
                return;
            
            // get target CreateElementTemplateHelper
            var helper = ((ReflectionContextProvider)((ContextEditor)sender).Context).Target as CreateElementTemplateHelper;

            // The helper's component is serialized to bytes on the current thread. The bytes,
            // folder and chosen name are then handed to CreateTemplate.
            if (helper != null)
            {
                // call a service to save this target
                CreateTemplate(ObjectGraphSerializer.Serialize(helper.Component), helper.FolderId, helper.TemplateName);
            }
        }

        /// <summary>
        /// On the UI thread, queues itself on a worker with the three values packed in a tuple. On
        /// the worker, it stores the template and then rebuilds the toolbox model on the UI thread.
        /// </summary>
        private void CreateTemplate(byte[] data, string folderId, string templateName)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                AppendWorker(new SimpleWorkItem<Tuple<byte[], string, string>>("saving template...", CreateTemplate, string.Empty, new Tuple<byte[], string, string>(data, folderId, templateName)));
            }
            else
            {
                // The template's element type is the kind plus "Element", parsed
                // case-insensitively. For example, "page" selects the ElementType value named
                // PageElement.
                SilverServices.ConfigSerivce.CreateDesignerElementTemplate(SilverServices.Context, folderId, (ElementType)Enum.Parse(typeof(ElementType), this.elementType + "Element", true), this.subElementType, templateName, data);

                SilverDispatcher.Send(RefreshToolboxModel);
            }
        }

        /// <summary>
        /// The handler's toolbox model is refreshed before the base rebuild reads ToolboxModel,
        /// which comes from the handler.
        /// </summary>
        internal override void RefreshToolboxModel()
        {
            if (handler != null)
                handler.RefreshToolboxModel();
            base.RefreshToolboxModel();
        }

        /// <summary>
        /// Worker entry point that unpacks the tuple and calls the byte-array overload. That
        /// overload is now off the UI thread and performs the save.
        /// </summary>
        private void CreateTemplate(IBackgroundWorker worker, Tuple<byte[], string, string> tuple) {
            CreateTemplate(tuple.Item1, tuple.Item2, tuple.Item3);
        }

        /// <summary>
        /// Adorns the parent before removing the component, so the selection moves to a component
        /// that still exists. Components without a container, meaning the root, are ignored.
        /// </summary>
        private void OnMenuItemDeleteClick(ContextMenuItem item)
        {
            if (item != null && item.Tag is ISilverFormComponent)
            {
                var c = (ISilverFormComponent)item.Tag;
                if (c.Container == null)
                    return;
                designer.presenter.SetAdornedChild(c.Container);
                c.Container.RemoveChild(c);
            }
        }

        private void OnMenuItemCopyClick(ContextMenuItem item)
        {
            if (item.Tag is ISilverFormComponent)
            {
                CopyPasteProvider.SetStoredComponent(elementType, (ISilverFormComponent)item.Tag);
            }
        }

        /// <summary>
        /// Copy must run first, so the component is captured on the clipboard before it is removed
        /// from its container.
        /// </summary>
        private void OnMenuItemCutClick(ContextMenuItem item)
        {
            OnMenuItemCopyClick(item);
            OnMenuItemDeleteClick(item);
        }

        /// <summary>
        /// Checks the conditions again at click time. This confirms the target can still paste and
        /// a component is still stored for this kind before pasting.
        /// </summary>
        private void OnMenuItemPasteClick(ContextMenuItem item)
        {
            if (item.Tag is ISilverFormContainer && ((ISilverFormContainer)item.Tag).CanPaste && CopyPasteProvider.HasStoredComponent(elementType))
            {
                ((ISilverFormContainer)item.Tag).Paste(CopyPasteProvider.GetStoredComponent(elementType));
            }
        }

        /// <summary>
        /// The Tag holds the parent container. A parent with no container is the root and goes
        /// through SelectRootContainer; any other parent is adorned directly.
        /// </summary>
        private void OnMenuItemSelectParentClick(ContextMenuItem item)
        {
            if (item != null && item.Tag is ISilverFormComponent)
            {
                var c = (ISilverFormComponent)item.Tag;
                // if parent is root container, select root container
                if (c is ISilverFormContainer && ((ISilverFormContainer)c).Container == null)
                    SelectRootContainer();
                else
                    designer.presenter.SetAdornedChild(c);
            }
        }

        /// <summary>
        /// The toolbox content comes entirely from the handler. Without a handler, the toolbox has
        /// no model.
        /// </summary>
        protected override ISilverNodeModel ToolboxModel {
            get {
                return handler == null ? null : this.handler.ToolboxModel;
            }
        }

        /// <summary>
        /// Retrieve the tool box model for this context. This is the way to call
        /// the protected property for another object.
        /// </summary>
        /// <returns>The toolbox model.</returns>
        public ISilverNodeModel GetToolboxModel() {
            return ToolboxModel;
        }

        /// <summary>
        /// Creates the inspector root over the presenter once, then returns the cached instance.
        /// </summary>
        protected override ISilverNodeModel ComponentInspectorModel
        {
            get
            {
                if (componentInspectorModel == null)
                {
                    componentInspectorModel = new InspectorRootNode(this.designer.presenter);
                }
                return componentInspectorModel;
            }
        }

        protected override System.Windows.UIElement Designer {
            get {
                return this.designer;
            }
        }

        /// <summary>
        /// Collects outcome names in first-seen order, without duplicates. Names come first from
        /// components that provide outcome paths, then from outcome rule groups with a non-blank
        /// path. For example, button outcomes "Done" and "Cancel" plus a rule group "Escalate" give
        /// ["Done", "Cancel", "Escalate"]. Blank names from components are kept here; CanSave
        /// filters them out.
        /// </summary>
        public string[] OutboundScenarioNames
        {
            get
            {
                // update next outbound scenario names (enumerate all components and gather outcome names)
                List<string> next = new List<string>();

                foreach (var c in this.designer.presenter.RootContainer.EnumerateChildren())
                {
                    // check if it has exit points, add at the same time...
                    if (c is ISilverFormOutcomePathProvider)
                    {
                        var av = ((ISilverFormOutcomePathProvider)c).PossibleOutcomeNames;
                        // Components reporting no outcome names add nothing.
                        if (!ArrayUtilities.IsEmpty(av))
                        {
                            foreach (string s in av)
                            {
                                if (!next.Contains(s))
                                    next.Add(s);
                            }
                        }
                    }
                }

                // make sure we have an entry for each outcome set up in the outcome rule groups
                foreach (var cr in designer.presenter.OutcomeRuleGroups ?? new FormOutcomeRuleGroup[0])
                {
                    if (cr == null || String.IsNullOrWhiteSpace(cr.OutcomePath))
                        continue;
                    
                    // if not already there
                    if (!next.Contains(cr.OutcomePath))
                        next.Add(cr.OutcomePath);
                }

                return next.ToArray();
            }
        }

        /// <summary>
        /// Computes the data this element expects from its caller in three stages. First, postback
        /// inputs from custom rules, visibility rules and data flows are merged by name. Second,
        /// inputs of data-consuming components that pass validation are added. Last, any name that
        /// one of the form's own data flows produces is removed.
        /// </summary>
        public DecisionsFramework.Design.Flow.Mapping.DataDescription[] InputData
        {
            get
            {
                List<DecisionsFramework.Design.Flow.Mapping.DataDescription> result = new List<DecisionsFramework.Design.Flow.Mapping.DataDescription>();

                // implement this way, adding lookups as i need them...
                if (this.Surface != null)
                {
                    var surface = this.Surface;

                    // Each of the three queries flattens the per-rule input arrays and keeps only
                    // non-null POSTBACK inputs. Null rule arrays and null input lists are treated
                    // as empty.
                    var custominput = (surface.CustomRules ?? new FormCustomRule[0]).Select((r) => r.Inputs ?? new FormCustomRuleInput[0]).ExpandLists().Where((i) => i != null && i.InputType == FormCustomRuleInputType.POSTBACK).ToArray();
                    var vr = (surface.VisibilityRules ?? new FormVisibilityRule[0]).Select((v) => v.RuleInputs ?? new FormCustomRuleInput[0]).ExpandLists().Where((i) => i != null && i.InputType == FormCustomRuleInputType.POSTBACK).ToArray();
                    var dataFlowsRaw = (surface.DataFlows ?? new FormDataFlow[0]).Select((f) => f.FlowInputs ?? new FormCustomRuleInput[0]).ExpandLists().Where((i) => i != null && i.InputType == FormCustomRuleInputType.POSTBACK).ToArray();

                    var dictionary = new Dictionary<string, DataDescription>();
                    foreach (var i in custominput.Concat(vr).Concat(dataFlowsRaw))
                    {
                        if (String.IsNullOrWhiteSpace(i.InputName))
                            continue;

                        // Inputs without a name, or whose conversion returns null, contribute
                        // nothing.
                        var dataFromInput = i.GetInputForFormInput();
                        // null if not one of Known, ObjectName, or PreloadedVar
                        if (dataFromInput == null)
                            continue;

                        // check for conflicts - same name but different input parameters is an error
                        if (dictionary.ContainsKey(dataFromInput.Name))
                        {
                            // Two inputs with the same name must describe the same data, as
                            // compared by their ToString text. Matching duplicates keep the first
                            // entry; differing ones make the getter throw.
                            if (dictionary[dataFromInput.Name].ToString() != dataFromInput.ToString())
                                throw new Exception("Multiple data elements are specified in custom rules with same name but different input parameters.");
                        }
                        else
                        {
                            dictionary[dataFromInput.Name] = dataFromInput;
                        }
                    }
                    if (dictionary.Count > 0)
                        result.AddRange(dictionary.Values);
                }

                // add the inputs of data consuming components that pass validation
                foreach (var c in this.designer.presenter.RootContainer.EnumerateChildren())
                {
                    var consumer = c as IDataConsumer;
                    if (consumer == null)
                        continue;

                    var consumerInputs = consumer.InputData;
                    if (consumerInputs == null || consumerInputs.Length == 0)
                        continue;

                    foreach (var input in consumerInputs)
                    {
                        var issues = ValidationEngine.RunRulesOnObject(input);
                        // An input is accepted when validation returns no issues, or exactly one
                        // issue whose reason contains "[Not Found]". Any other issue, or two or
                        // more issues, leaves it out.
                        if (issues == null || issues.Length == 0 || (issues.Length == 1 && (issues[0].Reason ?? string.Empty).Contains("[Not Found]")))
                            result.Add(input);
                    }
                }

                // data that is produced by data flows on the form is not an input
                string[] dataFlowsData = (Surface.DataFlows ?? new FormDataFlow[0])
                    .Where((f) => f != null && f.FlowOutputs != null && f.FlowOutputs.Length > 0)
                    .Select((f) => f.FlowOutputs).ExpandLists()
                    .Where((o) => o != null && !o.Ignore && !string.IsNullOrWhiteSpace(o.FormDataName))
                    .Select((o) => o.FormDataName).ToArray();
                // For example, a flow output "Order" removes the inputs "Order" and "Order.Total"
                // but keeps "OrderId".
                result.RemoveAll((dd) => IsDataNameInList(dataFlowsData, dd.Name));

                return result.ToArray();
            }
        }

        /// <summary>
        /// Returns true on an exact match, or when an entry is a dotted prefix of the name. For
        /// example, with ["Order"], "Order.Total" matches but "OrderId" does not.
        /// </summary>
        internal static bool IsDataNameInList(IEnumerable<string> data, string dataName)
        {
            // exact match of name
            if (data.Contains(dataName))
                return true;

            // match of a top-level element of the name's hierarchy
            return data.Any((cd) => dataName.StartsWith(cd + "."));
        }

        /// <summary>
        /// Returns the surface's declared input list as it is, without the filtering applied by
        /// InputData.
        /// </summary>
        public FormInputDataDescription[] CustomInputData
        {
            get
            {
                return Surface.InputData;
            }
        }

        public FormDataFlow[] DataFlows
        {
            get
            {
                return Surface.DataFlows;
            }
        }

        /// <summary>
        /// Returns one entry per outbound scenario name, even when no data flows into it. Output
        /// data from data producers is appended under the matching exit point name, and scenarios
        /// whose exit point is not a known name are dropped. Repeated data descriptions are not
        /// merged here; Save merges them by top-level name.
        /// </summary>
        public DecisionsFramework.Design.Flow.Mapping.OutcomeScenarioData[] OutputData
        {
            get
            {
                Dictionary<string, List<DataDescription>> allNames = new Dictionary<string, List<DataDescription>>();

                var scenarios = this.OutboundScenarioNames;
                if (scenarios != null && scenarios.Length > 0)
                {
                    foreach (string s in scenarios)
                    {
                        if (!allNames.ContainsKey(s))
                            allNames.Add(s, new List<DataDescription>());
                    }
                }

                // go through NEXT names and add the output datas from scenarios
                foreach (var c in this.designer.presenter.RootContainer.EnumerateChildren())
                {
                    OutcomeScenarioData[] scens = null;

                    if (c is IDataProducer)
                    {
                        scens = ((IDataProducer)c).OutcomeScenarios;
                    }
                    if (scens == null || scens.Length == 0)
                        continue;

                    // add out
                    foreach (var scen in scens)
                    {
                        if (!allNames.ContainsKey(scen.ExitPointName))
                            continue;
                        allNames[scen.ExitPointName].AddRange(scen.OutputData);
                    }
                }

                // convert to results
                return allNames.Select(kvp => new OutcomeScenarioData(kvp.Key, kvp.Value.ToArray())).ToArray();
            }
        }

        /// <summary>
        /// Built from the kind, for example "page designer" or "endform designer".
        /// </summary>
        public string WindowId
        {
            get { return string.Format("{0} designer", elementType); }
        }

        /// <summary>
        /// On disposal, disposes the zoom window and detaches the presenter-grid and presenter
        /// handlers. It then cleans up the presenter and drops the content reference before base
        /// disposal.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.zoom != null)
                {
                    this.zoom.Dispose();
                    this.zoom = null;
                }

                if (designer != null)
                {
                    if (designer.PresenterGrid != null)
                    {
                        // RemoveHandler is given a new delegate, but delegates compare by target
                        // and method, so it matches the one added in the constructor.
                        designer.PresenterGrid.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown));
                        designer.PresenterGrid.MouseLeftButtonUp -= OnMouseLeftButtonUp;
                        designer.PresenterGrid.MouseMove -= OnMouseMove;
                    }

                    if (designer.Presenter != null)
                    {
                        designer.Presenter.ComponentAdded -= OnComponentAdded;
                        designer.Presenter.ComponentSelected -= OnComponentAdorned;
                        designer.Presenter.ComponentRemoved -= OnComponentRemoved;
                        designer.Presenter.Cleanup();
                    }
                    designer = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the registration id straight from the parameters, so it is empty for an element
        /// that has never been saved.
        /// </summary>
        internal string FormId
        {
            get { return this.GetParameter("registrationId", string.Empty); }
        }

        /// <summary>
        /// Called by a child component to inform this designer that an outcome name has been changed. If this occurs
        /// we have to search all the required/optional components and make sure that those data descriptions are updated
        /// to new outcome name (path.name).
        /// </summary>
        /// <param name="oldName">the old outcome path.name.</param>
        /// <param name="newName">the new outcome path.name.</param>
        public void OutcomeNameChanged(string oldName, string newName)
        {
            // Nothing to rename when the names are equal.
            if (oldName == newName)
                return;
            foreach (var c in this.designer.presenter.RootContainer.EnumerateChildren())
            {
                var producer = c as ISilverFormDataProducer;
                if (producer != null)
                {
                    // Changes the arrays in place, replacing only the first occurrence. The
                    // optional list is searched only when the name is not in the required list.
                    // For example, with required ["A.x"] and optional ["A.x"], renaming "A.x"
                    // changes only the required entry.
                    int index = Array.IndexOf(producer.RequiredOnOutputs ?? new string[0], oldName);
                    if (index != -1)
                        producer.RequiredOnOutputs[index] = newName;
                    else
                    {
                        index = Array.IndexOf(producer.OptionalOnOutputs ?? new string[0], oldName);
                        if(index != -1)
                            producer.OptionalOnOutputs[index] = newName;
                    }
                }
            }
        }

        #region SEARCH VALIDATION
        /// <summary>
        /// Selecting a component validation entry adorns that component, which in turn syncs the
        /// inspector and the editor.
        /// </summary>
        protected override void OnValidationSourceSelected(IValidationWatcherSource source)
        {
            if (source is ComponentValidationWatcher)
            {
                this.designer.presenter.SetAdornedChild(((ComponentValidationWatcher)source).Component);
            }
        }

        /// <summary>
        /// After the base refresh, the presenter's watcher also re-runs validation on the
        /// components.
        /// </summary>
        protected override void OnRefreshValidationButtonClick()
        {
            base.OnRefreshValidationButtonClick();
            this.designer.presenter.validationWatcher.RefreshValidation();
        }
        #endregion

        #region SEARCH TOOLBOX
        protected override bool CanSearchToolbox {
            get { return true; }
        }

        /// <summary>
        /// Search results are limited to the kind's element type. For example, "form" parses to the
        /// ElementType value named FormElement.
        /// </summary>
        protected override ISilverNodeModel GetSearchModel(string searchString) {
            ElementType componentType = (ElementType)Enum.Parse(typeof(ElementType), string.Format("{0}Element", this.elementType), true);
            return new FormToolboxSearchNode(searchString, componentType);
        }
        #endregion

        public ISilverFormComponent SelectedComponent
        {
            get { return Surface.GetAdornedChild(); }
        }

        /// <summary>
        /// Quick-add behaviour is supplied by the handler, so there is none without a handler.
        /// </summary>
        public IFormQuickAddHandler QuickAddHandler
        {
            get { return handler == null ? null : handler.QuickAddHandler; }
        }

        #region Toolbar

        /// <summary>
        /// Adds save, checkpoint and close buttons as permitted, then Preview, Print Preview for
        /// pages only, and Tab Editor, with separators between the groups.
        /// </summary>
        protected override void CreateToolbar(Panel toolbar)
        {
            base.CreateToolbar(toolbar);
            
            if (toolbar == null)
                return;
            
            if (canSave)
            {
                toolbar.Children.Add(btnSave = CreateButton(string.Format("Save {0}", StringUtils.CapitalizeString(StringUtils.SplitCamelCaseString(elementType))), string.Empty, DefaultSaveButtonClickHandler));
                // TryGetValue sets the field to null on a miss, and the explicit assignment makes
                // that clear. This is the only place the field is filled.
                if (!this.parameters.TryGetValue("registrationId", out this.registrationId))
                    this.registrationId = null;
                // An element with no registration id cannot be saved from here, so its Save button
                // stays disabled. Only a saveable button is tied to the busy state.
                if (string.IsNullOrEmpty(registrationId)) {
                    btnSave.IsEnabled = false;
                }
                else
                    BindBusyStateToButton(btnSave);
                toolbar.Children.Add(btnCreateCheckPoint = CreateButton("Create Checkpoint", string.Empty, DefaultSaveBackupButtonClickHandler));
                BindBusyStateToButton(btnCreateCheckPoint);
            }

            if (canClose)
            {
                toolbar.Children.Add(btnCloseDesigner = CreateButton(string.Format("Close {0}", StringUtils.CapitalizeString(StringUtils.SplitCamelCaseString(elementType))), string.Empty, CloseWindowButtonClickHandler));
                BindBusyStateToButton(btnCloseDesigner);
            }

            if (canSave || canClose)
                toolbar.Children.Add(CreateButtonSeparator());

            // Preview is always available. It serializes the current, possibly unsaved, designer
            // content instead of reading the stored copy.
            toolbar.Children.Add(CreateButton("Preview", string.Format("Preview {0}...", StringUtils.CapitalizeString(StringUtils.SplitCamelCaseString(elementType))), OnPreviewButtonClick));

            if (GetElementType() == ElementType.Page)
                toolbar.Children.Add(CreateButton("Print Preview", string.Empty, OnPrintPreviewButtonClick));

            toolbar.Children.Add(CreateButtonSeparator());

            toolbar.Children.Add(CreateButton("Tab Editor", string.Empty, new RoutedEventHandler(OnTabEditorButtonClick)));
            
            toolbar.Children.Add(CreateButtonSeparator());
        }

        #region Static Toolbar methods

        /// <summary>
        /// The label is applied as a translation key, not as plain text. The toolTip argument is
        /// ignored here, and a null click handler leaves the button without a handler.
        /// </summary>
        public static Button CreateButton(string content, string toolTip, RoutedEventHandler clickHandler)
        {
            Button button = new Button();
            button.SetStyleKey("DesignerHeaderButton");
            button.VerticalAlignment = VerticalAlignment.Center;
            button.SetTranslationKey(content);
            if (clickHandler != null)
                button.Click += clickHandler;
            return button;
        }

        /// <summary>
        /// Draws a dotted vertical divider 1 pixel wide and 11 high, with 5-pixel side margins. The
        /// half-pixel offsets place the 1-pixel stroke on pixel centres so it renders sharply, and
        /// the dash array of 1 and 1 alternates drawn and blank pixels.
        /// </summary>
        public static FrameworkElement CreateButtonSeparator()
        {
            Canvas canvas = new Canvas();
            canvas.Margin = new System.Windows.Thickness(5, 0, 5, 0);
            canvas.Width = 1;
            canvas.Height = 11;
            System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();
            canvas.Children.Add(line);
            line.SetValue(Canvas.TopProperty, 0.5);
            line.SetValue(Canvas.LeftProperty, 0.5);
            line.X1 = line.X2 = 0;
            line.Y1 = -1;
            line.Y2 = 10;
            line.Opacity = 0.5;
            line.StrokeDashArray = new System.Windows.Media.DoubleCollection();
            line.StrokeDashArray.Add(1);
            line.StrokeDashArray.Add(1);
            line.StrokeDashOffset = 0.5;
            line.SetStyleKey("HeaderItemsSeparator");
            return canvas;
        }

        #endregion

        public override string SaveDialogTitle {
            get { return string.Format("Save {0}", StringUtils.CapitalizeString(StringUtils.SplitCamelCaseString(elementType))); }
        }

        /// <summary>
        /// Only forms are checked; every other kind can always be saved. Outcome names are counted
        /// after removing blanks and duplicates.
        /// </summary>
        protected override bool CanSave() {
            if (GetElementType() == ElementType.Form)
            {
                string[] outcomeNames = (OutboundScenarioNames ?? new string[0]).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().ToArray();
                string mode = this.outcomeValidation;
                // For example, in ADD_DEFAULT mode with no outcomes, a root container that can add
                // outcomes gets "Done", and the names are recalculated. The mode stays
                // ADD_DEFAULT, so the REQUIRED check below never blocks in this mode.
                if (mode == OUTCOMES_VALIDATION_ADD_DEFAULT && ArrayUtilities.IsEmpty(outcomeNames))
                {
                    if (this.Surface.RootContainer is ICanAddDefaultOutcome)
                    {
                        ((ICanAddDefaultOutcome)this.Surface.RootContainer).AddOutcome("Done");
                        mode = this.outcomeValidation;
                    }
                    // update out outcomeNames
                    outcomeNames = (OutboundScenarioNames ?? new string[0]).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().ToArray();
                }
                // In REQUIRED mode, a form with no non-blank outcome cannot be saved. The user
                // sees a warning and the save is refused.
                if (mode == OUTCOMES_VALIDATION_REQUIRED && ArrayUtilities.IsEmpty(outcomeNames))
                {
                    MessageDialog.Show("Save Form", "You cannot save this form without an outcome path.", MessageDialogButton.OK, MessageDialogIcon.Warning, null);
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Stores the current design as a new history revision of the existing registration. If
        /// called on the UI thread, it requeues itself on a worker and returns; the worker then
        /// gathers the data and performs the save.
        /// </summary>
        protected override void Save(bool isUserAction, string comment, Action afterSave)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                // The same three arguments are passed to the worker, so afterSave still runs once
                // the save finishes.
                AppendWorker(new FlowDesignerTypedSlave<bool, string, Action>("saving", Save, isUserAction, comment, afterSave));
                return;
            }

            try
            {
                // The busy flag is cleared in the finally block, so a failed save does not leave
                // the buttons disabled.
                this.SetIsBusy(true);                

                // serialize and save
                var storage = (Storage<byte[][], DataDescription[], OutcomeScenarioData[]>)null;

                // Serialization and the input and output computation touch UI objects, so they run
                // on the UI thread. The blocking Send ensures storage is filled before the next
                // line reads it.
                SilverDispatcher.Send(() => {
                    storage = GetSerializedDesigner();
                });

                var client = new ConfigurationStorageServiceClient();

                // The registration is reloaded on every save, using the id captured when the
                // toolbar was built.
                var registration = client.GetByID(SilverServices.Context, this.registrationId);
                
                // Get the background ID if there is one.
                ElementRegistration bgElementReg = null;
                // The background id is checked by loading its registration. A lookup that throws
                // is swallowed, leaving BackgroundElementID unchanged and skipping the
                // background's inputs.
                if (!string.IsNullOrWhiteSpace(Surface.FormBackgroundId))
                {
                    try
                    {
                        bgElementReg = client.GetByID(SilverServices.Context, Surface.FormBackgroundId);
                        if (bgElementReg != null)
                            registration.BackgroundElementID = Surface.FormBackgroundId;
                    }
                    catch {
                        bgElementReg = null;
                    }
                }

                // Declared inputs come first. Entries without a type id, or that yield no
                // description, are skipped.
                List<DataDescription> inputData = new List<DataDescription>();
                foreach (var data in this.Surface.InputData ?? new FormInputDataDescription[0])
                {
                    if (data == null || string.IsNullOrWhiteSpace(data.TypeId))
                        continue;

                    DataDescription newData = data.GetDataDescription(); // we copy
                    if (newData == null)
                        continue;
                    inputData.Add(newData);
                }

                if (bgElementReg != null && bgElementReg.InputData != null && bgElementReg.InputData.Length > 0)
                {
                    // if we have a background, add its inputs too
                    inputData.AddRange(bgElementReg.InputData);
                }

                // Computed inputs are appended only when their top-level name is not already
                // listed. For example, "Customer.Name" is skipped when "Customer" is present;
                // otherwise it is added under its full dotted name.
                if (storage.Second != null && storage.Second.Length > 0)
                {
                    foreach (var data in storage.Second)
                    {
                        if (data == null || data.Type == null || string.IsNullOrWhiteSpace(data.Name))
                            continue;
                        string key = data.Name;
                        if (key.Contains('.'))
                            key = key.Substring(0, key.IndexOf('.'));
                        // already added?
                        if (inputData.Any(i => i.Name == key))
                            continue;
                        // add with that name
                        inputData.Add(data);
                    }
                }

                registration.InputData = inputData.ToArray();
                List<OutcomeScenarioData> outcomeData = new List<OutcomeScenarioData>();
                // Each outcome's output data is rebuilt from scratch. It starts with declared
                // inputs that list this exit point among their OutputScenarios, then adds the
                // scenario's own outputs, with the same top-level-name rule used for inputs.
                if (storage.Third != null && storage.Third.Length > 0)
                {
                    foreach (var data in storage.Third)
                    {
                        if (data == null)
                            continue;
                        // generate a dynamic set for this outcome

                        // get all the next items that will flow into this outcome
                        List<DataDescription> dynamicOutcome = new List<DataDescription>();
                        foreach (var input in this.Surface.InputData ?? new FormInputDataDescription[0])
                        {
                            if (input == null || string.IsNullOrWhiteSpace(input.TypeId))
                                continue;
                            if (!(input.OutputScenarios ?? new string[0]).Contains(data.ExitPointName))
                                continue;
                            dynamicOutcome.Add(input.GetDataDescription());
                        }
                        // also include other data which is updated during execution of component like rss/register
                        if (data.OutputData != null && data.OutputData.Length > 0)
                        {
                            foreach (var input in data.OutputData)
                            {
                                if (input == null || input.Type == null || string.IsNullOrWhiteSpace(input.Name))
                                    continue;
                                string key = input.Name;
                                if (key.Contains('.'))
                                    key = key.Substring(0, key.IndexOf('.'));
                                // already added?
                                if (dynamicOutcome.Any(dd => dd.Name == key))
                                    continue;
                                // add with that name
                                dynamicOutcome.Add(input);
                            }
                        }

                        // actually set the output data...
                        data.OutputData = dynamicOutcome.ToArray();
                        // The modified scenario object itself is stored, so its OutputData now
                        // holds the merged list.
                        outcomeData.Add(data);
                    }
                }
                registration.OutcomeData = outcomeData.ToArray();
                // ElementType.None serves as a flag among the attributes. It is always removed
                // first and then added back only when the presenter reports a Fatal validation
                // issue, so saving a valid design clears the flag.
                var attributes = new List<ElementType>(registration.ElementAttribute ?? new ElementType[0]);
                attributes.Remove(ElementType.None);
                SilverDispatcher.Send(() =>
                {
                    // check if the page has any components failed validation
                    var issues = designer.presenter
                        .GetValidationIssues() ?? new ValidationIssue[0];
                    if (issues.Any(issue => issue.Level == BreakLevel.Fatal))
                        attributes.Add(ElementType.None);
                });
                registration.ElementAttribute = attributes.ToArray();
                // The three byte arrays come from GetSerializedDesigner in this order: the
                // serialized presenter, the buffer from GetPreviewAndThumbnail, and the thumbnail.
                client.SaveWithHistory(SilverServices.Context, registration, storage.First[0], storage.First[1], storage.First[2]);
                // make sure any element usages are saved
                var usageList = new List<DecisionsFramework.Design.ElementUsageData>();
                // Usages are gathered on the UI thread from the surface and from every component
                // implementing IElementLinkProvider, then stored against this registration.
                SilverDispatcher.Send((Action<List<DecisionsFramework.Design.ElementUsageData>>)((list) =>
                {
                    foreach (var usage in (this.Surface.GetElementUsages() ?? new DecisionsFramework.Design.ElementUsageData[0]))
                        list.Add(usage);
                    foreach (var child in this.Surface.GetComponents().OfType<DecisionsFramework.Design.IElementLinkProvider>())
                        foreach (var usage in (child.GetElementUsages() ?? new DecisionsFramework.Design.ElementUsageData[0]))
                            list.Add(usage);
                }), usageList);
                client.StoreElementUsageDatas(SilverServices.Context, registration.ComponentRegistrationId, usageList.ToArray());
                // CompleteSave receives the callback, which is how print preview runs after its
                // save.
                CompleteSave(registration.ComponentRegistrationId, comment, afterSave);
                NorbeTix.UI.Core.ClientEventsHandler.GetNow();
            }
            catch (Exception ex)
            {
                // Any failure, including one from the InputData name conflict check, is shown to
                // the user and reported through SaveFailed instead of propagating.
                SilverErrorPopup.ShowExeption(ex);
                this.SaveFailed();
            }
            finally
            {
                this.SetIsBusy(false);
            }
        }

        #region PrintingPreview

        /// <summary>
        /// Saves first, as a non-user save with a fixed comment, and opens the print dialog from
        /// the after-save callback, so the dialog works with the stored element.
        /// </summary>
        private void OnPrintPreviewButtonClick(object sender, RoutedEventArgs e)
        {
            this.Save(false, "saving for print preview", ShowPrintPreviewDialog);
        }

        /// <summary>
        /// Print preview needs the folder and registration ids, so it does nothing before
        /// DesignerInformation exists.
        /// </summary>
        private void ShowPrintPreviewDialog()
        {
            if (this.DesignerInformation == null)
                return;

            LocalServicesHelper.DesignerService.ShowPrintDialog(DesignerInformation.FolderId, DesignerInformation.ElementRegistrationId);
        }

        #endregion

        private void OnPreviewButtonClick(object sender, RoutedEventArgs e)
        {
            // Pages and all other kinds use different preview windows. Each call serializes the
            // whole designer, including InputData and OutputData, before taking the first array.
            if (elementType == "page")
                LocalServicesHelper.DesignerService.ShowPagePreview(GetSerializedDesigner().First[0], registrationId, WindowTitle);
            else
                LocalServicesHelper.DesignerService.ShowFormPreview(GetSerializedDesigner().First[0], registrationId, WindowTitle);
        }

        /// <summary>
        /// Renders the presenter grid to produce the buffer and thumbnail, then packs three byte
        /// arrays with the computed input and output data. This must run on the UI thread.
        /// </summary>
        private Storage<byte[][], DataDescription[], OutcomeScenarioData[]> GetSerializedDesigner()
        {
            byte[] buffer;
            byte[] thumb;
            GetPreviewAndThumbnail(designer.presenterGrid, out thumb, out buffer, designer.presenter);

            return new Storage<byte[][], DataDescription[], OutcomeScenarioData[]>(
                new byte[][] { ObjectGraphSerializer.Serialize(designer.presenter), buffer, thumb },
                InputData, 
                OutputData);
        }

        /// <summary>
        /// Runs on the UI thread through Send from Initialize.
        /// </summary>
        private void Deserialize(byte[] buffer)
        {
            // anything that modifies UI must be called by SilverDispatcher-ed design thread.
            this.designer.presenter.Deserialie(buffer);
            // after we expanded properties, we get additional entries in DIRTY state,
            // so we reset it here after all is loaded...
            this.IsDirty = false;
        }

        #endregion

        #region Tab Editor

        public bool IsInTabEditMode
        {
            get { return this.controller != null; }
        }

        /// <summary>
        /// Acts as a toggle. A second click disposes the controller and leaves tab mode. The first
        /// click creates a controller on the "TABS_LAYER" adorner layer and selects the surface,
        /// clearing any adorned component.
        /// </summary>
        private void OnTabEditorButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.controller != null)
            {
                this.controller.Dispose();
                this.controller = null;
            }
            else
            {
                TabEditorController controller = new TabEditorController(this.Surface, GetAdornerLayer("TABS_LAYER"));
                this.SelectSurface();
                this.controller = controller;
            }
        }

        #endregion

        #region Drag 'n Drop
        /// <summary>
        /// Half the dragged element's rendered size, so the element is centred under the pointer.
        /// The same offset is reused for the drop.
        /// </summary>
        private Point lastToolboxDragOffset = new Point(0, 0);
        
        /// <summary>
        /// Returns no drag view, so nothing can be dragged, for non-form toolbox nodes or while tab
        /// editing. The handler's pre-processor may replace the created component. An exception
        /// from it is ignored and the original element is kept, and a replacement that is not a
        /// FrameworkElement is also ignored.
        /// </summary>
        protected override FrameworkElement CreateToolboxNodeDragView(ISilverNodeModel nodeModel)
        {
            if (!(nodeModel is ISilverFormToolboxNode))
                return null;

            if (this.IsInTabEditMode)
                return null;

            FrameworkElement element = ((ISilverFormToolboxNode)nodeModel).CreateElement(this);
            if (element is ISilverFormComponent && handler != null && handler.ComponentPreProcessor != null)
            {
                try
                {
                    ISilverFormComponent component = handler.ComponentPreProcessor((ISilverFormComponent)element);
                    if (component is FrameworkElement)
                        element = (FrameworkElement)component;
                }
                catch
                {
                }
            }

            return element;
        }

        /// <summary>
        /// Recomputes the centring offset on every move and shows where the component would land
        /// under the pointer.
        /// </summary>
        protected override void OnToolboxNodeDragMove(FrameworkElement dragElement, Point dragLocation)
        {
            if (dragElement is ISilverFormComponent)
            {
                this.lastToolboxDragOffset = new Point(dragElement.RenderSize.Width / 2, dragElement.RenderSize.Height / 2);
                designer.presenter.ShowHoverFeedback((ISilverFormComponent)dragElement, new GlobalPoint(this, dragLocation), this.lastToolboxDragOffset);
            }
        }

        /// <summary>
        /// Called when dragging a toolbox node inside the designer ends. Performs some cleanup and allows subclasses
        /// a time to add the dragged component to a container if needed.
        /// </summary>
        /// <param name="dragElement">The dragged element.</param>
        /// <param name="nodeModel">The context of the draged node/element.</param>
        /// <param name="dragLocation">The position of the drag view in designer coordinates.</param>
        protected override void OnToolboxNodeDragEnd(FrameworkElement dragElement, ISilverNodeModel nodeModel, Point dragLocation)
        {
            //Drop Toolbox component onto a form container
            if (dragElement is ISilverFormComponent)
            {
                // The component is added only when a container lies under the drop point and
                // ShowHoverFeedback accepts the position. It is then adorned. Hover feedback is
                // hidden whatever happens.
                GlobalPoint location = new GlobalPoint(this, dragLocation);
                ISilverFormContainer container = designer.presenter.GetContainer(location);
                if (container != null && designer.presenter.ShowHoverFeedback((ISilverFormComponent)dragElement, new GlobalPoint(this, dragLocation), this.lastToolboxDragOffset))
                {
                    ISilverFormComponent component = (ISilverFormComponent)dragElement;
                    container.AddChild(component, location, this.lastToolboxDragOffset);
                    designer.presenter.SetAdornedChild(component);
                }
            }

            designer.presenter.HideHoverFeedback();
        }
        #endregion

        /// <summary>
        /// The presenter is the design surface; most selection and feedback calls go through this
        /// property.
        /// </summary>
        internal DesignSurface Surface
        {
            get { return designer.Presenter; }
        }

        #region Drag Moves

        /// <summary>
        /// Drag state. StartComponentDrag sets the pointer location, offset and source. moveStarted
        /// turns true on the first move, and feedbackOnInitialLocation is true while feedback is
        /// drawn at the starting spot. OnMouseLeftButtonUp clears all of them.
        /// </summary>
        private bool moveStarted = false;
        private bool feedbackOnInitialLocation = false;

        private GlobalPoint mouseDownLocation = null;
        private Point? mouseDownOffset = null;
        private ISilverFormComponent mouseDownSource = null;
        private ISilverFormContainer mouseDownContainer = null;

        /// <summary>
        /// Starts a possible drag of the component under the pointer. Presses on scroll bars, the
        /// resize thumb, drag handles and marked elements are left alone, so those controls keep
        /// working.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // If we're over a scroll bar, don't want to capture or start moving a component.
            if (e.OriginalSource is DependencyObject
                && ((e.OriginalSource as DependencyObject).GetVisualAncestors().FirstOrDefault(d => d is ScrollBar) != null
                || (e.OriginalSource as DependencyObject).GetVisualAncestors().FirstOrDefault(d => d == designer.resizeThumb) != null
                || e.OriginalSource is DragHandle || (e.OriginalSource as DependencyObject).GetVisualAncestors().FirstOrDefault(d => d is DragHandle) != null
                || IsMarkedToBeIgnored(e.OriginalSource)))
                return;

            // find component under here
            var component = Surface.GetComponent((GlobalPoint)e);

            // Clicking empty space changes nothing: it starts no drag and captures nothing.
            if (component == null)
                return;

            // A press on a tab header of a tab container still selects it but blocks movement
            // until the button is released. This lets the header switch tabs without dragging the
            // container.
            if(component is SilverTabContainer && (e.OriginalSource as DependencyObject).GetVisualAncestors().FirstOrDefault(d => d is TabItem) != null)
            {
                moveAllowed = false;
            }

            StartComponentDrag(component, ((GlobalPoint)e).GetPointOnElement(this));
            e.Handled = true;
        }

        /// <summary>
        /// Walks up the visual tree from the event source and returns true as soon as any
        /// FrameworkElement's Tag is IGNORE_ME_TAG.
        /// </summary>
        private bool IsMarkedToBeIgnored(object source)
        {
            if (!(source is DependencyObject))
                return false;
            DependencyObject dependency = (DependencyObject)source;
            while (dependency != null)
            {
                if (dependency is FrameworkElement && ((FrameworkElement)dependency).Tag == IGNORE_ME_TAG)
                    return true;
                dependency = VisualTreeHelper.GetParent(dependency);
            }
            return false;
        }

        /// <summary>
        /// Records the pressed component, captures the mouse on the presenter grid and stores where
        /// inside the element the press happened. For example, a press at (20, 8) inside the
        /// element gives an offset of (21, 9). A source that is not a FrameworkElement is recorded
        /// but captures nothing.
        /// </summary>
        internal void StartComponentDrag(ISilverFormComponent source, GlobalPoint location)
        {
            mouseDownSource = source;

            // Try to grab the FrameworkElement. This is just the wrapper (may not have been drawn yet).
            FrameworkElement element = source as FrameworkElement;
            if (element == null)
                return;

            bool didCapture = this.designer.PresenterGrid.CaptureMouse();

            // get location of the capture points...
            this.mouseDownLocation = location;
            System.Windows.Point screenPoint = location.GetPoint(element);
            this.mouseDownOffset = new Point(screenPoint.X + 1, screenPoint.Y + 1);
            this.moveStarted = false;
        }

        /// <summary>
        /// Null means moves are allowed, and false blocks them. OnMouseLeftButtonUp resets it to
        /// null on every release.
        /// </summary>
        private bool? moveAllowed = null;
        /// <summary>
        /// On the first move after a press, takes the component out of its container and floats it
        /// on the root panel. Every move then positions it with a translation and shows where it
        /// would land.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            //Did we click on a component before trying to move?
            if (this.mouseDownLocation == null || moveAllowed == false)
                return;

            ISilverFormComponent component = this.mouseDownSource;
            // The root container is never moved, although pressing it still ends in selection on
            // release.
            if (component == null || component == this.Surface.RootContainer)
                return;
               
            FrameworkElement element = component as FrameworkElement;
            if (element == null)
                return;

            if (!moveStarted) // initial capture
            {
                //starting to drag, add to a panel at the correct location
                moveStarted = true;
                feedbackOnInitialLocation = false;

                this.Surface.SetAdornedChild(null);

                // The original container is remembered so the component can be put back if the
                // drop finds no target.
                this.mouseDownContainer = component.Container;

                // clear layout (this is important so the element is in right position on first move)
                component.Container.RemoveChild(component);

                // show the component on the root panel while it is moved
                Panel rootPanel = this.RootPanel;
                // A missing root panel leaves the element detached during the move; the
                // translation below is still applied.
                if (rootPanel != null)
                {
                    // don't assume root panel as canvas...
                    rootPanel.Children.Add(element);

                    // Need to do this so that the element will get the full dimension of the surface
                    if (rootPanel is System.Windows.Controls.Grid)
                    {
                        // Spanning every row and column gives the floating element the full
                        // surface to move over, whatever grid cell it would otherwise fall into.
                        System.Windows.Controls.Grid grid = (System.Windows.Controls.Grid)rootPanel;
                        
                        System.Windows.Controls.Grid.SetColumnSpan(element, grid.ColumnDefinitions.Count);
                        System.Windows.Controls.Grid.SetRowSpan(element, grid.RowDefinitions.Count);
                    }
                }
                    
                // Top-left alignment makes the translation below measure from the panel's corner.
                element.HorizontalAlignment = HorizontalAlignment.Left;
                element.VerticalAlignment = VerticalAlignment.Top;
            }

            //update location
            Point thisPoint = e.GetPosition(RootPanel);
            // The element is shifted so the pressed point stays under the cursor. For example,
            // with the pointer at (120, 60) and an offset of (21, 9), the translation is (99, 51).
            element.RenderTransform = new TranslateTransform()
            {
                X = thisPoint.X - this.mouseDownOffset.Value.X,
                Y = thisPoint.Y - this.mouseDownOffset.Value.Y
            };

            // hoverFeedback
            if (!this.Surface.ShowHoverFeedback(component, (GlobalPoint)e, this.mouseDownOffset ?? new Point(0, 0)))
            {
                // fall back to starting location (so can revert the move)
                feedbackOnInitialLocation = true;
                // When no container accepts the current position, feedback is drawn at the
                // starting position in the original container, and the flag records this. Once a
                // target accepts again, that feedback is hidden and the flag cleared.
                this.mouseDownContainer.ShowHoverFeedback(this.mouseDownSource, this.mouseDownLocation, this.mouseDownOffset ?? new Point(0, 0));
            }
            else if (feedbackOnInitialLocation)
            {
                this.mouseDownContainer.HideHoverFeedback();
                this.feedbackOnInitialLocation = false;
            }
        }

        /// <summary>
        /// Ends a press, drag or plain click. A drag is dropped into the container under the
        /// pointer, or back into its starting container when feedback was showing there. Every
        /// outcome clears the drag state and adorns the component, which is how a plain click
        /// selects.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //Stop the moving state completely
            this.moveAllowed = null;

            // A release without a matching press on a component only resets the move restriction.
            if (this.mouseDownLocation == null)
                return;

            ISilverFormComponent component = this.mouseDownSource;
            if (component == null)
                return;

            // Capture is released before any re-parenting, so the grid stops receiving pointer
            // events for this gesture.
            this.designer.PresenterGrid.ReleaseMouseCapture();
            if (moveStarted)
            {
                FrameworkElement element = component as FrameworkElement;
                if (element == null)
                    return;

                element.RenderTransform = null;
                this.Surface.SetAdornedChild(null);

                GlobalPoint location = ((GlobalPoint)e).GetPointOnElement(this);

                // determine target container
                ISilverFormContainer container = null;

                // if we never showed feedback (since we were outside), snap to original
                if (this.feedbackOnInitialLocation)
                {
                    // Falling back to the original container also restores the original press
                    // location, so the component returns to where it started.
                    container = this.mouseDownContainer;
                    location = this.mouseDownLocation;
                    this.mouseDownContainer.HideHoverFeedback();
                }
                else
                {
                    container = this.Surface.GetContainer(location);
                    this.Surface.HideHoverFeedback();
                }

                // remove from temp panel
                Panel rootPanel = this.RootPanel;
                // The floating copy is taken off the root panel before it is added to its target
                // container.
                if (rootPanel != null && rootPanel.Children.Contains(element))
                {
                    rootPanel.Children.Remove(element);
                }

                // The same offset used while dragging positions the component in its new
                // container.
                if (container != null)
                {
                    container.AddChild(component, location, this.mouseDownOffset.Value);
                }
            }

            // Clearing the press location makes later moves without a new press do nothing.
            mouseDownLocation = null;
            mouseDownContainer = null;
            mouseDownOffset = null;
            mouseDownSource = null;

            moveStarted = false;
            feedbackOnInitialLocation = false;

            // Adorning runs for both clicks and drags, which syncs the inspector and editor
            // through OnComponentAdorned.
            Surface.SetAdornedChild(component);
            e.Handled = true;
        }

        #endregion

        #region Context Menu

        /// <summary>
        /// Root-visual position of the last right-button press over a component. It is null when
        /// the press missed every component or after the release consumed it.
        /// </summary>
        private GlobalPoint mouseRightButtonLocation = null;

        /// <summary>
        /// Remembers the press only when it lands on a component, and marks it handled so the
        /// right-click is not passed on further.
        /// </summary>
        private void OnPresenterMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Surface.GetComponent((GlobalPoint)e) != null)
            {
                this.mouseRightButtonLocation = ((GlobalPoint)e).GetRootVisualPoint();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens the actions menu only when the button is released at exactly the point where it
        /// was pressed. Any pointer movement in between, or a press that missed every component,
        /// shows nothing.
        /// </summary>
        private void OnPresenterMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // If we dragged the mouse, just ignore the request. Only allow right clicks without drag (select only).
            if (this.mouseRightButtonLocation == null)
                return;
            Point lastPoint = this.mouseRightButtonLocation.GetPoint(this);
            this.mouseRightButtonLocation = null;
            Point currentPoint = e.GetPosition(this);
            if (lastPoint.X != currentPoint.X || lastPoint.Y != currentPoint.Y)
                return;

            // Show context menu for component.
            ISilverFormComponent component = Surface.GetComponent((GlobalPoint)e);
            if (component == null)
                return;
            ShowComponentContextMenu(component, (GlobalPoint)e);

            e.Handled = true;
        }

        /// <summary>
        /// Hands the adornment to a separate thread, which then marshals it onto the UI thread with
        /// Send. Adorning then runs the usual OnComponentAdorned sync.
        /// </summary>
        public void SelectComponent(ISilverFormComponent component)
        {
            DecisionsFramework.SL.SilverDispatcher.StartSafeThread(() =>
            {
                DecisionsFramework.SL.SilverDispatcher.Send(Surface.SetAdornedChild, component);
            });
        }

        #endregion
    }
}
