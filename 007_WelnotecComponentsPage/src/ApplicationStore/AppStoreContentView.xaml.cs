/*
 * Shows an application store entry's documents and articles in separate tabs. When the control
 * loads, it fetches the folder's documents and articles on a worker thread and wraps each result
 * flagged IsArticle in an ApplicationStoreArticleHelper. Bind then runs on the dispatcher, where
 * each document is wrapped in an ApplicationStoreDocumentHelper. The documents are split by file
 * type into videos, screenshots and PDFs, and each non-empty group's tab is made visible. Later,
 * each tab change assigns the matching list's items. Each helper exposes a command: for a document
 * it looks up and runs a "View Document" action, and for an article it opens the article in a new
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer.Services.Document;
using Decisions.ApplicationStore.Service.AppStore;
using NorbeTix.UI.Controls.Layers;
using DecisionsFramework.SL;
using Welnotec.Core;
using Welnotec.Core.Helpers;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using DecisionsFramework.ServiceLayer.Actions.ApplicationLaunch;
using DecisionsFramework.ServiceLayer.Actions.ApplicationLaunch.FormEntity;
using NorbeTix.UI.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DecisionsFramework.ServiceLayer.Services.KnowledgeBase;
using Welnotec.Components.Page.KnowledgeBase;



namespace Welnotec.Components.Page.ApplicationStore
{
    /// <summary>
    /// Wraps one document record for list binding. Its command searches for the record's view
    /// action off the UI thread, then runs that action on the dispatcher.
    /// </summary>
    public class ApplicationStoreDocumentHelper
    {
        /// <summary>
        /// Overwritten on each click with the actions found by the latest search.
        /// </summary>
        private BaseActionType[] actions;
        private ApplicationStoreDocumentData applicationStoreDocument;

        public ApplicationStoreDocumentData ApplicationStoreDocument
        {
            get
            {
                return this.applicationStoreDocument;
            }
            set
            {
                this.applicationStoreDocument = value;
            }
        }

       
        /// <summary>
        /// Created once in the constructor; the private setter keeps bindings from replacing it.
        /// </summary>
        DelegateCommand click_DocumentCommand;
        public DelegateCommand Click_DocumentCommand
        {
            get
            {
                return this.click_DocumentCommand;
            }
            private set 
            {
                this.click_DocumentCommand = value;
            }
        }
        public ApplicationStoreDocumentHelper()
        {
            
            this.Click_DocumentCommand = new DelegateCommand(click_btn);
    
        }

        /// <summary>
        /// The command parameter is cast to ApplicationStoreDocumentHelper, so the binding must
        /// pass the helper itself. The record used comes from that parameter, not from this
        /// instance's own field.
        /// </summary>
        void click_btn(object args)
        {
            var documentHelper = ((ApplicationStoreDocumentHelper)args);

            // The service search runs inside SafeExecuteAsync. Its result is handed to
            // SilverDispatcher.Send, so ActionHelper executes on the dispatcher.
            SilverInvoker.SafeExecuteAsync(() =>
                {
                    // Limits the search to the Document entity with this DocumentId, and by name
                    // to "View Document", using ActionSearchType.WithQuery.
                    this.actions = SilverServices.FolderService.SearchForActionsForAnyEntity(SilverServices.Context, 
                                    new EntityActionType[1],
                                    typeof(Document).FullName, 
                                    documentHelper.ApplicationStoreDocument.DocumentId,
                                    new string[]{"View Document"},
                                    ActionSearchType.WithQuery);
                    // Passes the ids as arguments, so InvokeAction needs no access to the helper.
                    SilverDispatcher.Send(this.InvokeAction, this.actions, documentHelper.ApplicationStoreDocument.DocumentId, documentHelper.ApplicationStoreDocument.FolderId);
                    
                });
        }

        /// <summary>
        /// Runs only the first action found. With a null or empty array nothing happens, so a
        /// document with no matching action gives no visible response.
        /// </summary>
        private void InvokeAction(BaseActionType[] actions, string entityID, string entityFolderID)
        {
            if(actions != null && actions.Length > 0)
            {
                var action = actions[0];

                ActionHelper.ExecuteCommand(action, SilverServices.Context, typeof (Document).FullName,
                                            entityID, entityFolderID);
            }
        }
    }

    /// <summary>
    /// Wraps one knowledge base result for list binding; its command opens that result in a new
    /// window.
    /// </summary>
    public class ApplicationStoreArticleHelper
    {
        /// <summary>
        /// Reassigned on each click, so it refers only to the most recently opened window.
        /// </summary>
        private SilverWindow window;
        private KnowledgeBaseContentView kbContentView;
        private KnowledgeBaseResult applicationStoreArticle;

        public KnowledgeBaseResult ApplicationStoreArticleData
        {
            get
            {
                return this.applicationStoreArticle;
            }
            set
            {
                this.applicationStoreArticle = value;
            }
        }
        DelegateCommand click_hyperbnCommand;
        public DelegateCommand Click_hyperbnCommand
        {
            get
            {
                return this.click_hyperbnCommand;
            }
            private set
            {
                this.click_hyperbnCommand = value;
            }
        }
        
        public ApplicationStoreArticleHelper()
        {

            this.Click_hyperbnCommand = new DelegateCommand(click_btn);

        }

        /// <summary>
        /// As with the document helper, the command parameter must be the helper instance itself.
        /// </summary>
        void click_btn(object args)
        {
            // Each click creates a new view and window; the view's close event closes its own window.
            this.kbContentView = new KnowledgeBaseContentView();
            
                this.kbContentView.Result = ((ApplicationStoreArticleHelper)args).ApplicationStoreArticleData;
                this.kbContentView.ViewDetails = Visibility.Collapsed;
                this.window = new SilverWindow(this.kbContentView)
                    {
                        Title = "Article",
                        CanClose = true,
                        CanResize = true,
                        CanMaximize = true
                    };
                // The close handler captures this local rather than the field, so a later click
                // that reassigns the field still closes the right window.
                SilverWindow openedWindow = this.window;
                this.kbContentView.CloseViewWindow += (s, a) => openedWindow.Close();
                this.window.Show();

          
        }

    }

    public partial class AppStoreContentView : UserControl, ISilverWindowContent
    {
        /// <summary>
        /// Filled in Bind. The videos, screenShots and pdfDocs fields are deferred queries over
        /// this list, so they re-filter it each time they are counted or copied.
        /// </summary>
        List<ApplicationStoreDocumentHelper> documentsdata = new List<ApplicationStoreDocumentHelper>();
        /// <summary>
        /// Filled on the worker thread in the Loaded handler, and only with results whose IsArticle
        /// is true.
        /// </summary>
        List<ApplicationStoreArticleHelper> articlesdata = new List<ApplicationStoreArticleHelper>();
        IEnumerable<ApplicationStoreDocumentHelper> screenShots;
        IEnumerable<ApplicationStoreDocumentHelper> videos;
        IEnumerable<ApplicationStoreDocumentHelper> pdfDocs;

        public Nullable<bool> CanClose
        {
            get { return null; }
        }

        public Nullable<bool> CanMaximize
        {
            get { return null; }
        }

        public Nullable<bool> CanMove
        {
            get { return null; }
        }

        public Nullable<bool> CanResize
        {
            get { return null; }
        }

        public Nullable<bool> AutoFocusContent
        {
            get { return null; }
        }

        /// <summary>
        /// The only ISilverWindowContent member here that returns a value: a default host window of
        /// 967 by 650.
        /// </summary>
        public Nullable<Size> DefaultWindowSize
        {
            get { return new Size(967, 650); }
        }

        public string WindowTitle
        {
            get { return null; }
        }


        public AppStoreContentView()
        {
            InitializeComponent();
            // Loading waits for Loaded because the handler reads the ApplicationStoreDataResult
            // from DataContext.
            this.Loaded += new RoutedEventHandler(AppStoreContentView_Loaded);
           
          

         this.tabPages.SelectionChanged+=new SelectionChangedEventHandler(tabPages_SelectionChanged);

  
    
        }

        /// <summary>
        /// Lists rebind on every tab change. Each list's ItemsSource is cleared and then set to a
        /// fresh array taken from the current queries.
        /// </summary>
        void tabPages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The lists' own SelectionChanged bubbles up to the tab control; only a tab change rebinds.
            if (e.OriginalSource != tabPages) return;
            var tabControl = sender as TabControl;

            if (tabControl != null)
            {
                var item = tabControl.SelectedItem as TabItem;
                // Cases match the tab headers' text exactly, including "SreenShots". Any other
                // header falls to default and changes nothing.
                switch (item.Header.ToString())
                {
                    case "Description":

                        break;

                    case "SreenShots":
                        this.lstSS1.ItemsSource = null;
                        // Paging applies only above four items. For example, 9 screenshots become
                        // a PagedCollectionView with PageSize 4, which screenShotsPager shows as
                        // pages of 4, 4 and 1. With 4 or fewer, a plain array is bound and the
                        // pager's Source is left unchanged.
                        if (screenShots.Count() > 4)
                        {
                            PagedCollectionView pagedView = new PagedCollectionView(screenShots.ToArray());
                            pagedView.PageSize = 4;
                            this.screenShotsPager.Source = pagedView;
                            this.lstSS1.ItemsSource = pagedView;
                            
                        }
                        else
                        {
                            this.lstSS1.ItemsSource = screenShots.ToArray();
                        }
                        break;

                    case "Videos":
                        this.lstVideo.ItemsSource = null;
                        this.lstVideo.ItemsSource = videos.ToArray();

                        break;
                    case "WhitePapers":
                        this.lstWhitePapers.ItemsSource = null;
                        this.lstWhitePapers.ItemsSource = pdfDocs.ToArray();

                        break;
                    case "Articles":
                        this.lstArticles.ItemsSource = null;
                        this.lstArticles.ItemsSource = articlesdata.ToArray();
                        break;
                    default: break;

                }
            }
        }


        /// <summary>
        /// The sender is this control. Nothing loads when the result's FolderId is null or empty.
        /// </summary>
        void AppStoreContentView_Loaded(object sender, RoutedEventArgs e)
        {
            var window = sender as AppStoreContentView;

            var result = window.DataContext as ApplicationStoreDataResult;
            if (!string.IsNullOrEmpty(result.FolderId))
            {

                // Both service calls run on a separate thread. Only Bind is sent back to the
                // dispatcher, because it touches controls.
                SilverDispatcher.StartThread(
                    () =>
                    {
                        ApplicationStoreDocumentData[] documents = AppStorePart.AppStoreServiceClient.GetAllDocumentsByApplicationFolderId(NorbeTix.UI.SilverServices.Context, result.FolderId);
                       KnowledgeBaseResult[] articles = AppStorePart.AppStoreServiceClient.GetAllArticlesByApplicationFolderId(NorbeTix.UI.SilverServices.Context, result.FolderId);

                        foreach(KnowledgeBaseResult res in articles)
                        {
                            // Results not flagged IsArticle are dropped, so they never appear in
                            // the Articles list.
                            if(res.IsArticle)
                            {
                            ApplicationStoreArticleHelper articleHelper = new ApplicationStoreArticleHelper();
                            articleHelper.ApplicationStoreArticleData = res;
                            articlesdata.Add(articleHelper);

                            }

                        }
                        // Bind receives the full articles array, not the filtered articlesdata
                        // list.
                        SilverDispatcher.Send(() => this.Bind(documents,result.FolderId,articles));
                    });
            }
        }

        /// <summary>
        /// Runs on the UI thread. Tabs are only made visible here, never hidden, so each tab stays
        /// in whatever state the markup gave it until its group proves non-empty.
        /// </summary>
        void Bind(ApplicationStoreDocumentData[] documents,string FolderId,KnowledgeBaseResult[] articles)
        {
            if (documents != null && documents.Length > 0)
            {
                foreach (ApplicationStoreDocumentData document in documents)
                {
                    // Each document is stamped with the folder id, so its view command can pass
                    // that id to ActionHelper.
                    document.FolderId = FolderId;
                    ApplicationStoreDocumentHelper documentHelper = new ApplicationStoreDocumentHelper();
                    documentHelper.ApplicationStoreDocument = document;
                    documentsdata.Add(documentHelper);
                }

                 // Types match without regard to case, so "WMV" and "wmv" both count as videos. A
                 // type other than wmv, png or pdf appears in no tab.
                 videos =
                    from document in documentsdata
                    where document.ApplicationStoreDocument.DocumentType.Equals("wmv", StringComparison.InvariantCultureIgnoreCase)
                    select document;
                if (videos.Count() > 0)
                {
                    this.tabVideos.Visibility = Visibility.Visible;
                }

                 screenShots =
                    from document in documentsdata
                    where document.ApplicationStoreDocument.DocumentType.Equals("png", StringComparison.InvariantCultureIgnoreCase)
                    select document;
                if (screenShots.Count() > 0)
                {
                    this.tabSreenShots.Visibility = Visibility.Visible;
                }

                pdfDocs =
                    from document in documentsdata
                    where document.ApplicationStoreDocument.DocumentType.Equals("pdf", StringComparison.InvariantCultureIgnoreCase)
                    select document;
                if (pdfDocs.Count() > 0)
                {
                    this.tabWhitePapers.Visibility = Visibility.Visible;
                }



            }
            // The Articles tab depends on the raw articles count, checked whether or not any
            // documents were found.
            if (articles != null && articles.Length > 0)
            {
                
                    this.tabArticles.Visibility = Visibility.Visible;
                    
                
            }

        }


    }
}
