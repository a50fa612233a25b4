using System;

namespace NorbeTix.UI.Workers
{
	/// <summary>
	/// The exception that ended a background worker.
	/// </summary>
	public class BackgroundWorkerCrashedArgs : EventArgs
	{
		public BackgroundWorkerCrashedArgs(Exception exception)
		{
			this.Exception = exception;
		}

		public Exception Exception { get; private set; }
	}
}
