/*
 * Offers an explorer tree as a sidebar item named EXPLORER. Its view is built on the first GetView
 * call from the stored root model and selection callback, then reused; ComponentInspector calls
 * GetView first so the tree can be reached before the sidebar shows it.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using Welnotec.Designers.Common.Inspector;

namespace Welnotec.Designers.Common.Sidebar
{
    public class SidebarExplorer : SidebarItem, IComponentInspectorTreeProvider
    {
        internal const string SidebarExplorerName = "EXPLORER";
        private ISilverNodeModel rootModel;
        private Action<ISilverNodeModel> callback;

        public SidebarExplorer(ISilverNodeModel rootModel, Action<ISilverNodeModel> callback)
            : base(SidebarExplorerName)
        {
            // Only rootModel is required; a null callback just means selections are not reported.
            if (rootModel == null)
                throw new ArgumentNullException( "rootModel" );

            this.rootModel = rootModel;
            this.callback = callback;
        }

        private SidebarExplorerView view = null;
        public override FrameworkElement GetView()
        {
            if ( view == null )
            {
                view = new SidebarExplorerView( rootModel, callback );
            }
            return view;
        }

        public SilverTree ComponentInspector
        {
            get
            {
                GetView();
                return view.componentInspector;
            }
        }
    }
}
