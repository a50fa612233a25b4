/*
 * Loads a saved form, page or control and shows it read-only in preview mode. Constructors store
 * the element type and a parameter dictionary. Initialize then gets the bytes (supplied raw data
 * first, otherwise the local page cache), works out the folder id, merges that folder's data into
 * the parameters and hands off to InitializeComponents. On the UI thread, InitializeComponents
 * deserializes into this same instance, initializes components and subscribes to folder bus
 * messages, which go to folder-aware children of the root. The static helpers fetch versioned
 * registrations or configuration data over HTTP and block the caller until the download's callback
 * fires.
 */
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Workers;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using Welnotec.Core;
using NorbeTix.UI.Themes;
using System.IO;
using System.Xml.Linq;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms
{
    [TemplatePart(Name="rootPanel", Type=typeof(Panel))]
    public partial class PreviewSurface : SilverFormSurfaceBase, ISilverContext, IAdornerLayerProvider, IProvider<PageContext>, IPersistPopupSize
    {
        private static DecisionsFramework.Log logger = SilverLog.CreateLog("PreviewSurface");

        /// <summary>
        /// Kept in step with RootContainer, which moves the container's Surface back-reference;
        /// null until deserialization assigns a root.
        /// </summary>
        private ISilverFormContainer root;
        /// <summary>
        /// Used in three different ways: parsed case-insensitively by GetElementType, compared
        /// exactly to "page" in InitializeComponents, and shown as text in WindowId.
        /// </summary>
        private string elementType;
        /// <summary>
        /// Created only in ReadComplete, when the root asks for a minimum width or height;
        /// otherwise the root is the direct Content.
        /// </summary>
        private ScrollViewer scrollViewer;

        /// <summary>
        /// When true, Read sizes this surface to the width and height stored with the designed
        /// form.
        /// </summary>
        internal bool SetSizeToDesignedSize { get; set; }
        
        /// <summary>
        /// Shared by several methods: GetData reads "registrationId" and "registrationTimeStamp",
        /// Initialize adds folder data to it, and GetPageContext copies it into the page context.
        /// </summary>
        private readonly IDictionary<string, object> parameters;
        public IDictionary<string, object> Parameters { get { return parameters; } }

        /// <summary>
        /// Passes an empty dictionary, so after chaining, "registrationId" is the only parameter.
        /// </summary>
        public PreviewSurface(string elementType, byte[] data, string registrationId)
            : this(elementType, data, registrationId, new Dictionary<string, string>())
        {
        }

        /// <summary>
        /// The chained constructor runs first and copies the caller's dictionary; the assignment
        /// below then replaces any "registrationId" the caller passed.
        /// </summary>
        public PreviewSurface(string elementType, byte[] data, string registrationId, IDictionary<string, string> parameters)
            : this(elementType, parameters)
        {
            rawData = data;
            this.parameters["registrationId"] = registrationId;
        }

        /// <summary>
        /// Copies into an object-valued dictionary, so later additions from Initialize change the
        /// copy and not the caller's dictionary.
        /// </summary>
        public PreviewSurface(string elementType, IDictionary<string, string> parameters)
            : this(elementType, CopyParameters(parameters))
        {
        }

        /// <summary>
        /// When non-empty, it takes priority over any registration lookup in GetData.
        /// </summary>
        private readonly byte[] rawData = null;
        /// <summary>
        /// Stays null until Initialize; while it is null, InvokeFolderAwareChildren skips its
        /// folder id filter.
        /// </summary>
        private DesignerInformation designerInformation = null;
        /// <summary>
        /// Set only after a successful deserialization, so a failed load keeps the previous value.
        /// </summary>
        private byte[] lastLoadedData = null;

        public PreviewSurface(string elementType, IDictionary<string, object> parameters)
        {
            this.InitializeComponent();
            this.parameters = parameters;

            this.elementType = elementType;
            // The surface starts empty; a root appears only when deserialization assigns
            // RootContainer.
            Content = null;
            root = null;
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
        }

        /// <summary>
        /// Shallow copy: the values are the same string references, and an empty input gives an
        /// empty dictionary.
        /// </summary>
        internal static IDictionary<string, object> CopyParameters(IDictionary<string, string> parameters)
        {
            var newParams = new Dictionary<string, object>();
            foreach (var key in parameters.Keys)
            {
                newParams[key] = parameters[key];
            }
            return newParams;
        }

        public override SilverEnvironmentState EnvironmentState
        {
            get
            {
                return SilverEnvironmentState.Preview;
            }
        }

        public override ISilverFormContainer RootContainer
        {
            get
            {
                return root;
            }

            // Detaches the old container before the swap, so the old root no longer points back at
            // this surface once it leaves the visual tree.
            set
            {
                // Remove the surface assignment for the old container.
                if (root != null)
                {
                    root.Surface = null;
                }

                // Assigns the field and the displayed Content in one expression, so the two always
                // refer to the same element.
                Content = (UIElement)(root = value);
                if (root != null)
                {
                    root.Surface = this;
                }

                // Requests new measure and arrange passes so that layout picks up the new content
                // right away.
                InvalidateMeasure();
                InvalidateArrange();
            }
        }

        private double cachedDesignerWidth = Double.NaN;
        private double cachedDesignerHeight = Double.NaN;

        /// <summary>
        /// Maps the concrete container class to its enum value. A null root or any other container
        /// type throws, and the type cannot be set on a preview.
        /// </summary>
        public override RootContainerType RootContainerType
        {
            get
            {
                if (root is Containers.SilverCanvas)           return RootContainerType.Canvas;
                else if (root is Containers.SilverGrid)           return RootContainerType.Grid;
                else if (root is Containers.SilverHorizontalStack) return RootContainerType.HorizontalStack;
                else if (root is Containers.SilverVerticalStack)   return RootContainerType.VerticalStack;
                else if (root is Containers.SilverTabContainer)    return RootContainerType.Tabs;
                else throw new InvalidOperationException();
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The surface itself is the panel that adorner layers are added to; see GetAdornerLayer.
        /// </summary>
        public Panel RootPanel
        {
            get { return this; }
        }

        /// <summary>
        /// Sources are tried in order. Non-empty raw data is returned as is. Otherwise, if a
        /// registrationId exists, it becomes FormId and the page is loaded from the local cache.
        /// Otherwise the result is null. For example, an empty raw array together with a
        /// registrationId goes the cache route.
        /// </summary>
        protected virtual byte[] GetData(IBackgroundWorker worker)
        {
            byte[] source = null;
            if (rawData != null && rawData.Length > 0)
            {
                return rawData;
            }
            else if (parameters.ContainsKey("registrationId"))
            {
                worker.ShowMessage("loading saved element...");
                FormId = (string)parameters["registrationId"];
                // The timestamp parameter must hold a boxed long or null; any other stored type
                // fails the (long?) unboxing with an InvalidCastException.
                source = LocalServicesHelper.LocalPagesService.LoadPageFromCache(FormId, parameters.ContainsKey("registrationTimeStamp") ? (long?)parameters["registrationTimeStamp"] : null, worker);
            }
            return source;
        }

        /// <summary>
        /// Resolves a registration and its configuration bytes. When a timestamp is given, it tries
        /// the versioned HTTP handlers first and falls back to the configuration storage service.
        /// It throws when no registration exists or when its type is not accepted.
        /// </summary>
        public static byte[] LoadFormDataById(IBackgroundWorker worker, string formId, long? timeStamp = null)
        {
            worker.ShowMessage("creating configuration service client...");
            var client = new ConfigurationStorageServiceClient();
            if (client == null) throw new Exception("Could not create configuration service client.");
            worker.ShowMessage("configuration service clients created.");

            worker.ShowMessage("finding form...");
            ElementRegistration registration = null;
            // A timestamped lookup that yields null, for any reason, falls through to the
            // service's current registration.
            if (timeStamp != null) registration = GetElementRegistrationByID(formId, timeStamp);
            if (registration == null) registration = client.GetByID(SilverServices.Context, formId);

            if (registration == null)
            {
                throw new InvalidOperationException(String.Format("Form data not found by Id: {0}", formId));
            }
            bool isPageOrControl = false;
            if (registration.ElementAttribute != null && registration.ElementAttribute.Length > 0)
            {
                // Stops at the first accepted type, so one match among several attributes is
                // enough.
                foreach (ElementType type in registration.ElementAttribute)
                {
                    if (type == ElementType.Page ||
                        type == ElementType.Control ||
                        type == ElementType.Template ||
                        type == ElementType.LegacyControl ||
                        type == ElementType.Form ||
                        type == ElementType.FormBackground ||
                        type == ElementType.EndForm)
                    {
                        isPageOrControl = true;
                        break;
                    }
                }
            }
            // Pages, controls, templates, legacy controls and forms (with their backgrounds and end
            // forms, which the forms cache and the page cache load here) are taken; a registration
            // with no element attributes is rejected.
            if (!isPageOrControl) throw new InvalidOperationException("Incorrect element registration type.");

            byte[] result = null;
            // Same fallback order as the registration: versioned data first, then whatever
            // configuration data the service holds.
            if (timeStamp != null) result = GetConfigurationStorageData(registration.ComponentRegistrationId, timeStamp);
            if (result == null) result = client.GetAnyConfigurationData(SilverServices.Context, registration.ComponentRegistrationId);

            // Empty data is reported through the worker but does not throw; the caller receives an
            // empty array, never null.
            if (result == null || result.Length == 0) worker.ShowError("Empty configuration data received.");
            return result ?? new byte[0];
        }

        /// <summary>
        /// Only InitializeComponents needs the UI thread and marshals itself there. The data load,
        /// folder lookup and parameter merge before it run on the calling thread, such as a
        /// background worker.
        /// </summary>
        public virtual void Initialize(IBackgroundWorker worker)
        {
            byte[] sourceState = this.GetData(worker);

            string registrationId = parameters.ContainsKey("registrationId") ? (string)parameters["registrationId"] : String.Empty;
            string folderId = parameters.ContainsKey("folderId") ? (string)parameters["folderId"] : String.Empty;

            // The folder service is asked only when a registrationId is known and no folderId was
            // supplied; an unknown entity leaves folderId empty.
            if (!String.IsNullOrWhiteSpace(registrationId) && String.IsNullOrWhiteSpace(folderId))
            {
                EntityHeaderData ehd = SilverServices.FolderService.GetEntityByID(SilverServices.Context, registrationId);
                folderId = ehd == null ? String.Empty : ehd.FolderID;
            }
            this.designerInformation = new DesignerInformation("Preview Surface",
                registrationId,
                folderId,
                GetElementType(),
                String.Empty);

            // Folder data overwrites parameters of the same name, including ones the caller
            // supplied, and pairs with an empty name are skipped. For example, {"Color":"red"}
            // plus a folder pair Color=blue gives "blue".
            if (!String.IsNullOrEmpty(folderId))
            {
                FolderViewData folderViewData = LocalServicesHelper.CachingService.GetFolderViewData(folderId);
                if (folderViewData != null)
                {
                    DataPair[] data = folderViewData.FolderData ?? new DataPair[0];
                    foreach (DataPair pair in data)
                    {
                        if (!String.IsNullOrEmpty(pair.Name))
                        {
                            if (!parameters.ContainsKey(pair.Name)) parameters.Add(pair.Name, pair.OutputValue);
                            else parameters[pair.Name] = pair.OutputValue;
                        }
                    }
                }
            }
            
            InitializeComponents(sourceState);
        }

        /// <summary>
        /// Case-insensitive, so "page" parses to ElementType.Page; any string that does not parse
        /// falls back to LegacyControl.
        /// </summary>
        private ElementType GetElementType()
        {
            ElementType type;
            if(!Enum.TryParse(elementType, true, out type))
                return ElementType.LegacyControl;

            return type;
        }

        private void InitializeComponents(byte[] state)
        {
            // Re-enters itself on the UI thread and returns, so everything below runs only on the
            // UI thread.
            if (!DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                DecisionsFramework.SL.SilverDispatcher.Send(InitializeComponents, state);
                return;
            }

            if (state != null && state.Length > 0)
            {
                // An exact, case-sensitive comparison: "page" disallows a form background, but
                // "Page" leaves it allowed.
                CanHaveFormBackground = elementType != "page";
                try
                {
                    // Fills this existing instance rather than creating a new one. A failure is
                    // logged, shown in a popup and then ignored, so initialization continues.
                    ObjectGraphSerializer.Deserialize<PreviewSurface>(state, this);
                    lastLoadedData = state;
                }
                catch (Exception s)
                {
                    System.Diagnostics.Debug.WriteLine(s);
                    SilverErrorPopup.ShowException("Surface deserialization error", null, s);
                }
            }

            // Runs even when the state was empty or deserialization failed.
            foreach (var component in GetComponents())
            {
                component.Initialize();
            }

            // Subscribes to five folder notifications, each handed to InvokeFolderAwareChildren.
            this.AddListener<FolderDataChangedMessage>(KnownNotificationBuses.FolderNotificationBus, OnFolderDataChanged);
            this.AddListener<FolderEntitiesChangedMessage>(KnownNotificationBuses.FolderNotificationBus, OnFolderEntitiesChanged);
            this.AddListener<FolderChangedMessage>(KnownNotificationBuses.FolderNotificationBus, OnFolderChanged);
            this.AddListener<FolderRemovedMessage>(KnownNotificationBuses.FolderNotificationBus, OnFolderRemoved);
            this.AddListener<FolderAddedMessage>(KnownNotificationBuses.FolderNotificationBus, OnFolderAdded);

            // Tells bindings to re-read IsBusy now that components have started their own
            // initialization.
            OnPropertyChanged("IsBusy");
        }

        private void OnFolderDataChanged(FolderDataChangedMessage message)
        {
            this.InvokeFolderAwareChildren(
                (t, m) => t.OnFolderDataChanged(m),
                message,
                message.FolderId);
        }

        /// <summary>
        /// Added and removed messages are matched on their parent folder id; the other messages use
        /// their own folder id.
        /// </summary>
        private void OnFolderRemoved(FolderRemovedMessage message)
        {
            this.InvokeFolderAwareChildren(
                (t, m) => t.OnFolderRemoved(m),
                message,
                message.ParentFolderId);
        }

        private void OnFolderAdded(FolderAddedMessage message)
        {
            this.InvokeFolderAwareChildren(
                (t, m) => t.OnFolderAdded(m),
                message,
                message.ParentFolderId);
        }

        private void OnFolderChanged(FolderChangedMessage message)
        {
            this.InvokeFolderAwareChildren(
                (t, m) => t.OnFolderChanged(m),
                message,
                message.FolderId);
        }

        private void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message)
        {
            this.InvokeFolderAwareChildren(
                (t, m) => t.OnFolderEntitiesChanged(m),
                message,
                message.FolderId);
        }

        /// <summary>
        /// Calls the action on the root and on every folder-aware descendant, but only when the
        /// message's folder matches this surface's folder. For example, with designer FolderId "A",
        /// a message for "B" is ignored. If designerInformation is still null, every message
        /// passes.
        /// </summary>
        private void InvokeFolderAwareChildren<T>(Action<IFolderAwareComponent, T> action, T param, String folderId)
        {
            if (action == null || root == null) return;

            if (designerInformation != null && designerInformation.FolderId != folderId)
                return;

            foreach (var component in root.EnumerateChildrenAndSelf().OfType<IFolderAwareComponent>())
            {
                action.Invoke(component, param);
            }
        }

        public override void Read(ReadStream stream)
        {
            // Missing values default to NaN. They are cached before base.Read so that Save can
            // write them back unchanged.
            double designerWidth = stream.GetValue<double>("designerWidth", Double.NaN);
            double designerHeight = stream.GetValue<double>("designerHeight", Double.NaN);
            this.cachedDesignerWidth = designerWidth;
            this.cachedDesignerHeight = designerHeight;
            base.Read(stream);
            // Zero or infinite sizes become NaN, which means automatic size. For example, a stored
            // width of 0 gives auto width, while 800 gives 800.
            if (SetSizeToDesignedSize)
            {
                Size s = new Size(designerWidth, designerHeight);
                this.Width = double.IsInfinity(s.Width) || s.Width == 0 ? double.NaN : s.Width;
                this.Height = double.IsInfinity(s.Height) || s.Height == 0 ? double.NaN : s.Height;
            }
        }

        public override void Save(WriteStream stream)
        {
            // Writes the size that was read earlier, not the current Width and Height; a surface
            // that was never read writes NaN for both.
            stream.Add("designerWidth", this.cachedDesignerWidth);
            stream.Add("designerHeight", this.cachedDesignerHeight);
            base.Save(stream);
        }

        public override void ReadComplete()
        {
            if (root != null)
            {
                // The root finishes its own read before the scroll setup below reads its requested
                // minimums.
                if (root is IReadComplete) ((IReadComplete)root).ReadComplete();

                // Add in scroll bars if needed.
                if (!Double.IsNaN(root.RequestedMinWidth) || !Double.IsNaN(root.RequestedMinHeight))
                {
                    // Content is cleared first because an element can have only one parent, and
                    // root is about to become the scroll viewer's content.
                    Content = null;

                    scrollViewer = new ScrollViewer()
                    {
                        VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Top,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                        IsTabStop = false,
                        TabNavigation = KeyboardNavigationMode.Cycle
                    };
                    ThemeManager.SetStyleKey(scrollViewer, "TreeScrollViewer");

                    scrollViewer.Content = root;
                    Content = scrollViewer;
                }

                // Handles each axis separately. A NaN minimum disables scrolling on that axis; a
                // number turns on Auto scrolling and becomes the root's minimum. For example, a
                // minimum width of 1024 with a NaN height gives horizontal scrolling with MinWidth
                // 1024 and no vertical scrolling.
                if (scrollViewer != null)
                {
                    if (Double.IsNaN(root.RequestedMinWidth))
                    {
                        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    }
                    else
                    {
                        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        ((FrameworkElement)root).MinWidth = root.RequestedMinWidth;
                    }

                    if (Double.IsNaN(root.RequestedMinHeight))
                    {
                        scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    }
                    else
                    {
                        scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        ((FrameworkElement)root).MinHeight = root.RequestedMinHeight;
                    }
                }

                // The root is initialized only after it is placed in its final parent, with its
                // minimums applied.
                root.Initialize();
            }

            base.ReadComplete();
        }

        /// <summary>
        /// Layers cannot be created on demand here; callers use GetAdornerLayer.
        /// </summary>
        public T CreateAdornerLayer<T>(string id) where T: FrameworkElement, IAdornerLayer, new()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Looks for an existing child adorner layer whose Name equals id; if none exists, it adds
        /// a stretched, auto-sized AdornerLayer. Repeated calls with the same id therefore return
        /// the same layer.
        /// </summary>
        public IAdornerLayer GetAdornerLayer(string id)
        {
            var layer = Children.FirstOrDefault((ui) => { return (ui is IAdornerLayer) && (ui is FrameworkElement) && ((FrameworkElement)ui).Name == id; }) as IAdornerLayer;
            if (layer == null)
            {
                layer = new AdornerLayer
                {
                    Name = id,
                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
                };
                var ui = (FrameworkElement)layer;
                ui.Width = ui.Height = double.NaN;
                Children.Add(ui);
            }
            return layer;
        }
        
        public bool IsDesigner { get { return false; } }
        public DesignerInformation DesignerInformation { get { return designerInformation; } }

        /// <summary>
        /// Routes the explicit interface through the virtual method so that derived surfaces can
        /// supply their own context.
        /// </summary>
        PageContext IProvider<PageContext>.GetProvidedStuff()
        {
            return this.GetPageContext();
        }

        /// <summary>
        /// Ids come from the parameters, or from host parameters when those keys are missing. The
        /// context is built once and cached, so parameters changed later, such as folder data
        /// merged afterwards, are not reflected. A null parameter dictionary returns null.
        /// </summary>
        protected virtual PageContext GetPageContext()
        {
            if (parameters == null) return null;
            string registrationId = parameters.ContainsKey("registrationId") ? (string)parameters["registrationId"] : SilverUtils.GetHostParameter("registrationId", string.Empty);
            string folderId = parameters.ContainsKey("folderId") ? (string)parameters["folderId"] : SilverUtils.GetHostParameter("folderId", string.Empty);

            if(pageContext == null)
            {

                pageContext = new PageContext(registrationId, folderId) { UserContext = SilverServices.Context };

                // Every other parameter is copied into the context data, and keys the context
                // already holds keep their values.
                foreach (var key in parameters.Keys.Except(new string[] { "registrationId", "folderId" }))
                {
                    // make sure the folder id doesn't actually get put in here...
                    if (!pageContext.Data.ContainsKey(key))
                        pageContext.Data[key] = parameters[key];
                }
            }
            return pageContext;
        }

        private PageContext pageContext;

        public virtual string WindowId
        {
            get
            {
                // For example, an element type of "form" gives "form preview".
                return string.Format("{0} preview", elementType);
            }
        }

        /// <summary>
        /// True when any component that is a SilverFormComponentBase reports busy; other components
        /// are ignored, and no components means false.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                SilverFormComponentBase component;
                foreach (var subcomp in GetComponents())
                {
                    if ((component = (subcomp as SilverFormComponentBase)) != null)
                    {
                        if (component.IsBusy) return true;
                    }
                }
                return false;
            }
        }

        internal byte[] LastLoadedData { get { return lastLoadedData; } }

        /// <summary>
        /// Downloads a package from the registration handler with isConfigData=true and extracts
        /// one named data entry. A cancelled or failed request, a missing entry or any exception
        /// gives null.
        /// </summary>
        public static byte[] GetConfigurationStorageData(string id, long? modifiedDate = null)
        {
            // we do this rather than simply using an inplace assignment because these values are escaped closures 
            // to the callback
            byte[] result = null;
            WebClient client = new WebClient();
            AutoResetEvent asyncActiveEvent = new AutoResetEvent(false);
            client.OpenReadCompleted += (sender, e) =>
            {
                if (!e.Cancelled && e.Error == null && e.Result != null)
                {
                    try
                    {
                        // The entry name is the id without braces or hyphens, plus the date and
                        // ".data". For example, "{ab-cd}" with 42 gives "abcd.42.data", and a null
                        // date gives "abcd..data".
                        string name = id.Replace("{", "").Replace("}", "").Replace("-", "") + "." + modifiedDate + ".data";
                        StreamResourceInfo info = new StreamResourceInfo(e.Result, null);
                        if (info != null)
                        {
                            // Treats the downloaded stream as a package and reads the part with
                            // that relative name.
                            StreamResourceInfo xmlFile = Application.GetResourceStream(info, new Uri(name, UriKind.Relative));
                            if (xmlFile != null && xmlFile.Stream != null)
                            {
                                using (MemoryStream memStream = new MemoryStream())
                                {
                                    xmlFile.Stream.CopyTo(memStream);
                                    result = memStream.ToArray();
                                }
                            }
                        }
                    }
                    catch
                    {
                        result = null;
                    }
                }
                // Signalled on every completion, including failures, so the wait below ends once
                // the request completes.
                asyncActiveEvent.Set();
            };
            client.OpenReadAsync(new Uri(String.Format("{0}/Handlers/ElementRegistrationHandler.ashx?id={1}&mdate={2}&isConfigData=true", SilverApplication.ApplicationBaseURL, id, modifiedDate)));
            // Blocks the calling thread until the callback signals.
            asyncActiveEvent.WaitOne();
            return result;
        }

        /// <summary>
        /// Same download pattern as GetConfigurationStorageData, without isConfigData. The named
        /// entry is XML, read with a DataContractSerializer into an ElementRegistration. Failures,
        /// or XML of another type, give null.
        /// </summary>
        public static ElementRegistration GetElementRegistrationByID(string id, long? modifiedDate = null)
        {
            // we do this rather than simply using an inplace assignment because these values are escaped closures 
            // to the callback
            ElementRegistration result = null;
            WebClient client = new WebClient();
            AutoResetEvent asyncActiveEvent = new AutoResetEvent(false);
            client.OpenReadCompleted += (sender, e) =>
            {
                if (!e.Cancelled && e.Error == null && e.Result != null)
                {
                    try
                    {
                        // Unlike the data entry, there is no ".data" suffix: "{ab-cd}" with 42
                        // gives "abcd.42".
                        string name = id.Replace("{", "").Replace("}", "").Replace("-", "") + "." + modifiedDate;
                        StreamResourceInfo info = new StreamResourceInfo(e.Result, null);
                        if (info != null)
                        {
                            StreamResourceInfo xmlFile = Application.GetResourceStream(info, new Uri(name, UriKind.Relative));
                            if (xmlFile != null && xmlFile.Stream != null)
                            {
                                XElement element = XElement.Load(new StreamReader(xmlFile.Stream));
                                DataContractSerializer x = new DataContractSerializer(typeof(ElementRegistration));
                                // The "as" cast turns an object of another type into null rather
                                // than throwing.
                                result = x.ReadObject(element.CreateReader()) as ElementRegistration;
                            }
                        }
                    }
                    catch
                    {
                        result = null;
                    }
                }
                asyncActiveEvent.Set();
            };
            client.OpenReadAsync(new Uri(String.Format("{0}/Handlers/ElementRegistrationHandler.ashx?id={1}&mdate={2}", SilverApplication.ApplicationBaseURL, id, modifiedDate)));
            asyncActiveEvent.WaitOne();
            return result;
        }
    }
}
