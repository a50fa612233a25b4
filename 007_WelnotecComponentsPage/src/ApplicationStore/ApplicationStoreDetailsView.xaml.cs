/*
 * Shows a summary card for an application store entry: its features list and counts of
 * screenshots, white papers and videos. Each count is stored in a text block's Tag, and a block
 * whose count is zero is collapsed. On Loaded, the folder's documents are fetched on a separate
 * thread and stored along with the result's features, and Bind then applies them on the
 * dispatcher. Two click handlers open windows that share this control's DataContext: one shows an
 * AppStoreContentView with the full content tabs, the other a RequestDemoPage that can close its
 * own window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer.Services.Document;
using Decisions.ApplicationStore.Service.AppStore;
using NorbeTix.UI.Controls.Layers;
using DecisionsFramework.SL;
using Welnotec.Core;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using DecisionsFramework.ServiceLayer.Actions.ApplicationLaunch;
using DecisionsFramework.ServiceLayer.Actions.ApplicationLaunch.FormEntity;
using System.Windows.Controls.Primitives;

namespace Welnotec.Components.Page.ApplicationStore
{
    public partial class ApplicationStoreDetailsView : UserControl
    {
		/// <summary>
		/// Holds whichever window was opened last by either click handler.
		/// </summary>
		private SilverWindow window;
        
        private ApplicationStoreFeature[] features;
        /// <summary>
        /// The three counts start at zero and are recomputed only when Documents is non-null. A
        /// null document list therefore leaves every count at zero and collapses all three blocks.
        /// </summary>
        private int screenShotCount;
        private int videoCount;
        private int whitePaperCount;
        private ApplicationStoreDocumentData[] documents;

        public ApplicationStoreFeature[] Features
        {
            get
            {
                return this.features;
            }
            set
            {
                this.features = value;
            }
        }
        public int ScreenShotCount
        {
            get
            {
                return this.screenShotCount;
            }
            set
            {
                this.screenShotCount = value;
            }
        }
        public int VideosCount
        {
            get
            {
                return this.videoCount;
            }
            set
            {
                this.videoCount = value;
            }
        }
        public int WhitePapersCount
        {
            get
            {
                return this.whitePaperCount;
            }
            set
            {
                this.whitePaperCount = value;
            }
        }
        public ApplicationStoreDocumentData[] Documents
        {
            get
            {
                return this.documents;
            }
            set
            {
                this.documents = value;
            }
        }
        public ApplicationStoreDetailsView()
        {
           

            InitializeComponent();
            
            this.ScreenShotCount = 0;
            this.WhitePapersCount = 0;
            this.VideosCount = 0;
            this.Loaded += new RoutedEventHandler(DetailsView_Loaded);
        }

        /// <summary>
        /// Must run on the UI thread; it reaches it through SilverDispatcher.Send after the
        /// worker-thread fetch.
        /// </summary>
        void Bind()
        {
          
            this.lstFeatures.ItemsSource = this.Features;

            if (this.Documents != null)
            {

                // Types match without regard to case, giving the same png, pdf and wmv split that
                // AppStoreContentView uses for its tabs. For example, documents typed "PNG", "png"
                // and "pdf" give ScreenShotCount 2 and WhitePapersCount 1.
                var screenShots =
                from document in this.Documents
                where document.DocumentType.Equals("png", StringComparison.InvariantCultureIgnoreCase)
                select document;

                var pdfDocs =
                from document in this.Documents
                where document.DocumentType.Equals("pdf", StringComparison.InvariantCultureIgnoreCase)
                select document;
                var videos =
                from document in this.Documents
                where document.DocumentType.Equals("wmv", StringComparison.InvariantCultureIgnoreCase)
                select document;

                this.ScreenShotCount = screenShots.ToArray().Length;
                this.WhitePapersCount = pdfDocs.ToArray().Length;
                this.VideosCount = videos.ToArray().Length;


            }

             if (this.ScreenShotCount == 0)
             {
                 this.tbScreenShots.Visibility = System.Windows.Visibility.Collapsed;
                 
             }
             else
             {

                 // The count is stored as a string in Tag, not in the block's text.
                 this.tbScreenShots.Tag = this.ScreenShotCount.ToString();
                 this.tbScreenShots.Visibility = System.Windows.Visibility.Visible;
                
             }
            if(this.WhitePapersCount==0)
            {
                this.tbWhitePapers.Visibility = System.Windows.Visibility.Collapsed;

            }
            else
            {
                this.tbWhitePapers.Tag = this.WhitePapersCount.ToString();
                this.tbWhitePapers.Visibility = System.Windows.Visibility.Visible;
            }
            if (this.VideosCount == 0)
            {
                this.tbVideos.Visibility = System.Windows.Visibility.Collapsed;

            }
            else
            {
                this.tbVideos.Tag = this.VideosCount.ToString();
                this.tbVideos.Visibility = System.Windows.Visibility.Visible;
                
            }
            this.UpdateLayout();
        }

        /// <summary>
        /// When FolderId is null or empty, Bind never runs, so the features list and count blocks
        /// keep the state set by the markup.
        /// </summary>
        void DetailsView_Loaded(object sender, RoutedEventArgs e)
        {
            var detailsView = sender as ApplicationStoreDetailsView;
            var result = detailsView.DataContext as ApplicationStoreDataResult;
            var tag = detailsView.Tag as string;

            if(!string.IsNullOrEmpty(result.FolderId))
            {

                SilverDispatcher.StartThread(
                    () =>
                    {
                        
                            ApplicationStoreDocumentData[] documentsUnknown = AppStorePart.AppStoreServiceClient.GetAllDocumentsByApplicationFolderId(NorbeTix.UI.SilverServices.Context, result.FolderId);
                            // Documents and Features are both assigned on the worker thread before
                            // Bind is queued, so Bind sees both values.
                            this.Documents= documentsUnknown;
                            this.Features = result.Features;
                            SilverDispatcher.Send(this.Bind);
                        
                    });
            }
        }


        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
			// The content view receives the same DataContext and reads it in its own Loaded
			// handler, so it fetches the folder's documents again along with its articles.
			var content = new AppStoreContentView() { DataContext = this.DataContext };
			
            
            this.window = new SilverWindow(content)
				  {
					  CanClose = true,
					  Title = "Application Store",
					  CanResize = false,
					  CanMaximize = false
				  };
            this.window.Show();

        }

        private void btnRequestButton_Click(object sender, RoutedEventArgs e)
        {

            RequestDemoPage demoPage = new RequestDemoPage() { DataContext = this.DataContext };
            // The demo page raises CloseViewWindow to close its own host window.
             this.window = new SilverWindow(demoPage)
            {
                CanClose = true,
                Title = "Request Demo",
                CanResize = false,
                CanMaximize=false
            };
            // The close handler captures this local, so it targets this demo window even if
            // another click reassigns the field.
            SilverWindow openedWindow = this.window;
            demoPage.CloseViewWindow += (s, a) => openedWindow.Close();
            this.window.Show();
        }

        
    }
}
