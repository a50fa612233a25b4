/*
 * Edits one folder data value as a date. In Runtime or Preview, a background callback reads the
 * folder's view data and the data element named by DataName. The dispatcher then settles read-only
 * state and shows the value either in an editable date picker or as a short date in a label.
 * Picking a date writes it back with SetDataValue. A missing name or element disables the picker
 * and shows an indicator whose click opens the context menu. In Design state the layout takes no
 * mouse input.
 */
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Welnotec.Components.Page.FolderData
{
	public partial class FolderDataDateTimePart : FolderDataSilverPart
	{
		public FolderDataDateTimePart()
		{
			InitializeComponent();
			this.ComponentName = "Date Picker";
			this.Title = this.ComponentName;
		}

		public override void InitializePart(DecisionsFramework.SL.PageContext context)
		{
			base.InitializePart(context);
			switch (this.EnvironmentState)
			{
				case SilverEnvironmentState.Design:
					this.LayoutRoot.IsHitTestVisible = false;
					break;
				case SilverEnvironmentState.Runtime:
				case SilverEnvironmentState.Preview:
					this.IntializeFolderDataDateTimePart();
					break;
			}
		}

		private void IntializeFolderDataDateTimePart()
		{
			if (string.IsNullOrEmpty(this.DataName))
			{
				MarkControlInvalid();
			}
			else
			{
                // Copied to a local so the background callback uses the name as it stood when
                // initialization started.
                string dataName = DataName;
                SilverDispatcher.StartSafeThread(() =>
                    {
                        FolderViewData folderViewData = LocalServicesHelper.CachingService.GetFolderViewData(this.Context.FolderId);
                        DataPair dataElement = FolderDataHelper.GetDataElement(this.Context.FolderId, dataName);
                        SilverDispatcher.Send(() =>
                        {
                            // The folder setting can only turn read-only on; a part already marked
                            // read-only stays read-only even if the folder allows editing.
                            if (!IsReadOnly)
                                this.IsReadOnly = folderViewData.ReadOnlyEditControls;
                            this.UpateDateTimePart(dataElement);
                        });
                    });
            }
        }

        private void UpateDateTimePart(DataPair dataPair)
        {
			if(dataPair == null)
            {
				MarkControlInvalid();
            }
			else
            {
                if (!IsReadOnly)
                {
                    // The unboxing cast below expects OutputValue to hold a DateTime; a null value
                    // leaves the picker with no selected date.
                    if (dataPair.OutputValue != null)
                    {
                        this.datePicker.SelectedDate = (DateTime?)dataPair.OutputValue;
                    }
                    
                    // Subscribed only after the initial date is set, so loading the stored value
                    // does not immediately write it back through SetDataValue.
                    this.datePicker.SelectedDateChanged += this.datePicker_SelectedDateChanged;
                }
                else
                {
                    this.datePicker.Visibility = System.Windows.Visibility.Collapsed;
                    this.lblData.Visibility = System.Windows.Visibility.Visible;
                    if (dataPair.OutputValue != null)
                        this.lblData.Text = ((DateTime)dataPair.OutputValue).ToShortDateString();
                }

            }
        }

        private void MarkControlInvalid()
        {
            this.datePicker.IsEnabled = false;
            this.InvalidIndicator.Visibility = System.Windows.Visibility.Visible;
            this.LayoutRoot.Margin = new Thickness(8, 8, 0, 0);
            this.InvalidIndicator.MouseLeftButtonUp += this.InvalidIndicator_MouseLeftButtonUp;
        }

        private void InvalidIndicator_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowContextMenu(this.datePicker);
        }

        private void datePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
		{
			SetDataValue(this.datePicker.SelectedDate);
		}
	}
}
