using System;
using NorbeTix.UI.Logging;

namespace NorbeTix.UI.Workers
{
	/// <summary>
	/// Hands messages on to a worker that may be missing or already gone: with no worker the
	/// messages are dropped, and a worker that fails to show one (its window closed) does not
	/// break the work that reports through it; the failure is only logged.
	/// </summary>
	public class BackgroundWorkerSafeWrapper : IBackgroundWorker
	{
		private static readonly DecisionsFramework.Log log = SilverLog.CreateLog("BackgroundWorkerSafeWrapper");
		private readonly IBackgroundWorker worker;

		public BackgroundWorkerSafeWrapper(IBackgroundWorker worker)
		{
			this.worker = worker;
		}

		public void ShowMessage(string message, params object[] args)
		{
			if (this.worker == null)
				return;
			try
			{
				this.worker.ShowMessage(message, args);
			}
			catch (Exception ex)
			{
				log.LogError(null, ex, "Worker message could not be shown: {0}", ex.Message);
			}
		}

		public void ShowError(string message, params object[] args)
		{
			if (this.worker == null)
				return;
			try
			{
				this.worker.ShowError(message, args);
			}
			catch (Exception ex)
			{
				log.LogError(null, ex, "Worker error could not be shown: {0}", ex.Message);
			}
		}
	}
}
