/*
 * Lists a folder's items, drawn from a configurable entities report, with an add-document button
 * and a filter for rows flagged as hidden. UpdateList works in two halves. The parameterless
 * overload moves itself off the UI thread, reads the folder id, shows or collapses the add button
 * from the account's folder permission, and loads the report's raw rows. It then hands those rows
 * to the UI-thread overload, which refills the bound collection, skipping hidden rows unless
 * showHidden is set, and restyles the filter labels. A refresh happens on Runtime or Preview
 * initialization, on runtime edits to the report or field-name properties, on a folder-changed
 * message for the current folder, on any action message, and on either filter link. The add button
 * looks up the folder's add action from cached folder view data and runs it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Actions;
using DecisionsFramework.Design.Properties.Attributes;
using NotificationBus = NorbeTix.UI.NotificationBusUtils;
using System.ComponentModel;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Forms;
using Welnotec.Components.Page.Activity;
using System.Collections.ObjectModel;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.SL;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Providers;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Core;
using Welnotec.Components.Page.ReportViewer;

namespace Welnotec.Components.Page.Resources
{
    public partial class ResourcesViewer : SilverPart, IElementLinkProvider
    {
        /// <summary>
        /// Empty means no report is configured: GetElementUsages then reports nothing, and
        /// UpdateList loads no rows.
        /// </summary>
        private string entitiesReportId = string.Empty;
        [WritableValue]
        [PropertyClassification(0, "Entities report", "Reports")]
        [ReportPickerEditor]
        public string EntitiesReportId
        {
            get
            {
                return entitiesReportId;
            }

            set
            {
                // Equal values return early, so no PropertyChanged fires, and at runtime the
                // OnPropertyChanged override does not reload the report.
                if (entitiesReportId == value)
                    return;
                entitiesReportId = value;
                OnPropertyChanged("EntitiesReportId");
            }
        }

        /// <summary>
        /// This and the next two field names are the report columns passed to each
        /// FolderActivityItem.
        /// </summary>
        private string idFieldName = "id";
        [PropertyClassification(10, "ID field name", "Reports", "Fields - Actions")]
        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        public string IdFieldName
        {
            get
            {
                return idFieldName;
            }
            set
            {
                if (idFieldName == value)
                    return;
                idFieldName = value;
                OnPropertyChanged("IdFieldName");
            }
        }

        private string shortTypeNameFieldName = "entity_type_short_name";
        [PropertyClassification(11, "Short type name field name", "Reports", "Fields - Actions")]
        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        public string ShortTypeNameFieldName
        {
            get
            {
                return shortTypeNameFieldName;
            }
            set
            {
                if (shortTypeNameFieldName == value)
                    return;
                shortTypeNameFieldName = value;
                OnPropertyChanged("ShortTypeNameFieldName");
            }
        }

        private string entityFieldName = "entity_name";
        [WritableValue]
        [PropertyClassification(12, "Entity field name", "Reports", "Fields - Display")]
        public string EntityFieldName
        {
            get
            {
                return entityFieldName;
            }
            set
            {
                if (entityFieldName == value)
                    return;
                entityFieldName = value;
                OnPropertyChanged("EntityFieldName");
            }
        }

        /// <summary>
        /// Only controls whether the "show hidden" link is visible. Rows are still filtered by
        /// HiddenFieldName when this is false.
        /// </summary>
        private bool showHiddenLink = false;
        [WritableValue]
        [PropertyClassification(13, "Show Hidden Link", "Reports", "Fields - Display")]
        public bool ShowHiddenLink
        {
            get
            {
                return showHiddenLink;
            }
            set
            {
                if (showHiddenLink == value)
                    return;
                showHiddenLink = value;
                OnPropertyChanged("ShowHiddenLink");
            }
        }

        /// <summary>
        /// Column whose value marks a row as hidden. The filter in UpdateList(rows) reads it
        /// whatever ShowHiddenLink is set to.
        /// </summary>
        private string hiddenFieldName = "hidden";
        [PropertyClassification(14, "Hidden field name", "Reports", "Fields - Display")]
        [WritableValue]
        [PropertyHiddenByValue("ShowHiddenLink", true, false)]
        public string HiddenFieldName
        {
            get
            {
                return hiddenFieldName;
            }
            set
            {
                if (hiddenFieldName == value)
                    return;
                hiddenFieldName = value;
                OnPropertyChanged("HiddenFieldName");
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Returns null rather than an empty array when no report is set; otherwise it returns
            // one usage with the role "Entities Report".
            return string.IsNullOrWhiteSpace(EntitiesReportId) ? null : new ElementUsageData[] { new ElementUsageData { ToEntityId = EntitiesReportId, Role = "Entities Report" } };
        }

        /// <summary>
        /// Bound to the list in the constructor; it is cleared and refilled only by the UI-thread
        /// UpdateList overload.
        /// </summary>
        private ObservableCollection<FolderActivityItem> items = new ObservableCollection<FolderActivityItem>();
        /// <summary>
        /// Set by the two filter links; while false, rows flagged hidden are left out of the list.
        /// </summary>
        private bool showHidden;
        public ResourcesViewer()
        {
            // Required to initialize variables
            InitializeComponent();
            list.ItemsSource = items;
            Title = "Resources";
            this.ComponentName = " Resources";

        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // ShowHiddenLink and HiddenFieldName are not in this list, so changing them does not
            // reload until the next refresh.
            if (e.PropertyName == "EntitiesReportId" || e.PropertyName == "EntityFieldName" ||
                    e.PropertyName == "ShortTypeNameFieldName" ||
                    e.PropertyName == "IdFieldName")
            {
                // Reloads only at runtime, not in preview, even though preview also loads the list
                // on initialization.
                if (EnvironmentState == SilverEnvironmentState.Runtime)
                    UpdateList();
            }
        }

        public override void InitializePart(PageContext context)
        {
            base.InitializePart(context);
            switch (EnvironmentState)
            {
                case SilverEnvironmentState.Runtime:
                case SilverEnvironmentState.Preview:
                    InitializeResourcesViewPart();
                    break;
                case SilverEnvironmentState.Unknown:
                case SilverEnvironmentState.Design:
                default:
                    // Design, unknown and any other state make the part inert to clicks.
                    LayoutRoot.IsHitTestVisible = false;
                    break;
            }
        }

        protected override void SubscribeToNotificationBusEvents()
        {
            NotificationBus.AddListener<FolderChangedMessage>(this, KnownNotificationBuses.FolderNotificationBus, OnFolderChanged, MessageThreadOption.SafeThread);
            NotificationBus.AddListener<ActionMessage>(this, KnownNotificationBuses.ActionsNotificationBus, OnActionCompleted, MessageThreadOption.SafeThread);
        }

        private void OnActionCompleted(ActionMessage message)
        {
            // Re-enables the add button that AddDocument_Click disabled. This happens on any
            // action message, not only one for this folder.
            btnAddDocument.IsEnabled = true;
            SilverDispatcher.StartSafeThread(() => UpdateList());
        }

        private void OnFolderChanged(FolderChangedMessage message)
        {
            PageContext providedContext = this.GetProvidedStuff<PageContext>();
            string folderId = providedContext == null ? string.Empty : providedContext.FolderId;
            // Ignores changes to other folders. With no PageContext the folder id is empty, so
            // only a message with an empty folder id would match.
            if(message.FolderId == folderId)
            {
                SilverDispatcher.StartSafeThread(() => UpdateList());
            }
        }

        private void InitializeResourcesViewPart()
        {
            UpdateList();
            SubscribeToNotificationBusEvents();
        }

        private void UpdateList()
        {
            // Restarts itself on a background thread so the permission and report service calls
            // below stay off the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(new Action(UpdateList));
                return;
            }

            string folderId = string.Empty;
            // Context is read on the UI thread through Send, and the captured folderId is used
            // right after, so this relies on Send finishing before it returns.
            SilverDispatcher.Send(() => { folderId = Context == null ? string.Empty : Context.FolderId; });

            ReportRow[] rows = null;
            // With no folder id, rows stays null, the add button's visibility is left as is, and
            // the list ends up empty.
            if (!string.IsNullOrEmpty(folderId))
            {
                FolderPermission permission = SilverServices.FolderService.GetAccountEffectivePermission(SilverServices.Context, folderId, LocalServicesHelper.AccountService.Account.AccountID);
                SilverDispatcher.Send(() =>
                {
                    // A bitwise test, so a permission that combines Execute with other flags still
                    // shows the button.
                    if ((permission & FolderPermission.Execute) == FolderPermission.Execute)
                    {
                        btnAddDocument.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnAddDocument.Visibility = Visibility.Collapsed;
                    }
                });
                
                string effectiveEntitiesReportId = string.IsNullOrEmpty(EntitiesReportId) ? string.Empty : EntitiesReportId;
                if (!string.IsNullOrEmpty(effectiveEntitiesReportId))
                {
                    var reportViewResult = SilverServices.ReportViewService.LoadReportRawData(SilverServices.Context, effectiveEntitiesReportId, folderId);
                    if(reportViewResult != null)
                        rows = reportViewResult.Rows;
                }
            }

            // The cast selects the overload that takes rows, which runs on the UI thread.
            SilverDispatcher.Send((Action<ReportRow[]>)UpdateList, rows);
        }

        private void UpdateList(ReportRow[] rows)
        {
            if (!SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method can only be called on the ui thread.");

            items.Clear();
            // A null rows array and null rows are skipped, and a row with null Data is treated as
            // having no columns.
            foreach (ReportRow reportRow in rows ?? new ReportRow[0])
            {
                if (reportRow == null)
                    continue;

                DataPair[] columns = reportRow.Data;
                if (columns == null) { columns = new DataPair[0]; }

                DataPair hiddenColumn = columns.FirstOrDefault(dp => dp.Name == HiddenFieldName);
                // A row is hidden only when the hidden column exists and converts to true. A
                // missing column or a null value counts as visible.
                bool isHidden = hiddenColumn != null && Convert.ToBoolean(hiddenColumn.OutputValue);

                if (!showHidden && isHidden)
                {
                    continue;
                }

                items.Add(new FolderActivityItem(reportRow, IdFieldName, ShortTypeNameFieldName, EntityFieldName));
            }

            // Link visibility and label styles are reapplied on every refresh. The active style
            // marks whichever filter, all or hidden, is in effect.
            hlbShowHidden.Visibility = ShowHiddenLink ? Visibility.Visible : Visibility.Collapsed;
            if (showHidden)
            {
                ThemeManager.SetStyleKey(tbAll, "AssignmentLabelInActiveTextBlock");
                ThemeManager.SetStyleKey(tbShowHidden, "AssignmentLabelActiveTextBlock");
            }
            else
            {
                ThemeManager.SetStyleKey(tbAll, "AssignmentLabelActiveTextBlock");
                ThemeManager.SetStyleKey(tbShowHidden, "AssignmentLabelInActiveTextBlock");
            }
        }

        private void AddDocument_Click(object sender, RoutedEventArgs e)
        {
            // Disabled to block repeat clicks. It is re-enabled here on a missing folder id, or
            // later by OnActionCompleted.
            btnAddDocument.IsEnabled = false;
            string folderId = Context == null ? string.Empty : Context.FolderId;
            if(string.IsNullOrEmpty(folderId))
            {
                MessageDialog.Show("FolderId could not be found.", MessageDialogIcon.Error);
                btnAddDocument.IsEnabled = true;
                return;
            }
            // AddDocument requires a non-UI thread because it queries the caching service.
            SilverDispatcher.StartSafeThread(new Action<string>(AddDocument), folderId);
        }

        private void AddDocument(string folderId)
        {
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called on the UI thread.");

            FolderViewData folderViewData = LocalServicesHelper.CachingService.GetFolderViewData(folderId);
            if (folderViewData == null)
                throw new InvalidOperationException("FolderViewData not found in local caching service.");

            // Uses the first folder action flagged IsGetTitleDescriptionAndFileAction. Each failed
            // lookup throws on the background thread instead of showing a dialog.
            ActionHeader addAction = (folderViewData.ActionHeaders ?? new ActionHeader[0]).FirstOrDefault(a => a.IsGetTitleDescriptionAndFileAction);
            if (addAction == null)
                throw new InvalidOperationException("No valid action to add a document found.");

            // The command runs on the UI thread against the Folder entity type, with the folder id
            // as the entity id.
            SilverDispatcher.Send((a, i) =>
            {
                ActionHelper.ExecuteCommand(a, SilverServices.Context, typeof(DecisionsFramework.ServiceLayer.Services.Folder.Folder).FullName, folderId, string.Empty);
            }, addAction, folderId);
        }

        private void hlbAll_Click(object sender, RoutedEventArgs e)
        {
            // Both links set the filter flag and then reload from the service rather than
            // re-filtering the current items.
            showHidden = false;
            UpdateList();
        }

        private void hlbShowHidden_Click(object sender, RoutedEventArgs e)
        {
            showHidden = true;
            UpdateList();
        }
    }
}
