/*
 * Child window for creating a page in a folder: its constructor starts the context registration of
 * the embedded createCnt, and OK turns that context into a page. OK stops while createCnt reports
 * validation issues or before its context id has arrived. Otherwise it creates the page on a
 * background thread and then, on the UI thread, closes itself and opens the page designer for the
 * new page id in FolderId.
 */
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Host.Actions.UI
{    
    public partial class CreatePageDialog :  SilverChildWindow, IPersistPopupSize
    {
        public CreatePageDialog(string folderId, bool isPublicPage)
        {
            this.FolderId = folderId;
            // This must come before createCnt.Initialize, because createCnt comes from the markup
            // loaded here.
            InitializeComponent();
            createCnt.Initialize(folderId, isPublicPage);
        }

        public string WindowId
        {
            get { return "CreatePageDialog"; }
        }

        public string FolderId
        {
            get;
            private set;
        }
        void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            if (createCnt.GetCurrentValidationIssues().Length > 0)
                return;

            if (string.IsNullOrWhiteSpace(createCnt.EditingContext))
            {
                MessageDialog.Warn("Context to create a page is not available");
                return;
            }

            SilverDispatcher.StartThread
            (()=>
             {

                 string pageId = SilverServices.PageService.CreatePageFromContext(SilverServices.Context, createCnt.EditingContext);
                 SilverDispatcher.Send
                     (()=>{
                        this.Close();
                        ShowDesignersHelper.ShowPageDesigner(this.FolderId, pageId, null);
                     });
             }
            );
        }

        void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
