/*
 * Shows a folder's header text and, optionally, that folder's actions menu inside a page part. At
 * runtime or preview, InitializePart subscribes to folder-change notifications and, when
 * UseBusToUpdate is set, to a page-scoped row bus. It then loads the folder's view data off the UI
 * thread. Successful loads, whether from startup, a folder change or a row selection, are handed
 * to DisplayHeaderContent, which fills the rich text area, rebuilds the actions menu or collapses
 * the part. The split between the text and actions columns is recomputed on every measure pass and
 * whenever ShowActions changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.Design.Report.Service.Comunication;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using System.Windows.Threading;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.Design.Common;
using DecisionsFramework.ServiceLayer.Services.FormsDataService.FormLayout;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Folder.BusinessLogging;

namespace Welnotec.Components.Page
{
    public partial class FolderHeaderDataPart : SilverPart
    {
        /// <summary>
        /// Read only in SubscrbeToNotificationBus during InitializePart, so changing it after
        /// initialization does not add or remove the row listener.
        /// </summary>
        [WritableValue]
        [PropertyClassification(10, "Use notifications to update", new string[] { "Data Grid" })]
        public bool UseBusToUpdate
        {
            get { return this.useBus; }
            set
            {
                // The equality guard keeps an unchanged assignment from raising a property-changed
                // notification.
                if (this.useBus == value)
                    return;

                this.useBus = value;
                OnPropertyChanged("UseBusToUpdate");
            }
        }

        /// <summary>
        /// Joined with the page id as "&lt;PageId&gt;.&lt;BusName&gt;" to name the row channel;
        /// with the default value on a page whose id is P, the part listens on "P.SelectionBus".
        /// </summary>
        [PropertyClassification(20, "Notification group", new string[] { "Data Grid" })]
        [WritableValue]
        [PropertyHiddenByValue("UseBusToUpdate", true, false)]
        public string BusName
        {
            get { return this.busName; }
            set
            {
                if (this.busName == value)
                    return;

                this.busName = value;
                OnPropertyChanged("BusName");
            }
        }

        /// <summary>
        /// Changing it re-splits the columns through OnPropertyChanged, and it is read again on
        /// every display to decide whether an actions menu is built.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Show Actions", new string[] { "Folder Header Data Settings" })]
        public bool ShowActions
        {
            get { return this.showActions; }
            set
            {
                if (this.showActions == value)
                    return;

                this.showActions = value;
                OnPropertyChanged("ShowActions");
            }
        }

        /// <summary>
        /// When true, DisplayHeaderContent collapses the part for folders whose header holds no
        /// usable description text.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Don't Show For No Header Data", new string[] { "Folder Header Data Settings" })]
        public bool NoHeaderData
        {
            get { return this.noHeaderData; }
            set
            {
                if (this.noHeaderData == value)
                    return;

                this.noHeaderData = value;
                OnPropertyChanged("NoHeaderData");
            }
        }

        private string busName = "SelectionBus";
        private bool useBus = false;
        private bool showActions = true;
        private bool noHeaderData = false;

        public FolderHeaderDataPart()
        {
            InitializeComponent();
            this.ComponentName = "Folder Header Data";
            this.Title = "Folder Header Data";
            this.HideTitleBar = true;
        }

        /// <summary>
        /// RenderSize is used because a property change does not come with a new measure size; it
        /// holds the last rendered size.
        /// </summary>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "ShowActions")
            {
                this.ComputeColumnsWidth(this.RenderSize);
            }
        }

        /// <summary>
        /// Widths are set before the base measure so the grid measures its children against the new
        /// column definitions in the same pass.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            ComputeColumnsWidth(availableSize);
            return base.MeasureOverride(availableSize);
        }

        public override void InitializePart(PageContext context)
        {
            base.InitializePart(context);
            // The runtime state, including bus listeners and fetching, is set up only for
            // runtime and preview pages. In the designer the part is shown but does not
            // respond to input.
            switch(EnvironmentState)
            {
                case SilverEnvironmentState.Runtime:
                case SilverEnvironmentState.Preview:
                    this.InitializeRuntimeState();
                    break;
                case SilverEnvironmentState.Design:
                default:
                    IsHitTestVisible = false;
                    break;
            }
        }

        /// <summary>
        /// Below 450 pixels with actions shown, the star columns share space 6:4, so 400 pixels of
        /// star space gives about 240 for text and 160 for actions. Otherwise the actions column
        /// sizes to its content and the text takes the rest.
        /// </summary>
        private void ComputeColumnsWidth(Size size)
        {
            if (size.Width < 450)
            {
                if (showActions)
                {
                    TextPreviewColumn.Width = new GridLength(6, GridUnitType.Star);
                    ActionsColumn.Width = new GridLength(4, GridUnitType.Star);
                }
                else
                {
                    TextPreviewColumn.Width = new GridLength(1, GridUnitType.Star);
                    ActionsColumn.Width = new GridLength(1, GridUnitType.Auto);
                }
            }
            else
            {
                TextPreviewColumn.Width = new GridLength(1, GridUnitType.Star);
                ActionsColumn.Width = new GridLength(1, GridUnitType.Auto);
            }
        }

        #region Logic

        /// <summary>
        /// Listeners are added before the first load starts.
        /// </summary>
        private void InitializeRuntimeState()
        {
            this.SubscrbeToNotificationBus();
            this.InitializeAsync();
        }

        #region Background Worker methods
        /// <summary>
        /// When called on the UI thread, it restarts itself on a new thread so the caching-service
        /// call does not block the UI. It returns at once when FolderId is empty. Failures go to
        /// HandleException, and the busy flag is cleared in finally on both paths.
        /// </summary>
        private void InitializeAsync()
        {
            if (string.IsNullOrEmpty(FolderId))
                return;

            if( SilverDispatcher.IsOnUIThread )
            {
                SilverDispatcher.StartThread( InitializeAsync );
                return;
            }


            try
            {
                this.SetIsBusy(true);
                var folderData = LocalServicesHelper.CachingService.GetFolderViewData(FolderId);
                SilverDispatcher.Send(this.DisplayHeaderContent, folderData);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                this.SetIsBusy(false);
            }
        }
        #endregion

        /// <summary>
        /// Null data collapses the whole part.
        /// </summary>
        private void DisplayHeaderContent(FolderViewData folderData)
        {
            if(folderData == null)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            { 
                // The header HTML is flattened to text and split on "Description:" to judge
                // whether it carries a description. "Name: A Description: B" gives two pieces and
                // the part stays visible. "Name: A", or even "Description: B", gives one piece,
                // and with NoHeaderData set the part collapses.
                string folderDescriptionText = StringUtils.HtmlToAscii(folderData.HeaderDisplay ?? "");
                string[] split = folderDescriptionText.Split(new string[] { "Description:" }, StringSplitOptions.RemoveEmptyEntries);

                if (((string.IsNullOrEmpty(folderData.HeaderDisplay) || string.IsNullOrEmpty(folderDescriptionText) || split.Length == 1) && this.NoHeaderData))
                {
                    this.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.Visibility = Visibility.Visible;
                    
                    if (folderData != null)
                    {
                        // Built only as a fallback from the folder's name and description, for
                        // when HeaderDisplay leaves the rich area empty.
                        var folderDescription = string.Format(@"<html><body><p><span style=""font-weight:bold"">Name:</span><span> {0}</span></p><p><span style=""font-weight:bold"">Description:</span><span> {1}</span></p></body></html>", folderData.FolderName, folderData.FolderDescription);

                        // HeaderDisplay is loaded first; if that leaves the document with no
                        // blocks, the name/description fallback replaces it.
                        RichAreaUtils.SetHtml(rich, folderData.HeaderDisplay ?? string.Empty);
                        if (rich.Document.Blocks.Count == 0)
                            RichAreaUtils.SetHtml(rich, folderDescription);

                        if (ShowActions)
                        {
                            folderActions.Visibility = Visibility.Visible;

                            // parentId is null when the folder has no parents, empty when the
                            // first Parents entry is null, and otherwise that entry's FolderId.
                            string parentId = null;
                            if (folderData.Parents.Length > 0)
                                parentId = folderData.Parents[0] != null ?
                                    folderData.Parents[0].FolderId : string.Empty;

                            // Menu items come from the folder's own actions, tied to this part's
                            // FolderId and the first parent's id.
                            var items = ContextMenuItemsBuilder.BuildActions(
                                folderData.FolderActions,
                                typeof(Folder).FullName,
                                this.FolderId,
                                parentId,
                                true,
                                false,
                                false);

                            // With no actions, the method returns here. Any menu already in
                            // actionMenuHolder from an earlier folder stays in place, but
                            // folderActions is hidden so that folder's actions cannot be run.
                            if (items == null || items.Length == 0)
                            {
                                folderActions.Visibility = Visibility.Collapsed;
                                return;
                            }

                            // The menu is shown inline rather than as a popup title menu:
                            // unlimited height, pinned top-right, with no title and no icons.
                            var cm = new ContextMenuView(items);
                            cm.ContextMenuMaxHeight = double.PositiveInfinity;
                            cm.HorizontalAlignment = HorizontalAlignment.Right;
                            cm.VerticalAlignment = VerticalAlignment.Top;
                            cm.HasTitle = false;
                            cm.MenuCorners = NorbeTix.UI.Controls.Corners.None;
                            cm.Highlighted = true;
                            cm.Margin = new Thickness(1);
                            cm.HasIcons = false;
                            cm.AutoCloseMenu = true;

                            // actionMenuHolder is null after UIDispose, so a display arriving
                            // after disposal builds the menu but attaches nothing.
                            if (this.actionMenuHolder != null)
                            {
                                // The new menu takes the holder's place from whatever menu the
                                // previous folder showed.
                                this.actionMenuHolder.Child = cm;
                                cm.Show();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Destructors
        /// <summary>
        /// Hides and disposes the current menu, then nulls the holder so later DisplayHeaderContent
        /// calls cannot attach another one.
        /// </summary>
        protected override void UIDispose(bool disposing)
        {
            if (disposing)
            {
                if (this.actionMenuHolder != null)
                {
                    ContextMenuView cmv = (ContextMenuView)this.actionMenuHolder.Child;
                    if (cmv != null)
                    {
                        cmv.Hide();
                        cmv.Dispose();
                    }
                    this.actionMenuHolder.Child = null;
                    this.actionMenuHolder = null;
                }
            }
            base.UIDispose(disposing);
        }
        #endregion
        #region ElementLink notifications

        /// <summary>
        /// The row listener uses MessageThreadOption.Async. The folder-change listener is added
        /// unconditionally, even when the row bus is off.
        /// </summary>
        private void SubscrbeToNotificationBus()
        {
            if (this.UseBusToUpdate)
            {
                NotificationBusUtils.AddListener<ReportRow>(this, $"{this.Context.PageId}.{this.BusName}", this.OnReportRowChanged, MessageThreadOption.Async);
            }
            // Subscribe to notification bus:
            NotificationBusUtils.AddListener<FolderChangedMessage>(this, KnownNotificationBuses.FolderNotificationBus, this.OnFolderChanged);
        }

        /// <summary>
        /// Resolves the selected row to a folder. A non-blank string in the "entity_id" pair is
        /// looked up by id. Otherwise a non-blank "entity_name" is looked up as a child of the page
        /// context's folder. For example, a blank entity_id and an entity_name of "Reports" looks
        /// for a folder named Reports under Context.FolderId. Rows that match neither, or resolve
        /// to no folder, leave the display unchanged.
        /// </summary>
        private void OnReportRowChanged(ReportRow row)
        {
            Folder folder = null;
            // Null Data is treated as an empty list, so such a row simply resolves to nothing.
            DataPair dataPair = (row.Data ?? new DataPair[0]).FirstOrDefault(dp => dp.Name == "entity_id");
            if( dataPair == null || !(dataPair.OutputValue is String) || (string.IsNullOrWhiteSpace((String)dataPair.OutputValue)) )
            {
                dataPair = (row.Data ?? new DataPair[0]).FirstOrDefault(dp => dp.Name == "entity_name");
                if (dataPair != null && dataPair.OutputValue is String && !(string.IsNullOrWhiteSpace((String)dataPair.OutputValue)))
                {
                    FolderServiceClient folderService = new FolderServiceClient();
                    folder = folderService.GetFolderByParentIDAndName(SilverServices.Context, Context.FolderId,(String)dataPair.OutputValue);
                }
            }
            else
            {
                FolderServiceClient folderService = new FolderServiceClient();
                folder = folderService.GetByID(SilverServices.Context,(String) dataPair.OutputValue);
            }
            if (folder == null)
                return;

            var folderData = LocalServicesHelper.CachingService.GetFolderViewData(folder.FolderID);
            // SafeSend hands the data to DisplayHeaderContent, which updates the UI.
            SilverDispatcher.SafeSend(this.DisplayHeaderContent, folderData);
        }

        /// <summary>
        /// Reloads the part's own FolderId for any folder-change message, without checking which
        /// folder changed. This also replaces content shown from a row selection.
        /// </summary>
        private void OnFolderChanged(FolderChangedMessage message)
        {
            this.InitializeAsync();
        }
        #endregion
    }
}
