/*
 * Hosts another page inside this part, found either by its registration id or by name within the
 * part's own folder. Specify picks the lookup path. At Preview or Runtime, InitializePart starts
 * GetData on a worker thread, which queries the configuration service. GetData then either has the
 * designer service render the found page into pageHolder or puts PageNotFoundMessage there, and
 * both changes are sent back to the UI thread. In Design state nothing loads and the layout
 * ignores input, while GetValidationIssues and GetElementUsages expose the chosen page reference
 * to the framework.
 */
namespace Welnotec.Components.Page
{
    using NorbeTix.UI;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Core.FormDesignerModel;
    using NorbeTix.UI.Forms;
    using NorbeTix.UI.LocalServices;
    using DecisionsFramework;
    using DecisionsFramework.Design;
    using DecisionsFramework.Design.ConfigurationStorage.Attributes;
    using DecisionsFramework.Design.Properties;
    using DecisionsFramework.Design.Properties.Attributes;
    using DecisionsFramework.ServiceLayer;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.SL;
    using Welnotec.Components;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Welnotec.Editors.Attributes;
    using SilverTextBlock = NorbeTix.UI.Controls.SilverTextBlock;

    public partial class PageViewerPart : SilverPart, IElementLinkProvider, IValidationSource
    {
        #region Properties


        /// <summary>
        /// Registration id used when Specify selects the id path; GetData reads the field directly
        /// from its worker thread.
        /// </summary>
        private string pageId;
        [PropertyClassification(1, "Page", new[] { "Page Settings" })]
        [WritableValue]
        [PropertyHiddenByValue("Specify", PageInput.PageName, true)]
        [ElementRegistrationPickerEditor(ElementType.Page)]
        public string PageId
        {
            get { return this.pageId; }
            set
            {
                this.pageId = value;
                this.OnPropertyChanged("PageId");
            }
        }
        /// <summary>
        /// Chooses which lookup GetData performs: PageName searches by name, any other value takes
        /// the id path, and GetValidationIssues checks only the matching property.
        /// </summary>
        private PageInput pageInput;
        [WritableValue]
        [PropertyClassification(0, "Specify", new[] { "Page Settings" })]
        public PageInput Specify
        {
            get
            {
                return this.pageInput;
            }
            set
            {
                this.pageInput = value;
                this.OnPropertyChanged("Specify");
            }
        }
        /// <summary>
        /// Name searched for inside this part's FolderId when Specify is PageName.
        /// </summary>
        private string pageName;
        [PropertyHiddenByValue("Specify", PageInput.PageId, true)]
        [WritableValue]
        [PropertyClassification(1, "Page", new[] { "Page Settings" })]
        public string PageName
        {
            get { return this.pageName; }
            set
            {
                this.pageName = value;
                this.OnPropertyChanged("PageName");
            }
        }
        /// <summary>
        /// Shown only when a lookup ran and found nothing; a blank name, folder or id ends the
        /// lookup early and leaves pageHolder unchanged.
        /// </summary>
        private string pageNotFoundMessage;
        [WritableValue]
        [PropertyClassification(3, "Page Not Found Message", new[] { "Page Settings" })]
        public string PageNotFoundMessage
        {
            get { return this.pageNotFoundMessage; }
            set
            {
                this.pageNotFoundMessage = value;
                this.OnPropertyChanged("PageNotFoundMessage");
            }
        }
        /// <summary>
        /// Applied as the Width of the not-found text block built in ShowPageNotFoundMessage.
        /// </summary>
        private int messageMinimumWidth;
        [WritableValue]
        [PropertyClassification(4, "Message Minimum Width", new[] { "Page Settings" })]
        public int MessageMinimumWidth
        {
            get { return messageMinimumWidth; }
            set { messageMinimumWidth = value; }
        }
        #endregion
        #region IElementLinkProvider Members

        /// <summary>
        /// Reports the target page with role "Page" only when PageId has non-blank text, whatever
        /// Specify is; otherwise it returns null, not an empty array, so callers must accept null.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (!String.IsNullOrWhiteSpace(this.PageId))
                return new ElementUsageData[] { new ElementUsageData() { ToEntityId = PageId, Role = "Page" } };
            return null;
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PageViewerPart"/> class.
        /// </summary>
        public PageViewerPart()
        {
            this.InitializeComponent();

            this.Title = "PageViewerPart";

            this.ComponentName = "PageViewerPart";
        }

