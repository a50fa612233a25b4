using System.ComponentModel;

namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// A row of a SilverGridView: tells its bindings about changes and keeps whether it is
	/// selected (assigning IsSelected always notifies, so rows re-shown in a group refresh).
	/// </summary>
	public class SilverDataGridItem : INotifyPropertyChanged
	{
		private bool isSelected;

		public event PropertyChangedEventHandler PropertyChanged;

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}

		/// <summary>
		/// Public, as rows generated at run time call it from their property setters.
		/// </summary>
		public void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
