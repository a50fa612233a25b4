/*
 * Lets the user upload a file and pick how it should be installed using four radio buttons.
 * SetupControl sets each button's checked state straight from its flag, and GetInstallType maps
 * the first checked button to an InstallType.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Welnotec.Controls.General;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;

namespace Welnotec.Host.Actions.UI
{
	public partial class ServiceResourcePicker : UserControl
	{
		public ServiceResourcePicker()
		{
			InitializeComponent();
		}

		public void SetupControl(bool allowService, bool allowSilverlight, bool allowWebLib, bool allowWebPages)
		{
			rbService.IsChecked = allowService;
			rbSLLib.IsChecked = allowSilverlight;
			rbWebLib.IsChecked = allowWebLib;
			rbWebPages.IsChecked = allowWebPages;
		}

		public FileData GetFileData()
		{
			return upload.GetFileData();
		}

		public InstallType GetInstallType()
		{
			// Buttons are checked in a fixed order (Service, Silverlight, Web), and the first
			// checked one wins. If none of the three is checked, the result is WebPages.
			if (rbService.IsChecked.Value){
				return InstallType.Service;
			}
			else if (rbSLLib.IsChecked.Value)
			{
				return InstallType.Silverlight;
			}
			else if (rbWebLib.IsChecked.Value)
			{
				return InstallType.Web;
			}
			else
			{
				return InstallType.WebPages;
			}
		}
	}
}
