/*
 * A text block that shows one named folder data value, optionally converted from HTML to plain
 * text. Initialize and the five folder-awareness callbacks start a background QuickRefresh. That
 * method reads the element through FolderDataHelper and writes the string to TypedContent via
 * SilverDispatcher.Send. Callbacks that arrive off the UI thread first hop onto it to look up the
 * page context.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Forms;
using NorbeTix.UI;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.LocalServices;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Components;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using Extenders = NorbeTix.UI.Extenders;

namespace Welnotec.Components.Page.FolderData
{
    /// <summary>
    /// Label that, when placed in a page part, displays a folder data value.
    /// </summary>
	public class FolderDataTextBlock : SilverTextBlock, IFolderAwareComponent
	{
        [WritableValue]
        [PropertyClassification(0, "Data Name", "Data Settings")]
        public override string DataName
        {
            get { return dataName; }
            set
            {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }
        private string dataName = string.Empty;

        private bool stripFromHTML;


        /// <summary>
        /// The setter raises no change notification, so a new value only takes effect on the next
        /// refresh.
        /// </summary>
        [PropertyClassification(1, "Strip HTML from Text", "Data Settings")]
        [WritableValue]
        public bool StripHTMLFromText {
            get { return stripFromHTML; }
            set { stripFromHTML = value; }
        }

        public override void Initialize() {
            base.Initialize();
            PageContext pageContent = Extenders.GetProvidedStuff<PageContext>(this);
            // There is no initial load without a page context that names a folder.
            if (pageContent != null && !string.IsNullOrEmpty(pageContent.FolderId)) {
                SilverDispatcher.StartSafeThread<PageContext>(QuickRefresh, pageContent);
            }
        }

        private void QuickRefresh(PageContext context) {
            if (context == null)
                return;

            var data = FolderDataHelper.GetDataElement(context.FolderId, this.DataName);
            // A null element or null OutputValue becomes an empty string, which the HTML
            // conversion below then receives.
            string labelText = data != null && data.OutputValue != null ? data.OutputValue.ToString() : string.Empty;

            // The conversion runs on the background thread before marshalling, so the UI thread
            // only assigns the result.
            if (StripHTMLFromText) {
                labelText = StringUtils.HtmlToAscii(labelText);
            }

            SilverDispatcher.Send(() => this.TypedContent.Text = labelText);
        }

        #region IFolderAwareComponent Members

        /// <summary>
        /// Every folder event, whichever folder it names, leads to a full reload of this element.
        /// </summary>
        public void OnFolderDataChanged(FolderDataChangedMessage message) {
            RefreshData();
        }

        public void OnFolderRemoved(FolderRemovedMessage message) {
            RefreshData();
        }

        public void OnFolderAdded(FolderAddedMessage message) {
            RefreshData();
        }

        public void OnFolderChanged(FolderChangedMessage message) {
            RefreshData();
        }

        public void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message) {
            RefreshData();
        }

        private void RefreshData() {
            // Re-entering through Send puts the context lookup on the UI thread; the data read
            // itself still goes to a background thread.
            if (!SilverDispatcher.IsOnUIThread) {
                SilverDispatcher.Send(RefreshData);
            } else {
                PageContext pageContent = Extenders.GetProvidedStuff<PageContext>(this);
                SilverDispatcher.StartSafeThread<PageContext>(QuickRefresh, pageContent);
            }
        }

        #endregion
    }
}
