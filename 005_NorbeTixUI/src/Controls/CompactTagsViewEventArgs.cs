using System;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// The tags of a CompactTagsView before and after a change.
	/// </summary>
	public class CompactTagsViewEventArgs : EventArgs
	{
		public CompactTagsViewEventArgs(string[] oldTags, string[] newTags)
		{
			this.OldTags = oldTags ?? new string[0];
			this.NewTags = newTags ?? new string[0];
		}

		public string[] OldTags { get; private set; }

		public string[] NewTags { get; private set; }
	}
}
