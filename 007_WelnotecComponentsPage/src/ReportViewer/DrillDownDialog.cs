/*
 * A child window that hosts drill-down content at 80% of the application's root visual. It falls
 * back to 500 by 450 when there is no root visual. Show sets the title only if it isn't blank,
 * then sets the content and opens the window.
 */
namespace Welnotec.Components.Page.ReportViewer
{
	public partial class DrillDownDialog : NorbeTix.UI.Controls.SilverChildWindow, NorbeTix.UI.Controls.IPersistPopupSize
	{
		public DrillDownDialog()
		{
			this.InitializeComponent();

			// get accurate window size
			var width = (double)500;
			var height = (double)450;
			var appRoot = (System.Windows.FrameworkElement)System.Windows.Application.Current.RootVisual;
			if (appRoot != null)
			{
				// For a 1000 by 800 root visual, the window size is 800 by 640.
				width = appRoot.ActualWidth * 0.8;
				height = appRoot.ActualHeight * 0.8;
			}
			this.DefaultWindowSize = new System.Windows.Size(width, height);
		}

		public void Show(System.Windows.FrameworkElement content, string title)
		{
			if (!string.IsNullOrWhiteSpace(title))
				this.WindowTitle = title;
			this.Content = content;
			this.Show();
		}

		/// <summary>
		/// Gets the window id.
		/// </summary>
		/// <value>The window id.</value>
		public string WindowId
		{
			// Every instance reports this same constant id for IPersistPopupSize.
			get { return "DrillDownDialog"; }
		}
	}
}
