using System;

namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// Provides possibility to customize elements of the DataGrid control
	/// </summary>
	public interface ISilverDataSource
	{
		/// <summary>
		/// Event is raised when an item is selected
		/// </summary>
		event EventHandler<SilverDataGridSelectionEventArgs> ItemSelected;

		/// <summary>
		/// Gets or sets whether you want to edit rows in-place or in a popup.
		/// </summary>
		bool InlineEdit { get; set; }
	}
}
