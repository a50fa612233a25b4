using System;

namespace NorbeTix.UI.Tree
{
	/// <summary>
	/// The error that stopped an asynchronous tree model from initializing.
	/// </summary>
	public class SilverTreeAsyncModelErrorArgs : EventArgs
	{
		public SilverTreeAsyncModelErrorArgs(Exception error)
		{
			this.Error = error;
		}

		public Exception Error { get; private set; }
	}
}