        #endregion

        #region Methods

        /// <summary>
        /// This method is called when part is being initialized.
        /// </summary>
        /// <param name="context">The base <see cref="DecisionsFramework.SL.PageContext"/>.</param>
        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            // Base initialization runs before EnvironmentState is read in the switch below.
            base.InitializePart(context);

            switch (this.EnvironmentState)
            {
                case SilverEnvironmentState.Preview:
                case SilverEnvironmentState.Runtime:
                    // Only Preview and Runtime load the target page; in the designer the part stays
                    // empty and ignores input.
                    InitializePage();
                    break;
                case SilverEnvironmentState.Design:
                // Design and any state not listed land here, so no page lookup starts.
                default:
                    this.LayoutRoot.IsHitTestVisible = false;
                    break;
            }
        }

        private void InitializePage()
        {
            GetData();
        }
        /// <summary>
        /// The whole lookup runs on a worker thread so configuration-service calls stay off the UI
        /// thread, and every visual change it causes goes back through the dispatcher.
        /// </summary>
        private void GetData()
        {
            SilverDispatcher.StartThread(() =>
            {
                if (Specify == PageInput.PageName)
                {
                    // A missing name or folder stops silently: no page is loaded and no not-found
                    // message is shown.
                    if (string.IsNullOrEmpty(this.pageName))
                        return;
                    if (string.IsNullOrEmpty(this.FolderId))
                        return;
                    // The search is confined to FolderId; when several registrations share the
                    // name, results[0] is loaded, which is whichever the service returns first.
                    ElementRegistration[] results = SilverServices.ConfigSerivce.FindConfigurationsInFolderByName(SilverServices.Context, this.FolderId, pageName);

                    if (results.Length > 0)
                    {
                        // The part's own FolderId is passed on because the name search was limited
                        // to that folder.
                        GetPageDataAndLoadView(this.FolderId, results[0].ComponentRegistrationId);
                    }
                    else
                    {
                        ShowPageNotFoundMessage();
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(this.pageId))
                        return;
                    var page = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, this.pageId);
                    if (page == null)
                    {
                        ShowPageNotFoundMessage();
                    }
                    else
                    {
                        // On the id path the folder comes from the stored page's EntityFolderID,
                        // so the target may sit in a different folder from this part.
                        GetPageDataAndLoadView(page.EntityFolderID, this.pageId);
                    }
                }
            });
        }
        private void ShowPageNotFoundMessage()
        {

            // SafeSend moves the content swap onto the UI thread, since this is called from
            // GetData's worker thread.
            SilverDispatcher.SafeSend(() =>
            {
                // Replaces whatever pageHolder held with a centred text block whose width is
                // MessageMinimumWidth.
                pageHolder.Content = (new SilverTextBlock() { Text = this.pageNotFoundMessage, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch, Width = this.MessageMinimumWidth });
            });
        }
        private void GetPageDataAndLoadView(string folderID, string pageID)
        {
            // Runs on the worker thread from GetData; the page's surface is built on the UI thread.
            SilverDispatcher.Send(() => LocalServicesHelper.DesignerService.ShowPageData(this.pageHolder, folderID, pageID));
        }

        #endregion

        #region IValidationSource Members

        /// <summary>
        /// Raises one fatal issue for the empty input that Specify selects. For example, Specify =
        /// PageName with PageName "" yields one issue bound to "PageName", while a filled PageName
        /// with an empty PageId yields none, because the unselected property is not checked.
        /// </summary>
        public override DecisionsFramework.ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (this.Specify == PageInput.PageName && string.IsNullOrEmpty(this.PageName))
                issues.Add(new ValidationIssue(this, "Page Name can not be null", null, BreakLevel.Fatal, "PageName"));
            else if (this.Specify == PageInput.PageId && string.IsNullOrEmpty(this.PageId))
                        issues.Add(new ValidationIssue(this, "Page Id can not be null", null, BreakLevel.Fatal, "PageId"));

            // With nothing wrong this is an empty array rather than null.
            return issues.ToArray();
        }

        #endregion
    }
}
