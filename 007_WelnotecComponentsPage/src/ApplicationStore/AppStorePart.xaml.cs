/*
 * Shows the application store items in a list box, with a details view and a connector for the
 * selected item. In preview or runtime, the items are fetched off the UI thread through one shared
 * service client. They are then bound on the UI thread, paged five at a time when there are more
 * than five. After binding, the first item is selected, and that raises the selection handler that
 * builds the details view.
 */
using Decisions.ApplicationStore.Service.AppStore;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using Welnotec.Core.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Components.Page.ApplicationStore
{
    public partial class AppStorePart : SilverPart
    {

        /// <summary>
        /// Created on the first read of AppStoreServiceClient and then reused by every instance,
        /// including RequestDemoPage.
        /// </summary>
        private static ApplicationStoreServiceClient appStoreServiceClient;
        public static ApplicationStoreServiceClient AppStoreServiceClient
        {
            get
            {
                if (appStoreServiceClient == null)
                    appStoreServiceClient = new ApplicationStoreServiceClient();
                return appStoreServiceClient;
            }
        }

        /// <summary>
        /// Set only when the service returns at least one item; otherwise it keeps its previous
        /// value.
        /// </summary>
        ApplicationStoreDataResult[] data;
        [DecisionsFramework.Design.Properties.PropertyHidden]
        public ApplicationStoreDataResult[] Data { get { return data; } set { data = value; } }

        public AppStorePart()
        {
            // Required to initialize variables
            InitializeComponent();
            Title = "Application Store";
            this.ComponentName = "Application Store";

            appList.SelectionChanged += new SelectionChangedEventHandler(appList_SelectionChanged);

        }

        void appList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs for user clicks and for the selection of the first item made in
            // InitializeAsync.
            ListBox itclbx = sender as ListBox;
            if (itclbx != null)
            {
                ApplicationStoreDataResult rslt = (ApplicationStoreDataResult)itclbx.SelectedItem;
                DetailsViewContent.Content = "";
                ApplicationStoreDetailsView appDetails = new ApplicationStoreDetailsView();
                appDetails.DataContext = rslt;
                DetailsViewContent.Content = appDetails;
                //Set Connector so its matches the item that was clicked
                Connector.Visibility = Visibility.Visible;
                Canvas.SetLeft(Connector, 310);
                // Aligns the connector with the selected row using a 92 unit row step and a 30
                // unit offset: index 2 gives 2 * 92 + 30 = 214.
                Canvas.SetTop(Connector, itclbx.SelectedIndex * 92 + 30);
            }
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);

            // The designer gets no service call, so the designer surface shows an empty list.
            switch (EnvironmentState)
            {
                case SilverEnvironmentState.Design:
                    {

                        break;
                    }
                case SilverEnvironmentState.Preview:
                case SilverEnvironmentState.Runtime:
                    {
                        InitializeAsync();
                        break;
                    }
            }
        }

        void InitializeAsync()
        {
            // Only the service call runs off the UI thread; the control updates go back through
            // SafeExecuteUI.
            SilverInvoker.SafeExecuteAsync(() =>
            {
                ApplicationStoreDataResult[] AppData = AppStoreServiceClient.GetAllApplicationStoreItemsWithIcons(NorbeTix.UI.SilverServices.Context);
                SilverInvoker.SafeExecuteUI(() =>
                {
                    // Sets ListBox and pager to the data.
                    if (AppData != null)
                    {
                        // A null result leaves the list and details untouched, while an empty one
                        // hides the details area.
                        if (AppData.Length > 0)
                        {
                            Data = AppData;
                            // With 7 items, the pager appears and the first page shows items 0 to
                            // 4. With 5 or fewer, the array is bound directly and the pager is
                            // left as it is.
                            if (Data.Length > 5)
                            {
                                dataPager1.Visibility = Visibility.Visible;
                                PagedCollectionView pcv = new PagedCollectionView(Data);
                                // Set the number of items you want to display per page
                                pcv.PageSize = 5;
                                dataPager1.Source = pcv;
                                appList.ItemsSource = pcv;
                            }
                            else
                            {
                                appList.ItemsSource = Data;
                            }
                            // Raises SelectionChanged, which fills DetailsViewContent before the
                            // area is shown.
                            appList.SelectedItem = Data[0];
                            DetailsViewContent.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            DetailsViewContent.Visibility = Visibility.Collapsed;
                        }
                    }
                });
            });
        }
    }
}
