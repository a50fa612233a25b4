/*
 * Shows a folder's activity as a list built from one of two configurable reports, lets the user
 * post a rich-text comment to the folder, and starts the folder's add-document action. The folder
 * comes from the PageContext given to the component. Report ids and the row column names are
 * designer-writable properties, and changing them reloads the list at runtime. Loading runs in two
 * halves: UpdateList() fetches report rows off the UI thread, then hands them to UpdateList(rows),
 * which rebuilds the bound items on the UI thread. Two check boxes choose the report, and a
 * folder-change message for the same folder or a posted comment triggers a reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Resources;
using System.Windows.Threading;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Comment;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.ConfigurationStorage.Serialization;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities.Expressions;
using DecisionsFramework.Design.Report.ServiceInterface;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services.Folder.Attachment;
using NorbeTix.UI.Actions;
using Welnotec.Components.Page.ReportViewer;
namespace Welnotec.Components.Page.Activity
{
    public partial class FolderActivityViewPart : SilverFormComponentBase, IElementLinkProvider
    {
        /// <summary>
        /// Report loaded while activityType is Comments; assigning the current value returns early,
        /// so no change is raised and no reload happens.
        /// </summary>
        [WritableValue, PropertyClassification(0, "Comments report", "Reports"), ReportPickerEditor]
        public string CommentsReportId
        {
            get { return this.commentsReportId; }
            set
            {
                if (this.commentsReportId == value)
                    return;
                this.commentsReportId = value;
                OnPropertyChanged("CommentsReportId");
            }
        }

        /// <summary>
        /// Report loaded while activityType is All; an unchanged value is ignored just like
        /// CommentsReportId.
        /// </summary>
        [WritableValue, PropertyClassification(1, "All entities report", "Reports"), ReportPickerEditor]
        public string AllEntitiesReportId
        {
            get { return this.allEntitiesReportId; }
            set
            {
                if (this.allEntitiesReportId == value)
                    return;
                this.allEntitiesReportId = value;
                OnPropertyChanged("AllEntitiesReportId");
            }
        }
        
        /// <summary>
        /// This and the following column-name properties are passed to every FolderActivityItem
        /// built from a report row; the Display group holds shown fields and the Actions group
        /// holds id and type fields.
        /// </summary>
        [WritableValue, PropertyClassification(10, "Date field name", "Reports", "Fields - Display")]
        public string DateFieldName
        {
            get { return this.dateFieldName; }
            set
            {
                if (this.dateFieldName == value)
                    return;
                this.dateFieldName = value;
                OnPropertyChanged("DateFieldName");
            }
        }

        [WritableValue, PropertyClassification(11, "Author field name", "Reports", "Fields - Display")]
        public string AuthorFieldName
        {
            get { return this.authorFieldName; }
            set
            {
                if (this.authorFieldName == value)
                    return;
                this.authorFieldName = value;
                OnPropertyChanged("AuthorFieldName");
            }
        }

        [WritableValue, PropertyClassification(12, "Details field name", "Reports", "Fields - Display")]
        public string DetailsFieldName
        {
            get { return this.detailsFieldName; }
            set
            {
                if (this.detailsFieldName == value)
                    return;
                this.detailsFieldName = value;
                OnPropertyChanged("DetailsFieldName");
            }
        }

        [WritableValue, PropertyClassification(10, "ID field name", "Reports", "Fields - Actions")]
        public string IdFieldName
        {
            get { return this.idFieldName; }
            set
            {
                if (this.idFieldName == value)
                    return;
                this.idFieldName = value;
                OnPropertyChanged("IdFieldName");
            }
        }

        [WritableValue, PropertyClassification(11, "Short type name field name", "Reports", "Fields - Actions")]
        public string ShortTypeNameFieldName
        {
            get { return this.shortTypeNameFieldName; }
            set
            {
                if (this.shortTypeNameFieldName == value)
                    return;
                this.shortTypeNameFieldName = value;
                OnPropertyChanged("ShortTypeNameFieldName");
            }
        }

        /// <summary>
        /// Defaults in effect until a designer sets the matching properties above.
        /// </summary>
        private string commentsReportId = "e51ebabc-b610-4e05-b8d7-3971b27a8917";
        private string allEntitiesReportId = "1e67c51b-31c5-4538-b083-90446aec4ae2";
        private string idFieldName = "id";
        private string shortTypeNameFieldName = "entity_type_short_name";
        private string dateFieldName = "modified_date";
        private string authorFieldName = "created_by";
        private string detailsFieldName = "entity_description";

        /// <summary>
        /// Declares which reports this component refers to, with one entry per report id that is
        /// not blank, so zero, one or two usages are returned.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            var usages = new List<ElementUsageData>();
            if (!String.IsNullOrWhiteSpace(CommentsReportId))
                usages.Add(new ElementUsageData { ToEntityId = CommentsReportId, Role = "Comments Report" });

            if (!String.IsNullOrWhiteSpace(AllEntitiesReportId))
                usages.Add(new ElementUsageData { ToEntityId = AllEntitiesReportId, Role = "All Entities Report" });

            return usages.ToArray();
        }

        /// <summary>
        /// Selects which report feeds the list; it starts as Comments to match the check box
        /// handlers' default.
        /// </summary>
        private enum ActivityType { Comments, All }

        /// <summary>
        /// Stays false until the constructor has bound the list, so the check box handlers do
        /// nothing before then.
        /// </summary>
        private bool initialized = false;
        private ActivityType activityType = ActivityType.Comments;
        private ObservableCollection<FolderActivityItem> items = new ObservableCollection<FolderActivityItem>();
        /// <summary>
        /// Remembers whether the editor's last lost focus was ignored, so the next GotFocus does
        /// not re-expand an editor that never shrank.
        /// </summary>
        private bool ignoredLostFocus;

        /// <summary>
        /// The list is bound to the items collection only once here; every later load clears and
        /// refills that same collection.
        /// </summary>
        public FolderActivityViewPart()
        {
            InitializeComponent();
            list.ItemsSource = this.items;
            initialized = true;
        }

        /// <summary>
        /// At design time the layout is made unclickable and no report is loaded; at runtime the
        /// first load starts immediately.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (this.IsInDesignMode == false)
                UpdateList();
            else
                LayoutRoot.IsHitTestVisible = false;

            richEditor.GotFocus += OnRichEditorGotFocus;
            richEditor.LostFocus += OnRichEditorLostFocus;


            SubscrbeToNotificationBus();
        }

        /// <summary>
        /// Expands the editor to 150 pixels across rows 1 to 3 with a shadow and formatting tools
        /// while the user types.
        /// </summary>
        private void OnRichEditorGotFocus(object sender, RoutedEventArgs e)
        {
            if (!ignoredLostFocus)
            {
                richEditor.Height = 150;
                richEditor.VerticalAlignment = VerticalAlignment.Bottom;
                richEditor.AllowFormatting = true;
                richEditor.Effect = new DropShadowEffect { Color = Colors.Black, BlurRadius = 8, Opacity = .75, ShadowDepth = 0 };

                Grid.SetRow(richEditor, 1);
                Grid.SetRowSpan(richEditor, 3);
            }
        }
        /// <summary>
        /// Shrinks the editor back to its compact row 2 layout, unless the editor asked for this
        /// lost focus to be ignored or focus moved to an element inside the editor.
        /// </summary>
        private void OnRichEditorLostFocus(object sender, RoutedEventArgs e)
        {
            ignoredLostFocus = richEditor.IgnoreLostFocus;
            if (ignoredLostFocus)
            {
                return;
            }

            //Was having a strange issue where this would still trigger lost focus even though the focus was changing
            // to the Value editor of this rich text box.
            //Look to see if focus stayed within the rich text. If it did don't shrink it.
            var focused = FocusManager.GetFocusedElement() as FrameworkElement;
            if (focused.IsChildOf(richEditor))
            {
                return;
            }

            // Undoes every change made in OnRichEditorGotFocus; Double.NaN restores automatic
            // height.
            if (!ignoredLostFocus)
            {
                richEditor.Height = Double.NaN;
                richEditor.VerticalAlignment = VerticalAlignment.Stretch;
                richEditor.AllowFormatting = false;
                richEditor.Effect = null;
                Grid.SetRow(richEditor, 2);
                Grid.SetRowSpan(richEditor, 2);
            }
        }

        /// <summary>
        /// Folder messages are delivered on the UI thread; OnFolderChanged then moves the reload to
        /// a background thread.
        /// </summary>
        private void SubscrbeToNotificationBus()
        {
            this.AddListener<FolderChangedMessage>(
                KnownNotificationBuses.FolderNotificationBus, OnFolderChanged, MessageThreadOption.UIThread);
        }
        /// <summary>
        /// Reloads only when the message names this page's folder; without a PageContext the id is
        /// empty and only a message with an empty folder id would match.
        /// </summary>
        private void OnFolderChanged(FolderChangedMessage message)
        {
            PageContext ctx = this.GetProvidedStuff<PageContext>();
            string folderId = ctx != null ? ctx.FolderId : String.Empty;
            if (message.FolderId == folderId)
            {
                SilverDispatcher.StartSafeThread(UpdateList);
            }
        }

        /// <summary>
        /// Reloads only at runtime, and a report id change reloads only when that report is the
        /// active one, so editing the inactive report costs no service call.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "CommentsReportId")
            {
                if (this.EnvironmentState == SilverEnvironmentState.Runtime && this.activityType == ActivityType.Comments)
                    UpdateList();
            }
            else if (e.PropertyName == "AllEntitiesReportId")
            {
                if (this.EnvironmentState == SilverEnvironmentState.Runtime && this.activityType == ActivityType.All)
                    UpdateList();
            }
            else if (e.PropertyName == "DateFieldName" || e.PropertyName == "AuthorFieldName" || e.PropertyName == "DetailsFieldName" || e.PropertyName == "IdFieldName" || e.PropertyName == "ShortTypeNameFieldName")
            {
                if (this.EnvironmentState == SilverEnvironmentState.Runtime)
                    UpdateList();
            }
        }

        #region Events
        /// <summary>
        /// Keeps exactly one of the two check boxes checked. If unchecking All leaves both
        /// unchecked, All is checked again. If All is unchecked while Comments is checked, nothing
        /// happens. Otherwise All is active: Comments is cleared and the list reloads.
        /// </summary>
        private void OnAllEventsCheckClick(object sender, RoutedEventArgs e)
        {
            if (!this.initialized)
                return;

            // An indeterminate (null) state fails HasValue, so it counts as not unchecked and
            // falls through to the final branch.
            if ((!this.chkAllEvents.IsChecked.GetValueOrDefault(false) && this.chkAllEvents.IsChecked.HasValue) &&
                (!this.chkOnlyComments.IsChecked.GetValueOrDefault(false) && this.chkOnlyComments.IsChecked.HasValue))
                this.chkAllEvents.IsChecked = true;
            else if (!this.chkAllEvents.IsChecked.GetValueOrDefault(false) && this.chkAllEvents.IsChecked.HasValue)
                return;
            else
            {
                this.chkOnlyComments.IsChecked = false;
                this.activityType = ActivityType.All;
                UpdateList();
            }
        }
        /// <summary>
        /// Mirror of OnAllEventsCheckClick with the two check boxes swapped.
        /// </summary>
        private void OnOnlyCommentsCheckClick(object sender, RoutedEventArgs e)
        {
            if (!this.initialized)
                return;

            if ((!this.chkAllEvents.IsChecked.GetValueOrDefault(false) && this.chkAllEvents.IsChecked.HasValue) &&
                (!this.chkOnlyComments.IsChecked.GetValueOrDefault(false) && this.chkOnlyComments.IsChecked.HasValue))
                this.chkOnlyComments.IsChecked = true;
            else if (!this.chkOnlyComments.IsChecked.GetValueOrDefault(false) && this.chkOnlyComments.IsChecked.HasValue)
                return;
            else
            {
                this.chkAllEvents.IsChecked = false;
                this.activityType = ActivityType.Comments;
                UpdateList();
            }
        }
        #endregion

        /// <summary>
        /// Background half of the load; when called on the UI thread it re-queues itself on a safe
        /// thread so the report service call never blocks the UI.
        /// </summary>
        private void UpdateList()
        {
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(UpdateList);
                return;
            }
            
            string folderId = String.Empty;
            // PageContext is read on the UI thread through Send, which blocks here until folderId
            // is set.
            SilverDispatcher.Send(() =>
            {
                PageContext ctx = this.GetProvidedStuff<PageContext>();
                folderId = ctx != null ? ctx.FolderId : String.Empty;
            });

            ReportRow[] rows = null;
            // With no folder id no report is loaded and nothing is sent, so the list keeps its
            // current items.
            if (!String.IsNullOrWhiteSpace(folderId))
            {
                // Maps activityType to its report id; the empty-string branch is reached only by a
                // value outside the two enum members.
                string reportId = this.activityType == ActivityType.All ? this.AllEntitiesReportId : this.activityType == ActivityType.Comments ? this.CommentsReportId : String.Empty;
                ReportViewResult result = SilverServices.ReportViewService.LoadReportRawData(SilverServices.Context, reportId, folderId);
                if (result != null)
                    rows = result.Rows;

                // A null result still reaches the UI half as null rows, which empties the list.
                SilverDispatcher.Send(UpdateList, rows);
            }     
        }
        /// <summary>
        /// UI half of the load; it must run on the UI thread because items is bound to the list.
        /// </summary>
        private void UpdateList(ReportRow[] rows)
        {
            if (!DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method can only be called on the ui thread.");

            this.items.Clear();

            // Null rows give an empty list, and null entries are skipped, so two rows with one
            // null yield one item.
            foreach (ReportRow row in rows ?? new ReportRow[0])
            {
                if (row == null)
                    continue;

                this.items.Add(new FolderActivityItem(row, this.IdFieldName, this.ShortTypeNameFieldName, this.DateFieldName, this.AuthorFieldName, this.DetailsFieldName));

                // Layout is refreshed after each added item instead of once at the end.
                list.UpdateLayout();
            }
        }

        /// <summary>
        /// Posts the editor content as a comment on the page's folder, then shows the alternate
        /// activity text for three seconds and clears the editor.
        /// </summary>
        private void OnAddCommentButtonClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.richEditor.PlainText))
            {
                MessageDialog.Show("Your comment must say something.", MessageDialogIcon.Warning);
                return;
            }
            string comment;
            string valueRaw = this.richEditor.PlainText;
            // NOTE: THis is a check to see if the property was a RTE in which case the 
            // editor resolves to plain text when it can not decern the HTML from the
            // plaintext.
            if ((valueRaw.Contains("<") && valueRaw.Contains(">")) || valueRaw.Contains("&"))
            {
                // This should represent data coming from a rich text editor... or natively 
                // stored as html text!
                comment = DecisionsFramework.StringUtils.CleanupHtml(valueRaw);
            }
            else
            {
                // Plain text with no angle brackets or ampersand takes the editor's portable
                // format; for example "a < b > c" takes the HTML branch above.
                comment = this.richEditor.GetPortableText();
            }
            
            // The folder is checked before anything is sent, so a missing PageContext leaves the
            // comment in the editor.
            PageContext ctx = this.GetProvidedStuff<PageContext>();
            string folderId = ctx != null ? ctx.FolderId : String.Empty; 
            if (String.IsNullOrWhiteSpace(folderId))
            {
                MessageDialog.Show("FolderId could not be found.", MessageDialogIcon.Error);
                return;
            }

            // The service call runs on a background thread; the editor is cleared right away,
            // before that call has finished.
            SilverDispatcher.StartSafeThread(AddComment, folderId, comment);
            SilverDispatcher.Send(() =>
            {
                this.Bind();
            } );
            this.richEditor.ClearText();
            
        }
        /// <summary>
        /// Swaps Text and Tag, so two calls bring the original text back.
        /// </summary>
        private void RotateText()
        {
          string origText = activityText.Text;
          activityText.Text = (string)activityText.Tag;
          activityText.Tag = origText;
        }

        /// <summary>
        /// Shows the text stored in Tag now and swaps it back after 3000 ms.
        /// </summary>
        private void Bind()
        {
          RotateText();
          SetTimeout (3000);
        }
        
        /// <summary>
        /// Each call creates its own timer; _onTimeout stops and unhooks it, so each timer fires
        /// once.
        /// </summary>
        private void SetTimeout(int milliseconds)
        {
          DispatcherTimer timer = new DispatcherTimer ();
          timer.Interval = new TimeSpan(0, 0, 0, 0, milliseconds);
          timer.Tick += _onTimeout;
          timer.Start ();
        }

        /// <summary>
        /// The timer comes from sender because SetTimeout keeps no reference to it.
        /// </summary>
        private void _onTimeout(object sender, EventArgs arg)
        {
          DispatcherTimer timer = (DispatcherTimer)sender;
          timer.Stop ();
          timer.Tick -= _onTimeout;
          RotateText();

        }

        /// <summary>
        /// Background half of posting a comment; the service call blocks, so it must stay off the
        /// UI thread.
        /// </summary>
        private void AddComment(string entityId, string comment)
        {
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called on the UI thread.");

            CommentServiceClient commentClient = new CommentServiceClient();
            commentClient.AddQuickComment(SilverServices.Context, entityId, comment);

            ClientEventsHandler.GetNow();
            
            // The editor content is cleared again on the UI thread after the comment has been
            // saved.
            SilverDispatcher.Send(() => 
            { 
                this.richEditor.XmlText = string.Empty; 
             });
            // Called from this background thread, UpdateList loads at once without re-queuing.
            UpdateList();
        }


        /// <summary>
        /// Reads the folder id on the UI thread and hands the action lookup to a background thread.
        /// </summary>
        private void OnAddDocumentButttonClick(object sender, RoutedEventArgs e)
        {
            PageContext ctx = this.GetProvidedStuff<PageContext>();
            string folderId = ctx != null ? ctx.FolderId : String.Empty; 
            if (String.IsNullOrWhiteSpace(folderId))
            {
                MessageDialog.Show("FolderId could not be found.", MessageDialogIcon.Error);
                return;
            }

            SilverDispatcher.StartSafeThread(AddDocument, folderId);
        }
        /// <summary>
        /// Finds the folder's add-document action in the cached folder view data and runs it on the
        /// UI thread; missing cache data or a missing action raises InvalidOperationException.
        /// </summary>
        private void AddDocument(string folderId)
        {
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called on the UI thread.");

            FolderViewData data = LocalServicesHelper.CachingService.GetFolderViewData(folderId);
            if (data == null)
                throw new InvalidOperationException("FolderViewData not found in local caching service.");

            // Null ActionHeaders are treated as empty; the first action flagged
            // IsGetTitleDescriptionAndFileAction is used.
            ActionHeader action = (data.ActionHeaders ?? new ActionHeader[0]).FirstOrDefault(a => a.IsGetTitleDescriptionAndFileAction);
            if (action == null)
                throw new InvalidOperationException("No valid action to add a document found.");

            // The command runs against the Folder type with this folder's id, on the UI thread,
            // because it may open dialogs.
            SilverDispatcher.Send((a, i) =>
            {
                ActionHelper.ExecuteCommand(a, SilverServices.Context, typeof(Folder).FullName, folderId, string.Empty);
            }, action, folderId);
        }
    }
}
