using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Workers;

namespace Welnotec.Core
{
	/// <summary>
	/// Asks the user to let the application keep more in its local storage (the library cache):
	/// the host's own text (customDialogContent) or a default one, with a button raising the quota
	/// to the requested size (NewQuota) and one going on without the cache (DisableCache).
	/// </summary>
	public class QuotaRequester : ContentControl
	{
		private readonly long requestedQuota;
		private readonly IBackgroundWorker worker;

		public QuotaRequester(long requestedQuota, IBackgroundWorker worker, string customDialogContent)
		{
			this.requestedQuota = requestedQuota;
			this.worker = worker;

			TextBlock message = new TextBlock
			{
				TextWrapping = TextWrapping.Wrap,
				Margin = new Thickness(5),
				Text = !string.IsNullOrEmpty(customDialogContent) ? customDialogContent
					: string.Format("The application keeps its libraries on this computer. It needs {0:0.#} MB of local storage.", requestedQuota / 1024.0 / 1024.0)
			};
			Button increase = new Button { Content = "Increase storage", Margin = new Thickness(5) };
			Button disable = new Button { Content = "Continue without cache", Margin = new Thickness(5) };
			increase.Click += this.OnIncreaseClick;
			disable.Click += (s, e) => this.OnDisableCache();

			StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			buttons.Children.Add(increase);
			buttons.Children.Add(disable);
			StackPanel panel = new StackPanel();
			panel.Children.Add(message);
			panel.Children.Add(buttons);
			this.Content = panel;
		}

		/// <summary>
		/// The quota was raised.
		/// </summary>
		public event EventHandler NewQuota;

		/// <summary>
		/// The user goes on without the cache (or the quota could not be raised).
		/// </summary>
		public event EventHandler DisableCache;

		private void OnIncreaseClick(object sender, RoutedEventArgs e)
		{
			bool raised;
			try
			{
				using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
					raised = store.Quota >= this.requestedQuota || store.IncreaseQuotaTo(this.requestedQuota);
			}
			catch (IsolatedStorageException ex)
			{
				if (this.worker != null)
					this.worker.ShowError("The local storage could not be increased: {0}", ex.Message);
				raised = false;
			}
			if (raised)
			{
				if (this.NewQuota != null)
					this.NewQuota(this, EventArgs.Empty);
			}
			else
			{
				this.OnDisableCache();
			}
		}

		private void OnDisableCache()
		{
			if (this.DisableCache != null)
				this.DisableCache(this, EventArgs.Empty);
		}
	}
}
