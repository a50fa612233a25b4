using System;

namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// The item selected in a data source.
	/// </summary>
	public class SilverDataGridSelectionEventArgs : EventArgs
	{
		public SilverDataGridSelectionEventArgs(object item)
		{
			this.Item = item;
		}

		public object Item { get; private set; }
	}
}
