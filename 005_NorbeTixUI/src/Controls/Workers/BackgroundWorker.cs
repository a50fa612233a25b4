using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Workers;

namespace NorbeTix.UI.Controls.Workers
{
	/// <summary>
	/// Runs a piece of work on a background thread while a window (BackgroundWorkerUI) shows its
	/// progress messages. The work may show its own controls in the window. Completed is raised
	/// when the work returns; when it throws, the window shows the error and Crashed is raised.
	/// </summary>
	public class BackgroundWorker : IInteractiveBackgroundWorker, IBackgroundWorkerController
	{
		private readonly BackgroundWorkerUI ui = new BackgroundWorkerUI();
		private readonly bool modal;
		private SilverWindowBase window;

		public BackgroundWorker()
			: this(true)
		{
		}

		/// <summary>
		/// A modal worker's window blocks the application below it.
		/// </summary>
		public BackgroundWorker(bool modal)
		{
			this.modal = modal;
			this.ui.CloseButtonClick += (s, e) => this.Close();
		}

		public void SetWindowTitle(string title)
		{
			this.Title = title;
		}

		/// <summary>
		/// Sets the title made from the format and its arguments.
		/// </summary>
		public void SetWindowTitle(string format, params object[] args)
		{
			this.SetWindowTitle(args == null || args.Length == 0 ? format : string.Format(format, args));
		}

		/// <summary>
		/// Whether the progress window is open.
		/// </summary>
		public bool IsShown
		{
			get { return this.window != null; }
		}

		/// <summary>
		/// The dispatcher of the UI thread the worker's window belongs to.
		/// </summary>
		public System.Windows.Threading.Dispatcher Dispatcher
		{
			get { return this.ui.Dispatcher; }
		}

		public bool IsRunning
		{
			get { return this.ui.IsRunning; }
			set { this.ui.IsRunning = value; }
		}

		/// <summary>
		/// Whether the user may close the window.
		/// </summary>
		public bool CanClose
		{
			get { return this.ui.CanClose; }
			set { this.ui.CanClose = value; }
		}

		public string Title
		{
			get { return this.ui.WindowTitle; }
			set { this.ui.WindowTitle = value; }
		}

		public bool CanCloseWhenCrashed
		{
			get { return this.ui.CanCloseWhenCrashed; }
			set { this.ui.CanCloseWhenCrashed = value; }
		}

		public Style WorkerStyle
		{
			get { return this.ui.Style; }
			set { this.ui.Style = value; }
		}

		public event EventHandler Completed;

		/// <summary>
		/// True closes the progress window by itself once the work has completed or crashed.
		/// </summary>
		public bool AutoClose { get; set; }

		public event EventHandler<BackgroundWorkerCrashedArgs> Crashed;

		/// <summary>
		/// Shows the progress window.
		/// </summary>
		public void Show()
		{
			if (this.window != null)
				return;
			// The progress view shows its own title and close button, so the window has no frame.
			this.window = new SilverWindowBase(this.ui) { CanClose = false, CanResize = false, CanMaximize = false, ShowOverlay = this.modal, LayerGroupId = KnownSilverLayerGroups.DialogLayers };
			this.window.Show();
		}

		public void Close()
		{
			if (this.window == null)
				return;
			this.window.Close();
			this.window.Content = null;
			this.window = null;
		}

		/// <summary>
		/// Runs the work on a background thread.
		/// </summary>
		public void Start(Action<IBackgroundWorker> work)
		{
			if (work == null)
				throw new ArgumentNullException("work");
			this.ui.IsRunning = true;
			SilverDispatcher.StartThread(() =>
			{
				try
				{
					work(this);
				}
				catch (Exception ex)
				{
					SilverDispatcher.Send(() =>
					{
						this.ui.IsRunning = false;
						this.ui.Exception = ex;
						if (this.Crashed != null)
							this.Crashed(this, new BackgroundWorkerCrashedArgs(ex));
						if (this.AutoClose)
							this.Close();
					});
					return;
				}
				SilverDispatcher.Send(() =>
				{
					this.ui.IsRunning = false;
					if (this.Completed != null)
						this.Completed(this, EventArgs.Empty);
					if (this.AutoClose)
						this.Close();
				});
			});
		}

		public void ShowMessage(string message, params object[] args)
		{
			this.AddLine(args == null || args.Length == 0 ? message : string.Format(message, args), null);
		}

		public void ShowError(string message, params object[] args)
		{
			this.AddLine(args == null || args.Length == 0 ? message : string.Format(message, args), Brushes.Red);
		}

		private void AddLine(string text, Brush foreground)
		{
			SilverDispatcher.Send(() =>
			{
				TextBlock line = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap };
				if (foreground != null)
					line.Foreground = foreground;
				this.ui.SafeShowControl(line, false);
			});
		}

		public void ShowControl(UIElement element, bool interactive)
		{
			this.ShowControl(element, interactive, false);
		}

		public void ShowControl(UIElement element, bool interactive, bool hideTitleAndDetails)
		{
			SilverDispatcher.Send(() => this.ui.SafeShowControl(element, interactive, hideTitleAndDetails));
		}

		public void HideInteractiveControl()
		{
			SilverDispatcher.Send(this.ui.HideInteractiveControl);
		}
	}
}
