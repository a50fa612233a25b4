namespace Welnotec.Host
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using NorbeTix.UI.Adorners;
    using NorbeTix.UI.Contexts;
    using NorbeTix.UI.Workers;
    using Welnotec.Core;

    /// <summary>
    /// The portal's root. SilverApplication initializes it as the root's context once it is shown;
    /// the application's frontend controller then loads the user's portal and puts the Frontend in
    /// LayoutRoot.
    /// </summary>
    public partial class Page : UserControl, ISilverContext, IAdornerLayerProvider
    {
        public Page()
        {
            // Loads Page.xaml; without this call LayoutRoot stays null.
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs on a worker thread, at start and again after a restart for another user.
        /// </summary>
        public void Initialize(IBackgroundWorker worker)
        {
            App app = SilverApplication.Current as App;
            if (app != null && app.FrontendController != null)
                app.FrontendController.Initialize(worker);
        }

        public Panel RootPanel
        {
            get { return this.LayoutRoot; }
        }

        public bool IsDesigner
        {
            get { return false; }
        }

        public DesignerInformation DesignerInformation
        {
            get { return null; }
        }

        public T CreateAdornerLayer<T>(string id) where T : FrameworkElement, IAdornerLayer, new()
        {
            T layer = new T { Name = id, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            this.LayoutRoot.Children.Add(layer);
            return layer;
        }

        /// <summary>
        /// Layers are LayoutRoot children named by their id; a missing one is created, so the same
        /// id always gives the same layer.
        /// </summary>
        public IAdornerLayer GetAdornerLayer(string id)
        {
            IAdornerLayer layer = this.LayoutRoot.Children.OfType<FrameworkElement>().FirstOrDefault(e => e is IAdornerLayer && e.Name == id) as IAdornerLayer;
            return layer ?? this.CreateAdornerLayer<AdornerLayer>(id);
        }
    }
}
