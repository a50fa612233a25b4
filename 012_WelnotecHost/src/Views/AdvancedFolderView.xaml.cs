/*
 * Hosts a folder tree and a workflow catalog control. Initialize points the tree at the shared
 * navigation root and initializes the catalog control, and SetupController gives the tree the
 * controller it works through.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Providers;
using Welnotec.Host.WorkflowCatalog;
using Welnotec.Host.NavigationData;

namespace Welnotec.Host.Views
{
	public partial class AdvancedFolderView : UserControl
	{
		public AdvancedFolderView()
		{
			InitializeComponent();
		}

        public void Initialize()
        {
            FolderTreeView.TreeRootNavigationItem = NavigationItemStorage.Root;

            workflowCatalogControl.Initialize();
        }

        public void SetupController(IFrontendController controller)
        {
            FolderTreeView.Controller = controller;
        }

	}
}
