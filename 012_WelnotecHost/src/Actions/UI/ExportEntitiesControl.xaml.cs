/*
 * An options form for exporting entities, bound through its DataContext to an ExportEntitiesModel
 * that the checkbox handlers update. The constructor fills the sub-entity choice with Include,
 * Exclude and Select, defaulting to Include, checks Download file, and loads module folder names
 * for the module combo box on a background thread.
 */
namespace Welnotec.Host.Actions.UI
{
	using System.Linq;

	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows;

	using static NorbeTix.UI.SilverServices;
    using DecisionsFramework.SL;
    using Welnotec.Controls.Editors;


    public partial class ExportEntitiesControl : UserControl
    {
		ExportEntitiesModel model ;

		public ExportEntitiesModel Model
		{ 
			get
			{
				// The getter reads DataContext, while the setter writes the field and DataContext
				// only when the value differs from the field.
				return this.DataContext as ExportEntitiesModel;
			}
			set
			{
				if (this.model != value)
				{
					this.model = value;
					this.DataContext = this.model;
				}
			}
		}
        public ExportEntitiesControl()
        {
			this.InitializeComponent();


			this.rblSubEntities.BorderBrush = new SolidColorBrush(Colors.Transparent);
			this.rblSubEntities.BorderThickness = new Thickness(0);
			this.rblSubEntities.Background = new SolidColorBrush(Colors.Transparent);
			this.rblSubEntities.Padding = new Thickness(10, 10, 10, 10);
			this.rblSubEntities.ItemsSource = new string [] { "Include" , "Exclude", "Select" };
			this.rblSubEntities.SelectedItem = "Include";
			this.cbModuleName.EnableIncrementalSearch = true;


			this.chkDownloadfile.IsChecked = true;

			// The folder lookup runs off the UI thread and the combo box is filled back on it
			// through Send; only folder names are shown.
			SilverDispatcher.StartThread(() =>
				{
				var moduleFolders = FolderService.GetSubFolders(Context, "MODULES FOLDER");
                SilverDispatcher.Send(()=>{
				this.cbModuleName.ItemsSource = moduleFolders.Select((fld)=>{return fld.EntityName;}).ToArray();

				});
				});
		}

		private void ChkRequiresApproval_OnChecked(object sender, RoutedEventArgs e)
		{

			// IsChecked == true turns an unchecked or indeterminate box into false.
			this.Model.RequireApproval = this.chkRequiresApproval.IsChecked == true;
		}

		private void ChkDownloadfile_OnChecked(object sender, RoutedEventArgs e)
		{
            // Model may still be null here, since the box is checked in the constructor.
            if(this.Model != null)
			    this.Model.DownloadFile = this.chkDownloadfile.IsChecked == true;
		}

        private void chkChangedEntitiesOnly_Checked(object sender, RoutedEventArgs e)
        {
            this.Model.ChangedEntitiesOnly = this.chkChangedEntitiesOnly.IsChecked == true;
        }
    }
}
