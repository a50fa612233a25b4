/*
 * Edits one folder data value as plain text. In Runtime or Preview, a background callback fetches
 * the folder's view data and the element named by DataName. The dispatcher then settles read-only
 * state and fills either an editable, wrapping text box or a read-only label with the value's
 * string form. Every text change is written back with SetDataValue. A missing name or element
 * locks the box and shows an indicator whose click opens the context menu.
 */
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Controls;


namespace Welnotec.Components.Page.FolderData
{
	public partial class FolderDataTextBoxPart : FolderDataSilverPart
	{

		public FolderDataTextBoxPart()
		{
			InitializeComponent();
		}

		public override void InitializePart(DecisionsFramework.SL.PageContext context)
		{
			base.InitializePart(context);
			switch (EnvironmentState)
			{
				case SilverEnvironmentState.Runtime:
				case SilverEnvironmentState.Preview:
					IntializeFolderDataTextBoxPart();
					break;
				case SilverEnvironmentState.Design:
				default:
					LayoutRoot.IsHitTestVisible = false;
					break;
			}
		}

		private void IntializeFolderDataTextBoxPart()
		{
			// Read once into a local so the background callback uses the name as it stood at
			// initialization.
			string dataName = DataName;
			if (string.IsNullOrEmpty(dataName))
				this.MarkControlInvalid();
			else
                SilverDispatcher.StartSafeThread(() =>
                {
                    FolderViewData folderViewData = LocalServicesHelper.CachingService.GetFolderViewData(this.Context.FolderId);
                    DataPair dataElement = FolderDataHelper.GetDataElement(this.Context.FolderId, dataName);
                    SilverDispatcher.Send(() =>
                    {
                        // The folder setting only adds read-only; it never clears a part already
                        // marked read-only.
                        if (!IsReadOnly)
                            IsReadOnly = folderViewData.ReadOnlyEditControls;
                        this.UpdateTextBoxPart(dataElement);
                    });
                });
		}

		private void UpdateTextBoxPart(DataPair dataPair)
		{
			if (dataPair == null)
			{
				MarkControlInvalid();
			}
			else
			{
				// A null value shows as empty text; any other value shows through ToString, so a
				// stored number 42 appears as "42".
				string strValue = dataPair.OutputValue == null ? string.Empty : dataPair.OutputValue.ToString();
				if (!this.IsReadOnly)
				{
					this.txtData.Text = strValue;
					this.txtData.TextWrapping = System.Windows.TextWrapping.Wrap;
					this.txtData.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
					// Subscribed after the initial text is set, so loading the value does not
					// immediately write it back.
					this.txtData.TextChanged += this.txtData_TextChanged;
				}
				else
				{
					txtData.Visibility = System.Windows.Visibility.Collapsed;
					lblData.Visibility = System.Windows.Visibility.Visible;
					this.lblData.Text = strValue;
				}
			}
		}

		private void MarkControlInvalid()
		{
			this.txtData.IsReadOnly = true;
			this.InvalidIndicator.Visibility = System.Windows.Visibility.Visible;
			this.LayoutRoot.Margin = new Thickness(8, 8, 0, 0);
			this.InvalidIndicator.MouseLeftButtonUp += this.InvalidIndicator_MouseLeftButtonUp;
		}

		private void InvalidIndicator_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.ShowContextMenu(this.txtData);
		}

		private void txtData_TextChanged(object sender, RoutedEventArgs e)
		{
			// Clearing the box stores null rather than an empty string, the same as a null value,
			// which loads as empty text.
			if (string.IsNullOrEmpty(txtData.Text))
			{
				SetDataValue(null);
			}
			else
			{
				SetDataValue(txtData.Text);
			}
		}
	}
}
