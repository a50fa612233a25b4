/*
 * Shows the details of one knowledge base result in a window with a default size of 500×500. On
 * Loaded it binds the result, shows an icon for each type flag that is set, and renders the
 * description as HTML. A background task then loads the entity, records it as popular, sets a
 * preview with posting details, and caches the entity's action headers. The View and Download
 * document links use those cached headers, so they do nothing until that task finishes. A close
 * button raises CloseViewWindow, and a toggle shows or hides the preview.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Text;
using NorbeTix.UI.Themes;
using DecisionsFramework.ServiceLayer.Services.KnowledgeBase;
using NorbeTix.UI.Actions;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Components.Page.KnowledgeBase
{
    public partial class KnowledgeBaseContentView : UserControl, ISilverWindowContent
    {
        /// <summary>
        /// This must be set before the control loads, because it is read only in the Loaded
        /// handler; setting it afterwards neither rebinds nor updates the icons.
        /// </summary>
        private KnowledgeBaseResult result = null;
        public KnowledgeBaseResult Result
        {
            get { return this.result; }
            set { this.result = value; }
        }

        /// <summary>
        /// Both fields stay null until the background task in the Loaded handler assigns them, and
        /// both are written from that task's thread.
        /// </summary>
        private ActionHeader[] actions = null;
        private DecisionsFramework.Data.ORMapper.EntityHeaderData data;

        /// <summary>
        /// Copied to bnToggle only at load time, so a change made after Loaded has no effect.
        /// </summary>
        public Visibility ViewDetails { get { return this.viewDetails; } set { this.viewDetails = value; } }
        private Visibility viewDetails = Visibility.Visible;



        public KnowledgeBaseContentView()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(KnowledgeBaseContentView_Loaded);
        }

        private void KnowledgeBaseContentView_Loaded(object sender, RoutedEventArgs e)
        {
            this.LayoutRoot.DataContext = this.Result;
            bnToggle.Visibility = this.viewDetails;
            this.ApplyTemplate();
            if (Result != null)
            {
                // The flags are checked one by one, so a result with several flags set shows
                // several icons.
                if (Result.IsArticle)
                {
                    this.iconArticle.Visibility = System.Windows.Visibility.Visible;
                }

                if (Result.IsAlert)
                {
                    this.iconAlert.Visibility = System.Windows.Visibility.Visible;
                }

                // Only document results show the view and download links that use the cached
                // actions.
                if (Result.IsDocument)
                {
                    this.iconDocument.Visibility = System.Windows.Visibility.Visible;
                    this.viewDocumentLink.Visibility = System.Windows.Visibility.Visible;
                    this.documentActionsSeperator.Visibility = System.Windows.Visibility.Visible;
                    this.downloadDocumentLink.Visibility = System.Windows.Visibility.Visible;
                }

                if (Result.IsExternalLink || Result.IsInternalLink)
                    this.iconLinks.Visibility = System.Windows.Visibility.Visible;

                if (Result.IsFAQ)
                    this.iconFaq.Visibility = System.Windows.Visibility.Visible;

                // The HTML is converted to text only to test for markup. If the text still holds
                // "<" and ">", or "&", that text is cleaned and used. Otherwise the original
                // Description is rendered. For example, if the conversion turns "<b>Hi</b>" into
                // "Hi", no markup is left, so "<b>Hi</b>" itself goes to SetHtml.
                if (!String.IsNullOrEmpty(Result.Description))
                {
                    string asciiDesc = DecisionsFramework.StringUtils.HtmlToAscii(Result.Description);
                    if (!String.IsNullOrEmpty(asciiDesc))
                    {
                        string cleanDesc;
                        if ((asciiDesc.Contains("<") && asciiDesc.Contains(">")) || asciiDesc.Contains("&"))
                            cleanDesc = DecisionsFramework.StringUtils.CleanupHtml(asciiDesc);
                        else
                            cleanDesc = Result.Description;

                        if (!String.IsNullOrEmpty(cleanDesc))
                            NorbeTix.UI.Controls.RichText.RichAreaUtils.SetHtml(richArea, cleanDesc);
                    }
                }

                // Created here but filled in inside the task, once the entity's Id and TypeName
                // are known.
                EntityReportAction action = new EntityReportAction();
                Welnotec.Core.Helpers.SilverInvoker.SafeExecuteAsync(() =>
                {
                    // The entity is fetched first, because every later step uses its Id or
                    // TypeName.
                    this.data = NorbeTix.UI.SilverServices.FolderService.GetEntityByID(SilverServices.Context, this.Result.ID);
                    action.EntityID = this.data.Id;
                    action.EntityTypeName = this.data.TypeName;

                    NorbeTix.UI.SilverServices.PopularEntitiesService.AddToPopularEntities(SilverServices.Context,
                        this.data.Id,
                        this.data.TypeName);

                    StringBuilder descriptionText = new StringBuilder();
                    // CreatedOnDate.ToString() formats the date with the current culture of the
                    // background thread.
                    descriptionText.AppendFormat("<html><body><p><span style=\"font-weight:bold\">Posted On:</span><span> {0}</span></p><p><span style=\"font-weight:bold\">Posted By:</span><span> {1}</span></p><p><span style=\"font-weight:bold\">Type:</span><span> {2}</span></p></body></html>",
                        this.data.CreatedOnDate.ToString(), this.data.CreatedBy, this.data.ShortTypeName);

                    // The preview control is a UI element, so the report row is set back on the UI
                    // thread.
                    Welnotec.Core.Helpers.SilverInvoker.SafeExecuteUI(() =>
                    {
                        this.previewControl.SetReportRow(new ReportRow
                        {
                            EntityActions = new EntityReportAction[] { action },
                            PreviewText = descriptionText.ToString()
                        }, this.Result.EntityFolderId);
                    });

                    // Fetched last, so the document links stay inactive until after the preview is
                    // shown.
                    this.actions = NorbeTix.UI.SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context,
                        ActionServiceClient.ContextMenuItemTypes,
                        this.data.TypeName, this.data.Id);
                }); 
            }
        }

        #region ISilverWindowContent Members

        public bool? CanClose
        {
            get { return null; }
        }

        public bool? CanMaximize
        {
            get { return null; }
        }

        public bool? CanMove
        {
            get { return null; }
        }

        public bool? CanResize
        {
            get { return null; }
        }

        public bool? AutoFocusContent
        {
            get { return null; }
        }

        public Size? DefaultWindowSize
        {
            // This is the only window property here that returns a value; the others return null.
            get { return new Size(500, 500); }
        }

        public string WindowTitle
        {
            get { return null; }
        }

        #endregion

        /// <summary>
        /// The style key is switched along with the visibility: a collapsed preview is shown with
        /// the open style, and a visible one is hidden with the close style.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (this.previewControl.Visibility == System.Windows.Visibility.Collapsed)
            {
                ThemeManager.SetStyleKey(button, "BtnKBDetailsOpen");
                this.previewControl.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            ThemeManager.SetStyleKey(button, "BtnKBDetailsClose");
            this.previewControl.Visibility = System.Windows.Visibility.Collapsed;
            return;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // If nothing has subscribed, the close button does nothing.
            if (CloseViewWindow != null)
            {
                CloseViewWindow(this, e);
            }
        }

        public event EventHandler CloseViewWindow;

      
        /// <summary>
        /// The action is found by its display name among the cached headers and run with the
        /// Document type name and the loaded entity's Id and FolderID; clicks before the background
        /// task finishes are ignored.
        /// </summary>
        private void ViewDocumentLink_Click(object sender, RoutedEventArgs e)
        {
            if (this.actions != null && this.actions.Length > 0 && data != null)
            {
                ActionHeader action = this.actions.Where(n=>n.Name == "View Document").FirstOrDefault();
                ActionHelper.ExecuteCommand(action, SilverServices.Context, typeof(DecisionsFramework.ServiceLayer.Services.Document.Document).FullName, data.Id, data.FolderID);
            }
        }

        private void DownloadDocumentLink_Click(object sender, RoutedEventArgs e)
        {
            if (this.actions != null && this.actions.Length > 0 && data != null)
            {
                // Works like the view link, but looks up the "Download Document" action.
                ActionHeader action = this.actions.Where(n => n.Name == "Download Document").FirstOrDefault();
                ActionHelper.ExecuteCommand(action, SilverServices.Context, typeof(DecisionsFramework.ServiceLayer.Services.Document.Document).FullName, data.Id, data.FolderID);
            }
        }

      
    }
}
