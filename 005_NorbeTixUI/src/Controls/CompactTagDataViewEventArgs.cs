using System;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Raised when the tag data shown by a CompactTagsView has been (re)loaded.
	/// </summary>
	public class CompactTagDataViewEventArgs : EventArgs
	{
	}
}
