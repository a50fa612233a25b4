/*
 * Hosts two trees that swap visibility: the main component inspector bound to the root model, and
 * a search tree built from it when search text is entered. Clearing the search restores the main
 * tree and drops the search model, and selecting a node in the main tree forwards its model to the
 * optional callback.
 */
using System;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Tree;
using Welnotec.Designers.Common.Inspector;

namespace Welnotec.Designers.Common.Sidebar
{
    public partial class SidebarExplorerView : UserControl
    {
        private ISilverNodeModel rootModel;
        private Action<ISilverNodeModel> callback;
        public SidebarExplorerView( ISilverNodeModel rootModel, Action<ISilverNodeModel> callback )
        {
            if ( rootModel == null )
                throw new ArgumentNullException( "rootModel" );

            // InitializeComponent must run first so componentInspector exists before its root is
            // assigned.
            InitializeComponent();

            componentInspector.RootModelNode = this.rootModel = rootModel;
            this.callback = callback;
        }

        private void OnComponentSearchBoxSearch( object sender, SilverSearchBox.SearchEventArgs e )
        {
            if ( string.IsNullOrWhiteSpace( e.SearchText ) )
            {
                componentInspector.Visibility = System.Windows.Visibility.Visible;
                componentSearchInspector.Visibility = System.Windows.Visibility.Collapsed;
                // Nulling the root releases the search model built for the previous text.
                componentSearchInspector.RootModelNode = null;
            }
            else
            {
                componentSearchInspector.RootModelNode = new InspectorSearchNodeModel( componentInspector, e.SearchText );
                componentSearchInspector.Visibility = System.Windows.Visibility.Visible;
                componentInspector.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void OnComponentInspectorSelectedNodeChanged( object sender, NorbeTix.UI.Controls.Timber.SilverTreeNodeEventArgs args )
        {
            // Selections with no node model are not forwarded, so the callback always receives a
            // non-null model.
            if ( callback != null && args.NodeModel != null )
                callback( args.NodeModel );
        }
    }
}
