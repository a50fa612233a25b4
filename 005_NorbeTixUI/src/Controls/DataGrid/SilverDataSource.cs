using System;
using System.Collections.ObjectModel;

namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// The rows of a SilverGridView, typed by row class; InlineEdit tells whether they are edited
	/// in the grid itself, and ItemSelected reports a row picked through the source.
	/// </summary>
	public class SilverDataSource<T> : ObservableCollection<T>, ISilverDataSource
	{
		public event EventHandler<SilverDataGridSelectionEventArgs> ItemSelected;

		public bool InlineEdit { get; set; }

		protected void OnItemSelected(SilverDataGridSelectionEventArgs args)
		{
			EventHandler<SilverDataGridSelectionEventArgs> handler = ItemSelected;
			if (handler != null)
				handler(this, args);
		}
	}
}
