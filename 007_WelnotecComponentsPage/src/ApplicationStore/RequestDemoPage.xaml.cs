using Decisions.ApplicationStore.Service.AppStore;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using Welnotec.Core.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;


namespace Welnotec.Components.Page.ApplicationStore
{

    public partial class RequestDemoPage : UserControl, ISilverWindowContent
    {
        private RequestDemoPage detailsView;
        /// <summary>
        /// Raised by both buttons; OK raises it straight after starting the async send, so the
        /// window closes before the e-mail goes out.
        /// </summary>
        public event EventHandler CloseViewWindow; //closes this window event inherts IsilverWindow Content
        ApplicationStoreDataResult result = new ApplicationStoreDataResult();
 
        /// <summary>
        /// this page get passed the Application Store objects for user convinence
        /// </summary>
        public RequestDemoPage()
        {
            // Required to initialize variables
            InitializeComponent();
            Loaded += new RoutedEventHandler(RequestDemoPage_Loaded);
        }

        public void RequestDemoPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded is raised on this control, so sender is this page; the DataContext is read
            // here, not in the constructor, because the caller sets it after construction.
            detailsView = sender as RequestDemoPage;
            if (detailsView != null)
                result = detailsView.DataContext as ApplicationStoreDataResult;
        }

        #region ISilverWindowContent Members

        /// <summary>
        /// Null leaves this choice to the hosting window's default; the other nullable members
        /// below do the same.
        /// </summary>
        public bool? CanClose
        {
            get { return null; }
        }

        /// <summary>
        /// We dont want to maximize this window
        /// </summary>
        public bool? CanMaximize
        {
            get { return null; }
        }
        /// <summary>
        /// This would enable the user to move the pop up window around with he click and drag.
        /// We dont want to move this windwo becuase its not necissary.
        /// </summary>
        public bool? CanMove
        {
            get { return null; }
        }
        /// <summary>
        /// Same with CanMove except user can resize the window, and we don't want to.
        /// </summary>
        public bool? CanResize
        {
            get { return null; }
        }

        public bool? AutoFocusContent
        {
            get { return null; }
        }

        /// <summary>
        /// This property overrides the default window size. 
        /// </summary>
        public Size? DefaultWindowSize
        {
            get
            {
                // The only window setting given here: 530 wide by 300 tall.
                return new Size(530, 300);
            }
        }

        public string WindowTitle
        {
            get { return null; }
        }
        #endregion



        #region EventHandlers
        private void btnOk_Click(object sender, RoutedEventArgs e) // user hit okay button
        {
            //shoot off email
            SilverInvoker.SafeExecuteAsync(() =>
            {
                // The account lookup and the e-mail send run off the UI thread, which is why the
                // text box is read through SafeExecuteUI.
                Account account = SilverServices.AccountService.GetCurrentAccount(NorbeTix.UI.SilverServices.Context);
                string comments = string.Empty;
                SilverInvoker.SafeExecuteUI(() =>
                {
                    // This assignment runs on the UI thread; the next line reads comments after
                    // SafeExecuteUI returns, so the text is present only if that call waits for
                    // the UI work to finish.
                    comments = txtComments.Text;
                });
                // account and result are used without null checks; result is null when the
                // DataContext was not an ApplicationStoreDataResult, because the as cast in the
                // Loaded handler replaces the default instance.
                AppStorePart.AppStoreServiceClient.SendRequestDemoEmail(NorbeTix.UI.SilverServices.Context, account.EmailAddress,result.ApplicationName,comments);
            });
            //close 
            if (CloseViewWindow != null) // this closes this view
                CloseViewWindow(this, e);
        }
        private void btnClose_Click(object sender, RoutedEventArgs e) // user hit close button
        {
            //close 
            if (CloseViewWindow != null) // this closes this view 
                CloseViewWindow(this, e);
        }
        #endregion  
    }
}
