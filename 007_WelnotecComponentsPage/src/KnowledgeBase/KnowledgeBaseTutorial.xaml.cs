/*
 * Shows thumbnails of the documents in a folder and opens a document in a window when one is
 * clicked. On Loaded, or through RefreshKBTutorial, the folder id is taken from DataContext. A
 * dispatcher thread then fetches the documents and each thumbnail, storing them in ThumbnailData
 * and IsVisible. Bind then runs on the dispatcher, sets the list source and collapses the control
 * when nothing was found. A left-button release inside the selected item fills a
 * KnowledgeBaseResult and shows it in a KnowledgeBaseContentView window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Document;
using DecisionsFramework.Data.DataTypes;
using System.Collections.Generic;
using NorbeTix.UI;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.KnowledgeBase;
using NorbeTix.UI.Controls.Layers;
using System.Windows.Input;

namespace Welnotec.Components.Page.KnowledgeBase
{
    public partial class KnowledgeBaseTutorial : UserControl
    {
        /// <summary>
        /// Only the most recently opened window.
        /// </summary>
        private SilverWindow window;
        private bool isVisible;
        private string folderId;

        public bool IsVisible
        {
            get { return isVisible; }
            set { this.isVisible = value; }
        }

        public string FolderID
        {
            get { return folderId; }
            set { folderId = value; }
        }

        /// <summary>
        /// Each document mapped to its thumbnail; the list box binds to this dictionary, so its
        /// items are KeyValuePair entries.
        /// </summary>
        public Dictionary<Document, FileData> ThumbnailData { get; set; }
       
       
        KnowledgeBaseResult result = new KnowledgeBaseResult();
        public KnowledgeBaseTutorial()
        {
            InitializeComponent();
                        
            if (IsVisible)
                this.Visibility = System.Windows.Visibility.Visible;

            lstThumb.MouseLeftButtonUp += new MouseButtonEventHandler(lstThumb_MouseLeftButtonUp);
            this.Loaded += new RoutedEventHandler(UserControl_Loaded);
        }

        void lstThumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GlobalPoint point = e;
            ListBox lsb = sender as ListBox;

            // Container of the currently selected entry, used to check where the button was
            // released.
            ListBoxItem lsi = lstThumb.ItemContainerGenerator.ContainerFromItem(lsb.SelectedItem) as ListBoxItem;

            // Acts only when the release point falls inside the selected item's container, so a
            // release elsewhere in the list opens nothing.
            if (point.IsInside(lsi))
            {
                KnowledgeBaseContentView kbContentView = new KnowledgeBaseContentView();

                // The cast holds because Bind sets ItemsSource to the Dictionary<Document,
                // FileData>.
                var selectedDoc = (KeyValuePair<Document, FileData>)lstThumb.SelectedItem;

                result.Description = selectedDoc.Key.EntityDescription;
                result.EntityName = selectedDoc.Key.EntityName;
                // The item is always marked as a document of type Document, taking its name,
                // description and id from the selected key.
                result.EntityType = KnowledgeBaseType.Document;
                result.ID = selectedDoc.Key.DocumentID;
                result.IsDocument = true;                
                kbContentView.Result = result;
                this.window = new SilverWindow(kbContentView)
                {
                    Title = "Document",
                    CanClose = true,
                    CanResize = true,
                    CanMaximize = true
                };
                // The local copy ties each view's close handler to its own window; this.window is
                // overwritten by the next click.
                SilverWindow openedWindow = this.window;
                kbContentView.CloseViewWindow += (s, args) => openedWindow.Close();
                // Open the window as a window
                window.Show();
            }


        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {                        
            ApplyTemplate();
            KnowledgeBaseTutorial kb = sender as KnowledgeBaseTutorial;
            if (kb != null && kb.DataContext != null)
            {
                // DataContext's string form becomes the folder id; without a DataContext the
                // existing FolderID is used.
                FolderID = kb.DataContext.ToString();
            }
            SilverDispatcher.StartThread(() =>
            {     
                // Runs off the UI thread and makes one service call for the list plus one
                // thumbnail call per document, so three documents mean four calls.
                Document[] tutorials = SilverServices.DocumentService.GetDocumentsWithTumbnailsByFolderId(SilverServices.Context, FolderID);
                if (tutorials != null && tutorials.Length > 0)
                {
                    IsVisible = true;
                    Dictionary<Document, FileData> dic = new Dictionary<Document, FileData>();
                    foreach (Document doc in tutorials)
                    {
                        FileData thumbnail = SilverServices.DocumentService.GetDocumentThumbnailData(SilverServices.Context, doc.DocumentID);
                        dic.Add(doc, thumbnail);
                    }

                    // On an empty result this stays as it was; Bind then leaves the list source
                    // untouched and only collapses the control.
                    this.ThumbnailData = dic;                    
                }
                else 
                {
                    IsVisible = false;
                }

                // Bind touches controls, so it is sent back through the dispatcher after the fetch
                // finishes.
                SilverDispatcher.Send(() => Bind());
            });            
        }

        private void Bind() 
        {
            if (this.ThumbnailData != null && this.ThumbnailData.Count > 0)
                this.lstThumb.ItemsSource = this.ThumbnailData;

            if (IsVisible)
                this.Visibility = System.Windows.Visibility.Visible;
            else
                this.Visibility = System.Windows.Visibility.Collapsed;
        }
       
        /// <summary>
        /// Reruns the whole load with this control as sender, so FolderID is read again from
        /// DataContext.
        /// </summary>
        public void RefreshKBTutorial() 
        {
            this.UserControl_Loaded(this, new RoutedEventArgs());
        }
    }
}
