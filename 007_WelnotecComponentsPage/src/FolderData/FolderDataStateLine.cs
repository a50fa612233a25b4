/*
 * Text-block part that shows a fixed notice about the End User Portal and listens for folder
 * events. Every folder callback funnels into RefreshData. When RefreshData is called off the UI
 * thread, it re-dispatches itself there. On the UI thread it reads the provided PageContext and
 * hands it to QuickRefresh on a thread started by SilverDispatcher.StartSafeThread. The two
 * Data-category flags only store their value and raise a change notification.
 */
namespace Welnotec.Components.Page.FolderData {
    using System.Windows.Controls;
    using DecisionsFramework.Design.ConfigurationStorage.Attributes;
    using DecisionsFramework.Design.Form;
    using DecisionsFramework.Design.Properties;
    using Welnotec.Controls;
    using NorbeTix.UI.Core.FormDesignerModel;
    using NorbeTix.UI.Forms;
    using DecisionsFramework.ServiceLayer.Services.Folder;
    using DecisionsFramework.ServiceLayer;
    using NorbeTix.UI.Providers;
    using DecisionsFramework.SL;
    using Welnotec.Components;

    public class FolderDataStateLine : SilverTextBlock, IFolderAwareComponent {


        


        #region Properties

        private bool alternateText;

        [WritableValue]
        [PropertyClassification(0, "Alternate Above and Below", new string[] {"Data"})]
        public bool AlternateText {
            get {
                return this.alternateText;
            }
            set {
                this.alternateText = value;
                OnPropertyChanged("AlternateText");
            }
        }

        private bool showNumbers;

        [WritableValue]
        [PropertyClassification(1, "Show Numbers", new string[] { "Data" })]
        public bool ShowNumbers
        {
            get
            {
                return this.showNumbers;
            }
            set
            {
                this.showNumbers = value;
                OnPropertyChanged("ShowNumbers");
                
            }
        }





        #endregion

        public override void Initialize() {

            base.Initialize();
            // Set after base.Initialize(), so this notice replaces any text the base set up.
            this.TypedContent.Text = "State timeline available in End User Portal";

		}

		private void QuickRefresh(PageContext context) {

            // Guards against a null context handed over by RefreshData.
            if (context == null)
                return;


		}

        

        #region IFolderAwareComponent

        /// <summary>
        /// All five folder callbacks ignore the message contents and trigger the same refresh.
        /// </summary>
        public void OnFolderDataChanged(FolderDataChangedMessage message)
        {
            RefreshData();
        }

        public void OnFolderRemoved(FolderRemovedMessage message)
        {
            RefreshData();
        }

        public void OnFolderAdded(FolderAddedMessage message)
        {
            RefreshData();
        }

        public void OnFolderChanged(FolderChangedMessage message)
        {
            RefreshData();
        }

        public void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message)
        {
            RefreshData();
        }

        private void RefreshData()
        {
            // Off the UI thread, the method sends itself through SilverDispatcher so that the else
            // branch runs on the UI thread.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(RefreshData);
            }
            else
            {
                // The context lookup stays on the UI thread, and only QuickRefresh moves to a
                // separate thread, with that context as its argument.
                PageContext context = this.GetProvidedStuff<PageContext>();
                SilverDispatcher.StartSafeThread<PageContext>(QuickRefresh, context);
            }
        }

        #endregion
    }

}
