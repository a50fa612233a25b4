/*
 * Runs a four-page wizard that takes a database connection, then lets the user pick tables, views
 * and stored procedures from that database and saves them as a new database definition. Next and
 * Back run on background threads behind a progress window. Each forward step validates the current
 * page, checks the name and connection with the database service, then loads and caches the next
 * object list before switching pages on the UI thread. Saving creates the definition, submits the
 * selected objects, and counts completion messages from a notification bus until four parts are
 * done, then closes with a true result.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Workers;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnotec.Designers.DatabaseIntegration.Component;
using Welnotec.Designers.DatabaseIntegration.Controls;
using Binding = System.Windows.Data.Binding;
namespace Welnotec.Designers.DatabaseIntegration.Dialogs
{
    public partial class DatabaseDefinitionCreateWizard : SilverChildWindow
    {
        /// <summary>
        /// Window title pattern; SetContent fills {0} with the ToString of the page control being
        /// shown.
        /// </summary>
        private const string TITLE_FORMAT = "Integrate with database: {0}";
        /// <summary>
        /// Bus name shared by the constructor's listener and the ClientEventsHandler.Register call
        /// in SaveAndExit; both use this constant, so save results reach OnDefinitionSaved.
        /// </summary>
        private const string DATABASE_NOTIFICATION_BUS = "Database definition Notification Bus";
        private Log log = new Log(typeof(DatabaseDefinitionCreateWizard));
        /// <summary>
        /// Filled lazily by DatabaseModel from the selector's DataContext and null until first
        /// read.
        /// </summary>
        private DatabaseSelectorModel databaseModel;

        /// <summary>
        /// The four page controls; dialogContent.Content holds one of them at a time, and
        /// CurrentPage finds the page by comparing references against these fields.
        /// </summary>
        private DataBaseSelector databaseSelector;
        private TableDefinitionSelector tableSelector;
        private ViewDefinitionSelector viewSelector;
        private ProcedureSelector procedureSelector;

        /// <summary>
        /// Raw results cached from the database service; null means not fetched yet, and
        /// ClearObjectLists resets them so the next Get*Async call asks the service again.
        /// </summary>
        private DatabaseTableDefinition[] allTableDefinitions;
        private DatabaseViewDefinition[] allViewDefinitions;
        private DatabaseStoredProcedureDefinition[] allProcedureDefinitions;

        /// <summary>
        /// Selectable row wrappers built from the cached definitions and handed to the page grids;
        /// at save time only rows with IsSelected set are sent.
        /// </summary>
        private SilverTableDefinition[] tableList;
        private SilverViewDefinition[] viewList;
        private SilverProcedureInfo[] procedureList;
        /// <summary>
        /// Set once the matching page has been filled; the Load methods skip reloading while it is
        /// set, and the Save methods submit objects only for lists that were loaded.
        /// </summary>
        private bool isTableListLoaded;
        private bool isViewListLoaded;
        private bool isProcedureListLoaded;

        /// <summary>
        /// Progress window for the current operation; the Save methods and OnDefinitionSaved write
        /// messages to it, and each button click replaces it.
        /// </summary>
        private BackgroundWorker worker;
        private readonly string Title = "Integrate with database";
        private string listenerId;

        /// <summary>
        /// Parts confirmed during a save: one for the definition itself plus one each for tables,
        /// views and procedures; reaching 4 in OnDefinitionSaved ends the save.
        /// </summary>
        private int CountSavedParts;

        /// <summary>
        /// Written by ValidateContent on the UI thread and read by GoToNext on its worker thread
        /// right after.
        /// </summary>
        private bool IsValid { get; set; }

        /// <summary>
        /// Pages run Definition, Tables, Views, Procedures; the declaration order differs, and
        /// navigation follows the switches in GetNextContext and GoToBack, not the numeric values.
        /// </summary>
        private enum CreateDatabasePages
        {
            Definition,
            Tables,
            Procedures,
            Views
        }

        public DatabaseDefinitionCreateWizard()
        {
            InitializeComponent();

            tableSelector = new TableDefinitionSelector();
            viewSelector = new ViewDefinitionSelector();
            procedureSelector = new ProcedureSelector();
            databaseSelector = new DataBaseSelector();

            // Bindings use this window as source; SetContent raises change notifications for these
            // three properties so the buttons follow the current page.
            NextButton.SetBinding(VisibilityProperty, new Binding("IsNextButtonVisible") { Source = this });
            PrevButton.SetBinding(VisibilityProperty, new Binding("IsBackButtonVisible") { Source = this });
            SaveButton.SetBinding(IsEnabledProperty, new Binding("IsSaveButtonEnabled") { Source = this });

            // The wizard opens on the connection page.
            SetContent(databaseSelector);

            MinWidth = 850;
            MinHeight = 300;

            //Subscribe to the events
            listenerId = NotificationBusRepository.GetBus(DATABASE_NOTIFICATION_BUS).AddListener<DefinitionServices.Comunication.DefinitionSaved>(OnDefinitionSaved, MessageThreadOption.UIThread);
            // A closed wizard stops listening (the bus holds its listeners, so the finalizer doesn't run).
            Closed += (s, e) => NotificationBusRepository.GetBus(DATABASE_NOTIFICATION_BUS).RemoveListener(listenerId);
        }

        ~DatabaseDefinitionCreateWizard()
        {
            NotificationBusRepository.GetBus(DATABASE_NOTIFICATION_BUS).RemoveListener(listenerId);
        }

        /// <summary>
        /// Next is hidden on the procedures page, which is the last page.
        /// </summary>
        public Visibility IsNextButtonVisible
        {
            get { return dialogContent.Content != procedureSelector ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Back is hidden on the first page.
        /// </summary>
        public Visibility IsBackButtonVisible
        {
            get { return dialogContent.Content == databaseSelector && dialogContent.Content != null ? Visibility.Collapsed : Visibility.Visible; }
        }

        public bool IsSaveButtonEnabled
        {
            get { return databaseSelector != null; }
        }

        /// <summary>
        /// Every page switch goes through here so the title and button bindings stay in step;
        /// content must not be null because ToString is called on it.
        /// </summary>
        private void SetContent(object content)
        {
            dialogContent.Content = content;
            WindowTitle = string.Format(TITLE_FORMAT, content.ToString());
            OnPropertyChanged("IsSaveButtonEnabled");
            OnPropertyChanged("IsNextButtonVisible");
            OnPropertyChanged("IsBackButtonVisible");
        }

        /// <summary>
        /// Called when connection properties changed; drops the caches and loaded flags so each
        /// list is fetched again from the new database on its next visit.
        /// </summary>
        private void ClearObjectLists()
        {
            allTableDefinitions = null;
            allViewDefinitions = null;
            allProcedureDefinitions = null;

            isTableListLoaded = false;
            isViewListLoaded = false;
            isProcedureListLoaded = false;
        }

        /// <summary>
        /// Read from worker threads, so the comparison runs through SilverDispatcher.SafeSend and
        /// the captured local carries the result out; content matching no page yields Definition.
        /// </summary>
        private CreateDatabasePages CurrentPage
        {
            get
            {
                var page = CreateDatabasePages.Definition;
                SilverDispatcher.SafeSend(() =>
                {
                    if (dialogContent.Content == databaseSelector) page = CreateDatabasePages.Definition;
                    if (dialogContent.Content == tableSelector) page = CreateDatabasePages.Tables;
                    if (dialogContent.Content == viewSelector) page = CreateDatabasePages.Views;
                    if (dialogContent.Content == procedureSelector) page = CreateDatabasePages.Procedures;
                });
                return page;
            }
        }

        /// <summary>
        /// Fetched once through SilverDispatcher.Send; DataContext must be a DatabaseSelectorModel,
        /// otherwise as yields null and the subscription below throws NullReferenceException. The
        /// null check keeps the handler from being added twice.
        /// </summary>
        public DatabaseSelectorModel DatabaseModel
        {
            get
            {
                if (databaseModel == null)
                {
                    SilverDispatcher.Send(() => databaseModel = databaseSelector.DataContext as DatabaseSelectorModel);
                    databaseModel.PropertyChanged += (sender, args) =>
                    {
                        if (args.PropertyName == "DatabaseType") OnPropertyChanged("IsNextButtonVisible");
                    };
                }
                return databaseModel;
            }
        }

        /// <summary>
        /// Disables the dialog for the whole save; no Completed handler is attached here, so
        /// SaveSuccess or SaveFail closes the progress window, and SaveFail re-enables the dialog.
        /// </summary>
        private void OnSaveButtonClick(object sender, RoutedEventArgs e)
        {
            if (databaseSelector == null)
            {
                MessageDialog.Error(Title, "Object DatabaseSelector is null");
                return;
            }
            IsEnabled = false;
            worker = new BackgroundWorker();
            worker.SetWindowTitle("Saving Database...");
            worker.Show();
            worker.Start(SaveAndExit);
        }

        /// <summary>
        /// The Completed handler closes the progress window and re-enables the dialog whatever the
        /// validation outcome was.
        /// </summary>
        private void NextButtonClick(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            worker = new BackgroundWorker();
            worker.SetWindowTitle("Validating...");
            worker.Completed += (s, a) => SilverDispatcher.Send(() =>
                { 
                   worker.Close();
                   IsEnabled = true;
                });
            worker.Show();
            worker.Start(GoToNext);
        }

        /// <summary>
        /// Same pattern as Next, moving one page back.
        /// </summary>
        private void PrevButtonClick(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            worker = new BackgroundWorker();
            worker.SetWindowTitle("Validating...");
            worker.Completed += (s, a) => SilverDispatcher.Send(() =>
                {
                    worker.Close();
                    IsEnabled = true;
                });
            worker.Show();
            worker.Start(GoToBack);
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Called from OnDefinitionSaved on the UI thread once all four parts are confirmed.
        /// </summary>
        private void SaveSuccess()
        {
            if (worker.IsShown) worker.Close();
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Leaves the dialog open and enabled so the user can correct input and save again.
        /// </summary>
        private void SaveFail(string errorMessage)
        {
            if (worker.IsShown) worker.Close();
            IsEnabled = true;
            log.LogError(this, errorMessage);
            MessageDialog.Error(Title, errorMessage);
        }

        #region Save

        /// <summary>
        /// Inside this method worker is the parameter, while SaveTables, SaveViews and
        /// SaveProcedures use the field set in OnSaveButtonClick. A call on the UI thread restarts
        /// itself on a new thread, so the blocking service calls below stay off the UI thread.
        /// </summary>
        private void SaveAndExit(IBackgroundWorker worker)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(SaveAndExit, worker);
                return;
            }

            try
            {
                // Reset before any part can be counted, so a retry after a failure starts from
                // zero.
                CountSavedParts = 0;
                // ValidateContent shows page errors itself; ValidateData throws on a missing or
                // duplicate name or a failed connection, and the catch turns that into SaveFail.
                SilverDispatcher.Send(() => ValidateContent(dialogContent.Content));
                ValidateData();

                worker.ShowMessage("Saving the Database Definition...");
                var databaseId = SilverServices.DatabaseService.CreateDatabaseData(SilverServices.Context, DatabaseModel.DatabaseType, DatabaseModel.ConnectionString,
                   DatabaseModel.DatabaseDataName, DatabaseModel.AgentId, DatabaseModel.UseCurrentDatabase, DatabaseModel.FlowId);
                // Ties the new definition id to the bus the constructor listens on.
                ClientEventsHandler.Register(databaseId, DATABASE_NOTIFICATION_BUS);
                // Counts the definition itself as part one.
                SilverDispatcher.Send(() => CountSavedParts++);
                worker.ShowMessage("Saving the Database Definition is finished");

                // Each call either counts its part at once, when that list was never loaded, or
                // submits the selection and leaves counting to a DefinitionSaved message. Example:
                // only the tables page visited gives 1 for the definition, views and procedures
                // raise it to 3, and the tables message makes 4.
                SaveTables(databaseId);
                SaveViews(databaseId);
                SaveProcedures(databaseId);

            }
            catch (Exception ex)
            {
                // Any failure, validation included, goes to SaveFail on the UI thread.
                SilverDispatcher.Send(() => SaveFail(ex.Message));
            }
        }

        /// <summary>
        /// The tables page was never opened, so there is nothing to add; success is reported
        /// directly so the part count still reaches 4.
        /// </summary>
        private void SaveTables(string databaseId)
        {
            if (!isTableListLoaded)
            {
                SilverDispatcher.Send(() => OnDefinitionSaved(new DefinitionServices.Comunication.DefinitionSaved() { IsSuccsess = true }));
            }
            else
            {
                worker.ShowMessage("Create Table Definitions ...");
                // Only rows ticked in the grid are converted and sent; if tableList is null an
                // empty array goes to the service.
                var selectedTables = tableList != null
                    ? tableList.Where(t => t.IsSelected).Select(t => t.GetTableDefinition()).ToArray()
                    : new DatabaseTableDefinition[0];
                SilverServices.DatabaseService.AddTables(SilverServices.Context, databaseId, selectedTables);
            }
            ClientEventsHandler.GetNow();

        }

        /// <summary>
        /// Same flow as SaveTables, applied to views.
        /// </summary>
        private void SaveViews(string databaseId)
        {
            if (!isViewListLoaded)
            {
                SilverDispatcher.Send(() => OnDefinitionSaved(new DefinitionServices.Comunication.DefinitionSaved() { IsSuccsess = true }));
            }
            else
            {
                worker.ShowMessage("Create View Definitions ...");
                var selectedViews = viewList != null
                    ? viewList.Where(t => t.IsSelected).Select(t => t.GetViewDefinition()).ToArray()
                    : new DatabaseViewDefinition[0];
                SilverServices.DatabaseService.AddViews(SilverServices.Context, databaseId, selectedViews);
            }
            ClientEventsHandler.GetNow();

        }

        /// <summary>
        /// Same flow as SaveTables, applied to stored procedures.
        /// </summary>
        private void SaveProcedures(string databaseId)
        {
            if (!isProcedureListLoaded)
            {
                SilverDispatcher.Send(() => OnDefinitionSaved(new DefinitionServices.Comunication.DefinitionSaved() { IsSuccsess = true }));
            }
            else
            {
                worker.ShowMessage("Create Procedure Definitions ...");
                var selectedProcedures = procedureList != null
                    ? procedureList.Where(p => p.IsSelected).Select(p => p.GetProcedureDefinition()).ToArray()
                    : new DatabaseStoredProcedureDefinition[0];
                if (procedureList == null) SilverDispatcher.Send(() => CountSavedParts++);
                SilverServices.DatabaseService.AddProcedures(SilverServices.Context, databaseId, selectedProcedures);
            }
            ClientEventsHandler.GetNow();

        }
        #endregion

        #region Wizard

        /// <summary>
        /// Page validation runs on the UI thread; only if it passes do the data checks and page
        /// load run on this worker thread. Errors are shown through ShowErrorMessage and the wizard
        /// stays on the current page.
        /// </summary>
        private void GoToNext(IBackgroundWorker worker)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(GoToNext, worker);
                return;
            }

            log.LogDebug(this, "Validating..");
            worker.ShowMessage("Validating...");
            SilverDispatcher.Send(() => ValidateContent(dialogContent.Content));

            if (IsValid)
            {
                try
                {
                    ValidateData();
                    GetNextContext();
                }
                catch (Exception ex)
                {
                    log.LogError(this, ex);
                    ShowErrorMessage(ex);
                }
            }
        }

        /// <summary>
        /// Maps Tables to Definition, Views to Tables and Procedures to Views; on the Definition
        /// page nothing happens. Going back neither validates nor reloads anything.
        /// </summary>
        private void GoToBack(IBackgroundWorker worker)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(GoToBack, worker);
                return;
            }

            object content = null;
            switch (CurrentPage)
            {
                case CreateDatabasePages.Tables: content = databaseSelector;
                    break;
                case CreateDatabasePages.Views: content = tableSelector;
                    break;
                case CreateDatabasePages.Procedures: content = viewSelector;
                    break;
            }
            if (content == null) return;
            SilverDispatcher.Send(() => SetContent(content));
        }

        /// <summary>
        /// Content that does not implement IValidableEditor counts as valid; otherwise all errors
        /// are joined one per line into a single dialog. Must run on the UI thread, which is why
        /// callers wrap it in Send.
        /// </summary>
        private bool ValidateContent(object content)
        {
            var validableObj = content as IValidableEditor;
            var errors = new string[0];
            if (validableObj != null)
            {
                errors = validableObj.Validate(true);
            }
            if (ArrayUtilities.IsEmpty(errors))
            {
                IsValid = true;
            }
            else
            {
                IsValid = false;
                MessageDialog.Error(Title, String.Join(Environment.NewLine, errors));
            }
            return IsValid;
        }

        /// <summary>
        /// Checks in order: name, connection string (not required with UseCurrentDatabase), name
        /// uniqueness on the service, then a live connection test. Each failure throws, so later
        /// checks run only after the earlier ones pass.
        /// </summary>
        private void ValidateData()
        {
            //1. check if the name is provided.
            if (string.IsNullOrWhiteSpace(DatabaseModel.DatabaseDataName))
                throw new Exception("Database name is not provided");
            //2 check connection string
            if (!DatabaseModel.UseCurrentDatabase && string.IsNullOrWhiteSpace(DatabaseModel.ConnectionString))
                throw new Exception("Connection string is not provided");
            log.LogDebug(this, "Checking the uniqueness of the Database Definition Name");
            worker.ShowMessage("Checking the uniqueness of the Database Definition Name");
            if (SilverServices.DatabaseService.ExistsDatabaseByName(SilverServices.Context,DatabaseModel.DatabaseDataName))
                throw new Exception(String.Format("Database Definition with the name '{0}' already exists", DatabaseModel.DatabaseDataName));
            log.LogDebug(this, String.Format("Testing database connection: {0}", DatabaseModel.ConnectionString));
            worker.ShowMessage(String.Format("Testing database connection: {0}", DatabaseModel.ConnectionString));
            var requestId =
                SilverServices.DatabaseService.StartTestConnection(SilverServices.Context, DatabaseModel.DatabaseType, DatabaseModel.ConnectionString,DatabaseModel.AgentId, DatabaseModel.UseCurrentDatabase);

            // Callbacks in order are success (nothing to do), timeout and failure; the last two
            // throw, so a timeout or failed connection aborts ValidateData.
            AsyncRequestHelper.WaitForDatabaseServiceRequest(requestId, 2000, 7, () => { }, () =>
            {
                var ex = new BusinessRuleException(string.Format(
                    "Timeout exceeded waiting for the request {0} to be completed.", requestId));
                throw ex;
            }, () =>
            {
                throw new Exception("Failed to connect to database");
            });
        }

        /// <summary>
        /// Forward mapping; the Procedures page has no case because it is the last page and Next is
        /// hidden there.
        /// </summary>
        private void GetNextContext()
        {
            switch (CurrentPage)
            {
                case CreateDatabasePages.Definition:
                    // if connection string was changed, clear the object cache
                    if (databaseSelector.IsConnectionPropertyChanged)
                        ClearObjectLists();                   
                    LoadTableListAndGoToSelector();
                    break;
                case CreateDatabasePages.Tables: 
                    LoadViewListAndGoToSelector();
                    break;
                case CreateDatabasePages.Views: 
                    LoadProcedureListAndGoToSelector();
                    break;
            }
        }

        /// <summary>
        /// Runs on a worker thread; reloads when the connection changed or the list was never
        /// loaded, otherwise reshows the existing grid with the user's ticks intact. Filling the
        /// grid, setting the flag and switching the page happen together in one UI-thread call.
        /// </summary>
        private void LoadTableListAndGoToSelector()
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(LoadTableListAndGoToSelector);
                return;
            }

            try
            {
                // if connection string was changed, recreate the objects list
                if (databaseSelector.IsConnectionPropertyChanged || !isTableListLoaded)
                {
                    worker.ShowMessage("Loading table list");
                    var tableDefinitions = 
                        GetAllTableDefinitionsAsync().Select(table => new SilverTableDefinition(table)).ToArray();
                    SilverDispatcher.Send(() =>
                    {
                        tableList = tableDefinitions.ToArray();
                        tableSelector.InitGrid(tableList);
                        isTableListLoaded = true;
                        // Cleared only after tables reload; views and procedures still reload
                        // later because GetNextContext already cleared their flags through
                        // ClearObjectLists.
                        databaseSelector.IsConnectionPropertyChanged = false;
                        SetContent(tableSelector);
                    });
                }
                else
                    SilverDispatcher.Send(() =>
                    {
                        SetContent(tableSelector);
                    });
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Same as the table loader but for views, and it leaves IsConnectionPropertyChanged
        /// untouched.
        /// </summary>
        private void LoadViewListAndGoToSelector()
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(LoadViewListAndGoToSelector);
                return;
            }

            try
            {
                // if connection string was changed, recreate the objects list
                if (databaseSelector.IsConnectionPropertyChanged || !isViewListLoaded)
                {
                    worker.ShowMessage("Loading view list");
                    var viewDefinitions =
                        GetAllViewDefinitionsAsync().Select(view => new SilverViewDefinition(view)).ToArray();
                    SilverDispatcher.Send(() =>
                    {
                        viewList = viewDefinitions.ToArray();
                        viewSelector.InitGrid(viewList);
                        isViewListLoaded = true;
                        SetContent(viewSelector);
                    });
                }
                else
                    SilverDispatcher.Send(() =>
                        {
                            SetContent(viewSelector);
                        });

            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Same as the view loader, with duplicate procedure names made distinct before the rows
        /// are wrapped.
        /// </summary>
        private void LoadProcedureListAndGoToSelector()
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(LoadProcedureListAndGoToSelector);
                return;
            }

            try
            {
                // if connection string was changed, recreate the objects list
                if (databaseSelector.IsConnectionPropertyChanged || !isProcedureListLoaded)
                {
                    worker.ShowMessage("Loading procedure list");
                    var allProcedures = GetAllProcedureDefinitionsAsync();
                    // Renames in place inside the cached array, so the cached definitions keep the
                    // new names when the list is rebuilt later.
                    EnsureNameUnicue(allProcedures);
                    var allSilverProcedures =
                        allProcedures.Select(sp => new SilverProcedureInfo(sp)).ToArray();
                    SilverDispatcher.Send(() =>
                        {
                            procedureList = allSilverProcedures;
                            procedureSelector.InitGrid(allSilverProcedures);
                            isProcedureListLoaded = true;
                            SetContent(procedureSelector);
                        });
                }
                else
                    SilverDispatcher.Send(() =>
                    {
                        SetContent(procedureSelector);
                    });
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Moves the error dialog to the UI thread; used from catch blocks that run on worker
        /// threads.
        /// </summary>
        private void ShowErrorMessage(Exception ex)
        {
            SilverDispatcher.Send(() => { MessageDialog.Error(Title, ex.Message); });
        }

        /// <summary>
        /// Gives repeated EntityName values a suffix with their position among the repeats; the
        /// first keeps its name. Example: A, A, B, A becomes A, A [1], B, A [2]; later outer passes
        /// find the renamed entries unique and skip them.
        /// </summary>
        private void EnsureNameUnicue(DatabaseStoredProcedureDefinition[] procedures)
        {
            int counter;
            foreach (var proc in procedures)
            {
                counter = 0;
                var equalNamedProcedures = procedures.Where(p => p.EntityName == proc.EntityName).ToArray();
                if(equalNamedProcedures.Count() <= 1)continue;
                foreach (var p in equalNamedProcedures)
                {
                    if (counter != 0)
                        p.EntityName = string.Format("{0} [{1}]", p.EntityName, counter);
                    counter++;
                }
                
            }
        }

        #endregion

        #region Events handling

        /// <summary>
        /// Runs on the UI thread, from the bus (listener added with the UIThread option) and from
        /// the Save methods through Send. A failure from any part ends the save through SaveFail; a
        /// success counts a part, closes the wizard at 4, and otherwise shows the message text as
        /// progress.
        /// </summary>
        private void OnDefinitionSaved(DefinitionServices.Comunication.DefinitionSaved obj)
        {
            if (!obj.IsSuccsess)
                SaveFail(obj.ErrorMessage);
            else
            {
                CountSavedParts++;
                if (CountSavedParts == 4)
                    SaveSuccess();
                else
                    worker.ShowMessage(obj.ErrorMessage);
            }
        }

        #endregion

        #region Async API methods

        /// <summary>
        /// Returns the cached tables, or requests them from the service and waits; the field is
        /// read right after the helper returns, so the success callback must have run by then.
        /// Timeout and error callbacks throw, and the exception reaches the Load method's catch.
        /// </summary>
        private DatabaseTableDefinition[] GetAllTableDefinitionsAsync()
        {
            if (allTableDefinitions == null)
            {
                var requestId = SilverServices.DatabaseService.StartGetAllTableDefinitions(
                    SilverServices.Context, DatabaseModel.DatabaseType, DatabaseModel.ConnectionString,DatabaseModel.AgentId, DatabaseModel.UseCurrentDatabase, DatabaseModel.FlowId);

                AsyncRequestHelper.WaitForDatabaseServiceRequest(requestId, 5000, 10,
                    () =>
                    {
                        allTableDefinitions = SilverServices.DatabaseService.GetGetAllTableDefinitionsResult(SilverServices.Context, requestId);
                    },
                    () => { throw new Exception(string.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId)); },
                    () =>
                    {
                        var errorMessage =
                            SilverServices.DatabaseService.GetRequestError(SilverServices.Context, requestId);
                        throw new Exception(string.Format("Error occurred getting all table definitions due to an error: {0}", errorMessage));
                    }
                );
            }
            return allTableDefinitions;
        }

        /// <summary>
        /// Same caching and waiting as GetAllTableDefinitionsAsync, for views.
        /// </summary>
        private DatabaseViewDefinition[] GetAllViewDefinitionsAsync()
        {
            if (allViewDefinitions == null)
            {
                var requestId = SilverServices.DatabaseService.StartGetAllViewDefinitions(
                    SilverServices.Context, DatabaseModel.DatabaseType, DatabaseModel.ConnectionString,DatabaseModel.AgentId, DatabaseModel.UseCurrentDatabase, DatabaseModel.FlowId);
                AsyncRequestHelper.WaitForDatabaseServiceRequest(requestId, 5000, 10,
                    () =>
                    {
                        allViewDefinitions = SilverServices.DatabaseService.GetGetAllViewDefinitionsResult(SilverServices.Context, requestId);
                    },
                    () => { throw new Exception(string.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId)); },
                    () =>
                    {
                        var errorMessage =
                            SilverServices.DatabaseService.GetRequestError(SilverServices.Context, requestId);
                        throw new Exception(string.Format("Error occurred getting all views due to an error: {0}", errorMessage));
                    }
                );
            }
            return allViewDefinitions;
        }

        /// <summary>
        /// Same caching and waiting as GetAllTableDefinitionsAsync, for stored procedures.
        /// </summary>
        private DatabaseStoredProcedureDefinition[] GetAllProcedureDefinitionsAsync()
        {
            if (allProcedureDefinitions == null)
            {
                string requestId = SilverServices.DatabaseService.StartGetAllProcedureDefinitions(
                    SilverServices.Context, DatabaseModel.DatabaseType, DatabaseModel.ConnectionString,DatabaseModel.AgentId, DatabaseModel.UseCurrentDatabase, DatabaseModel.FlowId);
                AsyncRequestHelper.WaitForDatabaseServiceRequest(requestId, 5000, 10,
                    () =>
                    {
                        allProcedureDefinitions = SilverServices.DatabaseService.GetGetAllProcedureDefinitionsResult(SilverServices.Context, requestId);
                    },
                    () => { throw new Exception(string.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId)); },
                    () =>
                    {
                        var errorMessage =
                            SilverServices.DatabaseService.GetRequestError(SilverServices.Context, requestId);
                        throw new Exception(string.Format("Error occurred getting all procedures due to an error: {0}", errorMessage));
                    }
                );
            }
            return allProcedureDefinitions;
        }

        #endregion

    }
}
