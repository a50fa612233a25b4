/*
 * Base Silverlight application that turns host-page parameters into a running client. The Startup
 * handler reads the plug-in parameters, installs a RootVisualHolder with a gradient or transparent
 * background, and starts Initialize on a BackgroundWorker. Initialize moves between the worker
 * thread and the UI thread with SilverDispatcher.Send. It loads the manifest and deployment
 * assemblies, sets up service clients, checks the user session, loads the theme, may ask the user
 * for more storage quota, loads dynamic libraries and registers notification buses. It then asks
 * the subclass for the root visual. When the worker completes, OnApplicationInitialized runs on
 * the UI thread and pending client events are registered. When the plug-in is not hosted, browser
 * window resizes keep it at least minWidth by minHeight.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using System.Net;
using System.Xml;
using System.Windows.Browser;
using System.Diagnostics;
using Welnotec.Core.Layers;
using System.Threading;
using DecisionsFramework.SL;
using NorbeTix.UI.Utilities;
using System.Linq;
using System.IO;
using System.Reflection;
using NorbeTix.UI;
using NorbeTix.UI.Workers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Portal;
using NorbeTix.UI.Controls.Workers;
using Welnotec.Core.IsolatedCache;
using System.Windows.Controls;
using NorbeTix.UI.Logging;
using System.ServiceModel;
using DecisionsFramework.ServiceLayer.Services.Approvals;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Utilities.Data;
using DecisionsFramework.Utilities.Messaging;
using System.Windows.Controls.Primitives;
using System.Globalization;
using DecisionsFramework.Client;
using Decisions.Client;
using DecisionsFramework.Utilities;
using System.Windows.Threading;
using System.Windows.Resources;
using NorbeTix.UI.Themes;

namespace Welnotec.Core
{
    /// <summary>
    /// Subclasses must supply the two root-visual factories and OnApplicationInitialized. The
    /// constructor hooks Startup, Exit and UnhandledException, and the whole startup sequence is
    /// driven from those runtime events.
    /// </summary>
    public abstract class SilverApplication : Application, ISilverApplication, IAssemblyResolver, IThreadPoolProvider
    {
        /// <summary>
        /// The first two keys are returned by ElementRegistrationIdKey and FolderIdKey.
        /// </summary>
        public const string Element_Registration_ID = "registrationId";
        public const string Folder_ID = "folderId";
        public const string Export_Key_Name = "Exporting";
        public const string Element_Modification_TimeStamp = "registrationTimeStamp";   



        /// <summary>
        /// Plug-in init parameters captured at Startup. Initialize reads baseURL and themeHandler
        /// by direct indexing, so both keys must be present.
        /// </summary>
        private IDictionary<string, string> initParams;
        private Dispatcher rootDispatcher;
        /// <summary>
        /// Captured on the UI thread during Startup and exposed through the static
        /// SynchronizationContext property.
        /// </summary>
        private SynchronizationContext syncContext;
        /// <summary>
        /// Shared startup worker. PerformWork creates it lazily and OnWorkerCompleted clears it, so
        /// while it exists, further PerformWork calls run their actions on the same worker.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// Set by the Exit handler; read through IsShutingDown.
        /// </summary>
        private bool isShutingDown = false;
        private bool isSHMAvailable = false;
        /// <summary>
        /// Deserialized from the manifest resource in Initialize; stays null when that resource is
        /// absent.
        /// </summary>
        private ApplicationManifestInfo applicationManifest;   
        private string xapTimestamp;
        /// <summary>
        /// Filled in Initialize from the deployment parts; GetAssemblies lists these before the
        /// library-cache assemblies.
        /// </summary>
        protected List<Assembly> assemblies = new List<Assembly>();      
        protected bool isHosted = false;
        /// <summary>
        /// Set only by the session check in Initialize. While it is false, OnWorkerCompleted skips
        /// OnApplicationInitialized and event registration.
        /// </summary>
        protected bool isContextValid = false;       
        private bool useIsolatedStorage = true;
        private bool isRunningPage = false;
        /// <summary>
        /// Last window size applied by UpdatePluginSize. Both start at 0, so the first call with a
        /// nonzero size always writes the plug-in attributes.
        /// </summary>
        private double lastWindowWidth = 0;
        private double lastWindowHeight = 0;

        /// <summary>
        /// Defaults that the minWidth and minHeight init parameters or UpdateSurfaceConstraints can
        /// replace.
        /// </summary>
        protected double minWidth = 1024;
        protected double minHeight = 768;
        /// <summary>
        /// When true and the browser zoom is above 1, the plug-in gets an explicit pixel size
        /// instead of 100%, and auto zoom is enabled.
        /// </summary>
        protected bool useZoomFactor = false;

        /// <summary>
        /// Called on the UI thread near the end of Initialize. The implementation must invoke the
        /// callback with its element so OnRootVisualCreated can install it and start page
        /// initialization.
        /// </summary>
        protected abstract void CreateRootVisual(Action<UIElement> createRootVisualCallback);
        /// <summary>
        /// Used instead of CreateRootVisual when the plug-in is hosted and is not a running page.
        /// </summary>
        protected abstract void CreateHostedRootVisual(Action<UIElement> createRootVisualCallback);
        /// <summary>
        /// Invoked on the UI thread after the startup worker completes, and only when the session
        /// check succeeded.
        /// </summary>
        protected abstract void OnApplicationInitialized();


        public string ElementRegistrationIdKey
        {
            get { return Element_Registration_ID; }
        }

        public string FolderIdKey
        {
            get { return Folder_ID; }
        }


        public SilverApplication()
        {            
            this.UnhandledException += new EventHandler<ApplicationUnhandledExceptionEventArgs>(OnApplicationUnhandledException);
            this.Startup += new StartupEventHandler(OnApplicationStartup);
            this.Exit += OnApplicationExit;            
        }

     
        /// <summary>
        /// Casts the running Application. Any other Application type gives an InvalidCastException.
        /// </summary>
        public static SilverApplication Current
        {
            get
            {
                return ((SilverApplication)(Application.Current));
            }
        }


        /// <summary>
        /// Read through Current, so it is null until Startup has run.
        /// </summary>
        public IDictionary<string, string> InitParameters
        {
            get
            {
                return Current.initParams;
            }
        }


        public bool IsShutingDown
        {
            get
            {
                return this.isShutingDown;
            }
        }


        public static SynchronizationContext SynchronizationContext
        {
            get { return Current.syncContext; }
        }


        /// <summary>
        /// Deployment-part assemblies come first, then the cache's loaded assemblies that are not
        /// already in that list. Except also drops duplicates within the cache list.
        /// </summary>
        public IEnumerable<Assembly> GetAssemblies()
        {
            return assemblies.Concat((SilverLibraryCache.LoadedAssemblies.Except(assemblies)));
        }

        public string ApplicationName
        {
            get;
            protected set;
        }

        public string CurrentUICultureName
        {
            get;
            protected set;
        }

        #region ISilverApplication Members

        public UserPortalSetupInfo UserPortalSetupInfo
        {
            get;
            set;
        }

        public virtual IPortalSettingsService PortalSettingsService
        {
            get;
            protected set;
        }

        public virtual IDesignerSettingsService DesignerSettingsService
        {
            get;
            protected set;
        }

        /// <summary>
        /// This and the other getter-only service properties below return null here; subclasses
        /// override them to supply the service.
        /// </summary>
        public virtual IDesignerService DesignerService
        {
            get
            {
                return null;
            }
        }

        public virtual IAccountService AccountService
        {
            get;
            protected set;
        }

        public virtual INavigationService NavigationService
        {
            get;
            protected set;
        }

        public virtual ICachingService CachingService
        {
            get;
            protected set;
        }

        public virtual IEditObjectService EditObjectService
        {
            get
            {
                return null;
            }
        }
        
        /// <summary>
        /// A null LocalStorageService makes Initialize skip the storage quota request entirely.
        /// </summary>
        public virtual ILocalStorageService LocalStorageService
        {
            get 
            {
                return null;
            }
        }

        public virtual ILocalSettingsService LocalSettingsService
        {
            get 
            {
                return null;
            }
        }

        public virtual ILocalPagesService LocalPagesService
        {
            get
            {
                return null;
            }
        }

        public virtual IFormsCacheService FormsCacheService
        {
            get
            {
                return null;
            }
        }

        public virtual ILocalTranslationService TranslationService
        {
            get
            {
                return null;
            }
        }

        public virtual ILocalHintsService HintService
        {
            get
            {
                return null;
            }
        }

        public virtual bool RunInPortal
        {
            get;
            protected set;
        }

        /// <summary>
        /// The host page's isHosted parameter: a plug-in hosted in another page, which shows the
        /// hosted root unless it is a running page.
        /// </summary>
        public virtual bool IsHosted
        {
            get { return this.isHosted; }
        }

        #endregion

        /// <summary>
        /// The thread pools and GetNamedPool return null unless a subclass overrides them.
        /// </summary>
        public virtual IThreadPool ThreadPool
        {
            get
            {
                return null;
            }
        }

        public virtual IThreadPool ReportingThreadPool
        {
            get
            {
                return null;
            }
        }

        public virtual IThreadPool RemoteContextPool
        {
            get
            {
                return null;
            }
        }

        public virtual IThreadPool GetNamedPool(string poolName)
        {
            return null;
        }

        public bool UseIsolatedStorage
        {
            get { return this.useIsolatedStorage; }
        }

        public virtual SystemInformation SystemInformation
        {
            get;
            protected set;
        }

        public ApplicationManifestInfo ApplicationManifest
        {
            get { return applicationManifest; }
        }

        /// <summary>
        /// The setter calls OnSHMAvailableChanged only when the value actually changes, so
        /// assigning the same value twice notifies once.
        /// </summary>
        public bool IsSHMAvailable
        {
            get
            {
                return isSHMAvailable;
            }
            set
            {
                if (isSHMAvailable != value)
                {
                    isSHMAvailable = value;
                    OnSHMAvailableChanged();
                }
            }
        }

        protected virtual void OnSHMAvailableChanged() 
        {
            // convenience method
        }

        /// <summary>
        /// -1 is the default when a subclass does not track wakeups.
        /// </summary>
        public virtual int SecondsSinceLastWakeup
        {
            get
            {
                return -1;
            }
        }

        #region Window Resizing

        /// <summary>
        /// Attached to the browser onresize event only when the plug-in is not hosted.
        /// </summary>
        private void OnWindowResized(object sender, EventArgs e)
        {
            UpdatePluginSize();
        }

        /// <summary>
        /// Must run on the UI thread because it uses HtmlPage; Initialize and
        /// UpdateSurfaceConstraints dispatch to it for that reason. Each dimension is set to the
        /// minimum when the window is smaller, to the window's pixel size when zoom handling is on,
        /// and otherwise to 100%.
        /// </summary>
        protected void UpdatePluginSize()
        {
            // hosted silverlight windows resize themselves
            if (this.isHosted) return;

            double zoomFactor = System.Windows.Application.Current.Host.Content.ZoomFactor;

            double width = Convert.ToDouble(((ScriptObject)HtmlPage.Window).GetProperty("innerWidth"));
            double height = Convert.ToDouble(((ScriptObject)HtmlPage.Window).GetProperty("innerHeight"));
            // Some browsers report innerWidth or innerHeight as 0, so the document element's
            // client size is used instead.
            if (width == 0)
                width = Convert.ToDouble(((ScriptObject)HtmlPage.Document.DocumentElement).GetProperty("clientWidth"));
            if (height == 0)
                height = Convert.ToDouble(((ScriptObject)HtmlPage.Document.DocumentElement).GetProperty("clientHeight"));

            // Skips the attribute writes when the size is unchanged. UpdateSurfaceConstraints
            // forgets the last size first, so new constraints are applied at once.
            if (width == this.lastWindowWidth && height == this.lastWindowHeight)
                return;

            // Scroll offsets are read before the attributes change so the window can be scrolled
            // back afterwards.
            double top = Convert.ToDouble(((ScriptObject)HtmlPage.Document.DocumentElement).GetProperty("scrollTop"));
            double left = Convert.ToDouble(((ScriptObject)HtmlPage.Document.DocumentElement).GetProperty("scrollLeft"));

            this.lastWindowWidth = width;
            this.lastWindowHeight = height;

            // Example with minWidth 1024: a 900-pixel window sets width "1024". A 1280-pixel
            // window at zoom 1.25 with useZoomFactor on sets "1280". Otherwise it sets "100%".
            // Height follows the same rule against minHeight.
            if (width < this.minWidth)
                HtmlPage.Plugin.SetAttribute("width", Convert.ToString(this.minWidth));
            else if (this.useZoomFactor && zoomFactor > 1)
                HtmlPage.Plugin.SetAttribute("width", Convert.ToString(width));
            else
                HtmlPage.Plugin.SetAttribute("width", "100%");

            if (height < this.minHeight)
                HtmlPage.Plugin.SetAttribute("height", Convert.ToString(this.minHeight));
            else if (this.useZoomFactor && zoomFactor > 1)
                HtmlPage.Plugin.SetAttribute("height", Convert.ToString(height));
            else
                HtmlPage.Plugin.SetAttribute("height", "100%");

            ((ScriptObject)HtmlPage.Window).Invoke("scroll", left, top); // this forces the scroll offset to the remembered value, if the screen size is increased all the way then the scroll offset gets reset to (0,0)

            // Keeps the runtime auto-zoom setting in step with useZoomFactor after every resize.
            this.Host.Settings.EnableAutoZoom = this.useZoomFactor;
        }

        #endregion

        #region Application Initialization

        /// <summary>
        /// Runs on the UI thread. Host parameters are read first because they decide the resize
        /// hook, the background and the worker style. RootVisual is set here to a holder whose
        /// content OnRootVisualCreated fills in later.
        /// </summary>
        private void OnApplicationStartup(object sender, StartupEventArgs e)
        {
            this.CurrentUICultureName = CultureInfo.CurrentUICulture.Name;

            this.initParams = e.InitParams;

            // XmlConvert.ToBoolean accepts only true, false, 1 or 0, so other values throw here.
            this.useIsolatedStorage = XmlConvert.ToBoolean(SilverUtils.GetHostParameter("useIsolatedStorage", "true"));

            this.isHosted = XmlConvert.ToBoolean(SilverUtils.GetHostParameter("isHosted", "false"));

            this.isRunningPage = XmlConvert.ToBoolean(SilverUtils.GetHostParameter("isRunningPage", "false"));

            this.xapTimestamp = SilverUtils.GetHostParameter("xapTimestamp", String.Empty);

            if (!this.isHosted)
                HtmlPage.Window.AttachEvent("onresize", new EventHandler(OnWindowResized));

            // Init parameters override the minimum surface size and zoom handling before the first
            // resize computation.
            if (this.initParams.ContainsKey("minWidth"))
                this.minWidth = Convert.ToDouble(this.initParams["minWidth"]);
            if (this.initParams.ContainsKey("minHeight"))
                this.minHeight = Convert.ToDouble(this.initParams["minHeight"]);
            if (this.initParams.ContainsKey("useBrowserZoom"))
                this.useZoomFactor = Convert.ToBoolean(this.initParams["useBrowserZoom"]);
            this.Host.Settings.EnableAutoZoom = this.useZoomFactor;

            string startColor = String.Empty;
            string stopColor = String.Empty;
            if (this.initParams.ContainsKey("startcolor"))
            {
                startColor = this.initParams["startcolor"];
            }

            if (this.initParams.ContainsKey("stopcolor"))
            {
                stopColor = this.initParams["stopcolor"];
            }

            // A missing or empty colour falls back to the built-in light grey gradient.
            if (string.IsNullOrEmpty(startColor))
                startColor = "#FFE6E8E9";
            if (string.IsNullOrEmpty(stopColor))
                stopColor = "#FFC7CBCD";
            // A vertical gradient: startColor at the top centre and stopColor at the bottom
            // centre.
            LinearGradientBrush brush = new LinearGradientBrush();
            brush.StartPoint = new Point(0.5, 0);
            brush.EndPoint = new Point(0.5, 1);
            brush.GradientStops.Add(new GradientStop() { Color = ColorUtilities.GetColorFromString(startColor), Offset = 0.0 });
            brush.GradientStops.Add(new GradientStop() { Color = ColorUtilities.GetColorFromString(stopColor), Offset = 1.0 });

            rootDispatcher = Deployment.Current.Dispatcher;

            // A hosted plug-in gets a transparent holder so the surrounding page shows through.
            if (this.isHosted)
                this.RootVisual = new RootVisualHolder() { Background = new SolidColorBrush(Colors.Transparent) };
            else
                this.RootVisual = new RootVisualHolder() { Background = brush };

            // Captured here, on the UI thread, so later code can post back to it.
            this.syncContext = SynchronizationContext.Current;

            // SilverDispatcher is initialized before the worker starts, because Initialize relies
            // on SilverDispatcher.Send.
            SilverDispatcher.Initialize();
            PerformWork(this.Initialize, "Initializing...");
        }

        private void OnApplicationExit(object sender, EventArgs e)
        {
            this.isShutingDown = true;
        }

        /// <summary>
        /// The first call creates and configures the worker, shows it and passes the action to
        /// Start. While that worker still exists, later calls just show it again and invoke the
        /// action directly on the calling thread with the same worker.
        /// </summary>
        public void PerformWork(Action<IBackgroundWorker> action, string popupCaption)
        {
            bool isLoaded = false;
            if (this.worker == null)
            {
                this.worker = new BackgroundWorker();
                this.worker.CanCloseWhenCrashed = false;
                this.worker.Completed += new EventHandler(OnWorkerCompleted);
                isLoaded = true;

                // The full-screen style is applied only for a hosted running page, and only when
                // the resource is a Style.
                if(this.isHosted && this.isRunningPage)
                {
                    object resource = base.Resources["FullScreenBackgroundWorker"];
                    if (resource != null && resource is Style)
                        this.worker.WorkerStyle = (Style)resource;
                }
            }

            this.worker.Show();

            if (isLoaded)
            {
                this.worker.Start(action);
            }
            else
            {
                action(this.worker);
            }
        }

        /// <summary>
        /// Startup body run by the worker. Every step that touches UI objects is wrapped in
        /// SilverDispatcher.Send, and waits keep the steps in order.
        /// </summary>
        private void Initialize(IBackgroundWorker worker)
        {
            // The event holds the worker thread until the UI-thread block has finished, so the
            // manifest, logging and assemblies are ready before the service clients are
            // initialized.
            using (ManualResetEvent mre = new ManualResetEvent(false))
            {
                SilverDispatcher.Send(() =>
                {
                    UpdatePluginSize();

                    StreamResourceInfo resource = Application.GetResourceStream(new Uri("welnotec.manifest", UriKind.Relative));
                    if (resource != null)
                    {
                        XmlSerializer deserializer = new XmlSerializer(typeof(ApplicationManifestInfo));
                        this.applicationManifest = ((ApplicationManifestInfo)(deserializer.Deserialize(resource.Stream)));
                    } 

                    // Exceptions reported through SilverDispatcher are shown in an error popup
                    // from here on.
                    SilverDispatcher.ShowException += new Action<Exception>(SilverErrorPopup.ShowExeption);

                    SilverLog.Initialize();
                     
                    RemoteContextProvider.Intialize();

                    ApprovalChain.ClientSideHelper = new ApprovalChainClientSideHelper();

                    // expensive call, do not put any further down
                        assemblies = Deployment.Current.Parts
                            .Select(ap => Application.GetResourceStream(new Uri(ap.Source, UriKind.Relative)))
                            .Select(stream => new AssemblyPart().Load(stream.Stream))        
                            .ToList();

                    mre.Set();
                });
                mre.WaitOne();
            }
            // Also exposed through the static ApplicationBaseURL.
            ApplicationBaseURL = initParams["baseURL"];

            worker.ShowMessage("Initializing Service Client Factory.");
            SilverServices.Initialize();

            // register type resolvers
            worker.ShowMessage("Initializing Dynamically Known Types.");
            IsolatedCache.DynamicKnownTypesHelper.DoInitialize();
            

            // check user session validity
            worker.ShowMessage("Checking session context...");
            // An InvalidOperationException falls back to a guest context and still counts as
            // valid. Any other exception is logged and leaves isContextValid false, which leads to
            // Logout.
            try
            {
                AbstractUserContext context = SilverServices.Context;

                SilverServices.AccountService.CheckUserContext(SilverServices.Context);
                isContextValid = true;
            }
            catch (InvalidOperationException)
            {
                SilverServices.Context = new GuestUserContext();
                isContextValid = true;
            }
            catch (Exception ex)
            {
                NorbeTix.UI.Logging.Extenders.LogFatal(ex);
            }

            // Returning here skips the theme, the libraries and the root visual.
            if (!isContextValid)
            {
                worker.ShowMessage("Invalid user session. Exiting.");
                Logout();
                return;
            }

            // load Theme
            worker.ShowMessage("Loading Theme.");
            // The optional theme parameter selects a theme; without it, only the handler is
            // passed.
            if(initParams.ContainsKey("theme"))
                ThemeDefinition.Initialize(initParams["themeHandler"], initParams["theme"]);
            else
                ThemeDefinition.Initialize(initParams["themeHandler"]);

            // XmlConvert parses the value culture-invariantly. Megabytes become bytes: "1.0" gives
            // 1,048,576 and "2.5" gives 2,621,440.
            string ClientStorageQuota = SilverUtils.GetHostParameter("ClientStorageQuota", "1.0");
            double ClientStorageQuotaMegabytes = XmlConvert.ToDouble(ClientStorageQuota);
            long requestQuota = Convert.ToInt64(ClientStorageQuotaMegabytes * 1024 * 1024);

            // Asks for more space only when a local store exists and its positive quota is below
            // the requested amount.
            if (LocalStorageService != null && LocalStorageService.Quota > 0 && LocalStorageService.Quota < requestQuota)
            {
                // Created signalled and then reset, so the first WaitOne blocks. The same event is
                // then reused for the download wait and the dialog wait.
                AutoResetEvent semaphore = new AutoResetEvent(true);
                semaphore.Reset();

                // this block attempts to retrieve HTML from a specific location to use as the quota management "Custom Dialog".
                string quotaSource = SilverUtils.GetHostParameter("quotaDialogSource", string.Empty);
                string customDialogContent = null;
                if (!string.IsNullOrEmpty(quotaSource))
                {
                    WebClient wc = new WebClient();
                    // The event is set whether or not the download succeeded. On an error or
                    // cancellation, customDialogContent stays null and the default dialog is used.
                    wc.OpenReadCompleted += delegate(object sender, OpenReadCompletedEventArgs e)
                        {
                            if (!e.Cancelled && e.Error == null)
                            {
                                customDialogContent = new StreamReader(e.Result).ReadToEnd();
                            }
                            semaphore.Set();
                        };
                    wc.OpenReadAsync(new Uri(quotaSource));
                    semaphore.WaitOne();
                }

                // The dialog runs on the UI thread. Either user choice releases the waiting worker
                // thread and hides the dialog, and the worker blocks below until one of them
                // happens.
                SilverDispatcher.Send(() =>
                    {
                        // The cast requires the startup worker to implement
                        // IInteractiveBackgroundWorker.
                        IInteractiveBackgroundWorker iworker = (IInteractiveBackgroundWorker)worker;
                        QuotaRequester requester = new QuotaRequester(requestQuota, worker, customDialogContent);
                        requester.NewQuota += delegate
                            {
                                semaphore.Set();
                                iworker.HideInteractiveControl();

                            };
                        requester.DisableCache += delegate
                          {
                              semaphore.Set();
                              iworker.HideInteractiveControl();
                          };
                        iworker.ShowControl(requester, true, !string.IsNullOrEmpty(customDialogContent)); // start off with progress bar hidden if we're using a custom dialog, but without a custom dialog stay with the visible progress bar
                    });
                semaphore.WaitOne();
            }

            worker.ShowMessage("Loading Dynamic Silverlight Files.");
            DecisionsFramework.Data.DataTypes.FileInfoData[] dllInfos = SilverLibraryCache.Instance.GetDllFiles();

            IServiceFetcher fetcher = ServiceClientFactory.GetInstance().GetServiceFetcherClient();
            worker.ShowMessage("Found {0} Silverlight Dynamic Files.", dllInfos.Length);

            // this is an expensive call.  Don't put any code that doesn't require it after it.
            SilverLibraryCache.Instance.LoadLibraries(worker, fetcher, dllInfos);

            ClientEventsHandler.Initialize();
            ClientEventsHandler.StartPolling();
            AccountService.SetupSessionActionsType();

            // initializability checks
            worker.ShowMessage("Initializing Decisions Type Resolver.");
            DecisionsTypeHelper.RegisterDefinedTypeResolver(new DefinedTypeMetadataResolver());

            // Server notifications of changed or removed data types are routed to UpdateTypeBus,
            // which invalidates the cached type on a background thread.
            ClientEventsHandler.Register("DataTypeChanged", "UpdateTypeBus");
            ClientEventsHandler.Register("DataTypeRemoved", "UpdateTypeBus");
            NotificationBusRepository.GetBus("UpdateTypeBus").AddListener<string>(DecisionsTypeHelper.InvalidateDataType, MessageThreadOption.BackgroundThread);

            
            // Subclass hook, run after the libraries and type resolver are ready and before
            // culture setup.
            InitializeFurther(worker);

            UserCultureHelper.Initialize();
            UserCultureHelper.SetupCurrentCulture();
            // Culture change notifications are handled on the UI thread, where
            // OnUserCultureChanged reapplies the culture.
            ClientEventsHandler.Register("UserCultureChanged", "UpdateCultureBus");
            NotificationBusRepository.GetBus("UpdateCultureBus").AddListener<string>(OnUserCultureChanged, MessageThreadOption.UIThread);

            worker.ShowMessage("Creating Visual Root.");
            // Root visual creation must happen on the UI thread. A hosted plug-in that is not a
            // running page uses the hosted variant.
            SilverDispatcher.Send(() =>
                {
                    Action<UIElement> createRootVisualCallback = (UIElement rootVisualElement) => { OnRootVisualCreated(rootVisualElement, worker); };
                    if (this.isHosted && !this.isRunningPage)
                        this.CreateHostedRootVisual(createRootVisualCallback);
                    else
                        this.CreateRootVisual(createRootVisualCallback);
                });

            HelpSystemHelper.Initialize();

        }
     
        /// <summary>
        /// Stores the new culture name first, because SetupCurrentCulture applies the currently
        /// stored name.
        /// </summary>
        private void OnUserCultureChanged(string userCulture)
        {
            UserCultureHelper.CurrentCultureName = userCulture;
            UserCultureHelper.SetupCurrentCulture();
        }

        #endregion


        #region ISilverApplication Members

        /// <summary>
        /// Navigates the browser to the logout page, relative to the current page, from the UI
        /// thread.
        /// </summary>
        public virtual void Logout()
        {
            SilverDispatcher.Send(()=>HtmlPage.Window.Navigate(new Uri("Logout.aspx", UriKind.Relative))); 
        }
        
        /// <summary>
        /// Re-enters itself on the UI thread when called from elsewhere. Only a root that
        /// implements ISilverContext gets page initialization, which runs on a separate thread with
        /// the startup worker.
        /// </summary>
        protected virtual void OnRootVisualCreated(UIElement rootVisual, IBackgroundWorker worker)
        {
            // This is in a seperate method because it requires the Silverlight runtime to render the tree, 
            // we can use SynchronizationContext.Post afterwards to queue our creation actions without blocking the Silverlight UI
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(() => { OnRootVisualCreated(rootVisual, worker); });
                return;
            }

            ((RootVisualHolder)this.RootVisual).RootVisual = rootVisual;

            ISilverContext context = rootVisual as ISilverContext;

            UserCultureHelper.SetupCurrentCulture(); // Have to setup culture again after creating root visual in case we're saving on user preference

            if (context != null)
            {
                worker.ShowMessage("Initializing Page.");
                SilverDispatcher.StartThread(delegate()
                    {
                        context.Initialize(worker);
                    });
            }
        }

        /// <summary>
        /// Override in subclasses to add more initializer delegates
        /// </summary>
        protected virtual void InitializeFurther(IBackgroundWorker worker)
        {
            worker.ShowMessage("Done.");
        }
         

        #endregion
         

        #region Completed Worker

        /// <summary>
        /// Detaches and closes the finished worker and clears the field, so a later PerformWork
        /// builds a new one.
        /// </summary>
        private void OnWorkerCompleted(object sender, EventArgs e)
        {
            if (this.worker != null)
            {
                this.worker.Completed -= OnWorkerCompleted;
                SilverDispatcher.Send(()=>this.worker.Close());
                this.worker = null;
            }

            // The finally block sets the event even if OnApplicationInitialized throws, so this
            // thread never waits forever. Pending client events are registered only after
            // initialization has run.
            if (this.isContextValid)
            {
                using (ManualResetEvent mre = new ManualResetEvent(false))
                {
                    SilverDispatcher.Send(() =>
                    {
                        try
                        {
                            OnApplicationInitialized();
                        }
                        finally
                        {
                            mre.Set();
                        }
                    });
                    mre.WaitOne();
                    ClientEventsHandler.RegisterAllPendingEvents();
                }
            }
        }

        /// <summary>
        /// Resetting lastWindowWidth to 0 defeats the unchanged-size check in UpdatePluginSize for
        /// any nonzero width, so the new limits take effect immediately.
        /// </summary>
        public void UpdateSurfaceConstraints(double minWidth, double minHeight, bool useZoomFactor)
        {
            this.minWidth = minWidth;
            this.minHeight = minHeight;
            this.useZoomFactor = useZoomFactor;
            this.lastWindowWidth = 0;
            if(!SilverDispatcher.IsOnUIThread)
                SilverDispatcher.Send(() => this.UpdatePluginSize() );
            else
                this.UpdatePluginSize();
        }

        #endregion


        #region Unhandled Error Handler

        /// <summary>
        /// With a debugger attached, the exception is left unhandled. Otherwise it is marked
        /// handled and rethrown as a JavaScript Error in the page. Double quotes become single
        /// quotes and CRLF becomes \n so the text fits in the script string. Any failure of Eval is
        /// swallowed.
        /// </summary>
        protected virtual void OnApplicationUnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            Debug.WriteLine(e.ExceptionObject.Message);
            Debug.WriteLine(e.ExceptionObject.StackTrace);
            if (!Debugger.IsAttached)
            {
                e.Handled = true;
                try
                {
                    string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                    errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", "\\n");
                    HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight 2 Application " + errorMsg + "\");");
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns "{no session}" when the host page supplied no aspNetSessionId parameter.
        /// </summary>
        public static string AspNetSessionId
        {
            get
            {
                string aspNetSessionId = String.Empty;

                if (!Current.InitParameters.TryGetValue("aspNetSessionId", out aspNetSessionId))
                    return "{no session}";

                return aspNetSessionId;
            }
        }

        public static string ApplicationBaseURL { get; set; }

        /// <summary>
        /// LockPortal and RefreshLock do nothing when RootVisual is not a RootVisualHolder.
        /// </summary>
        public void LockPortal()
        {
            RootVisualHolder holder = this.RootVisual as RootVisualHolder;
            if (holder != null)
                holder.LockPortal();
        }

        public void RefreshLock()
        {
            RootVisualHolder holder = this.RootVisual as RootVisualHolder;
            if (holder != null)
                holder.RefreshLock();
        }

        /// <summary>
        /// Rect.Empty unless a subclass reports the content area.
        /// </summary>
        public virtual Rect GetApplicationContentRect()
        {
            return Rect.Empty;
        }

        /// <summary>
        /// Uses the account from the portal setup info when there is one. Otherwise it asks the
        /// account service with the current context.
        /// </summary>
        public Account GetCurrentAccount()
        {
            Account acc = null;
            if (UserPortalSetupInfo != null)
                acc = UserPortalSetupInfo.UserAccount;
            if (acc == null)
                acc = SilverServices.AccountService.GetCurrentAccount(SilverServices.Context);
            return acc;
        }

        public bool PortalInitializationCompleted { get; set; }
    }

}
