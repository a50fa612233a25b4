/*
 * Lists the popular entities of a folder and passes list clicks on to subscribers. On Loaded, or
 * through RefreshPopularPanel, the folder id is read from DataContext. A dispatcher thread then
 * fetches the entities and stores them with a visibility flag. Bind, sent back to the dispatcher,
 * sets the list source and shows or collapses the panel. Each left-button release on the list
 * raises OnPopularArticleClick.
 */
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Document;
using DecisionsFramework.Data.DataTypes;
using NorbeTix.UI;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.SL;
using System.Windows.Input;

namespace Welnotec.Components.Page.KnowledgeBase
{
    public partial class PopularArticlePanel : UserControl
    {
        private bool isVisible;
        private EntityHeaderData[] popularEntities;
        private string folderId;
        public bool IsVisible
        {
            get { return isVisible; }
            set { this.isVisible = value; }
        }
        public EntityHeaderData[] PopularEntities
        {
            get { return popularEntities; }
            set { this.popularEntities = value; }
        }        
        public string FolderID
        {
            get { return folderId; }
            set { folderId = value; }
        }

        public PopularArticlePanel()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PopularArticlePanel_Loaded);
            PopularList.MouseLeftButtonUp += new MouseButtonEventHandler(PopularList_MouseLeftButtonUp);            
        }

        void PopularList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.InvokeOnPopularArticleClick(sender, e);
        }

        void PopularArticlePanel_Loaded(object sender, RoutedEventArgs e)
        {
            PopularArticlePanel popularComponent = sender as PopularArticlePanel;
            if (popularComponent != null && popularComponent.DataContext != null)
            {
                // Without a DataContext the FolderID already set is used.
                FolderID = popularComponent.DataContext.ToString();
            }
            SilverDispatcher.StartThread(() =>
            {
                
                // Called off the UI thread, with null passed as the type argument alongside
                // FolderID.
                EntityHeaderData[] popular = SilverServices.PopularEntitiesService.GetPopularEntitiesByType(SilverServices.Context, null, FolderID);
                if (popular != null && popular.Length > 0)
                    IsVisible = true;
                else
                    IsVisible = false;

                // Stored even when null or empty, so Bind clears the list as well as collapsing
                // the panel.
                PopularEntities = popular;

                SilverDispatcher.Send(() => Bind());
            });
        }

        private void Bind()
        {
            this.PopularList.ItemsSource = PopularEntities;
            if (IsVisible)
                this.Visibility = System.Windows.Visibility.Visible;
            else
                this.Visibility = System.Windows.Visibility.Collapsed;
        }
        
        public void RefreshPopularPanel()
        {
            // Repeats the load with this panel as sender, re-reading the folder from DataContext.
            this.PopularArticlePanel_Loaded(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Handlers receive the list box as sender, and the event is raised on any release over the
        /// list.
        /// </summary>
        public event MouseEventHandler OnPopularArticleClick;
        public void InvokeOnPopularArticleClick(object sender, MouseEventArgs e) 
        {
            if (this.OnPopularArticleClick != null)
                this.OnPopularArticleClick(sender, e);
        }
    }
}
