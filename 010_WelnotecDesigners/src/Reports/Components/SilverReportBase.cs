/*
 * Shared base for report designer components: a ContentControl holding a name, a remote context ID
 * and one of two visuals built on demand. BuildItemContent makes a fixed-size grid that shows the
 * themed name. BuildContent, used by subclasses, makes a bordered stack of the subclass's image
 * and the name. Either build stores its TextBlock, so SetTitle can later change the shown name
 * along with ComponentName.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using Welnotec.Core.Helpers;
using System.ComponentModel;

namespace Welnotec.Designers.Reports.Components
{
	public abstract class SilverReportBase : ContentControl, INotifyPropertyChanged, Welnotec.Designers.Reports.Core.IRemoteContextIDProvider, ISilverReportComponent
	{
		private string componentName;
		/// <summary>
		/// Set by whichever build method ran last, and null until one runs, which SetTitle checks.
		/// </summary>
		TextBlock textBlock;

		public event PropertyChangedEventHandler PropertyChanged;

		public abstract string ImagePath { get; }

		string remoteContextId;

		public string RemoteContextID
		{
			get { return remoteContextId; }
			set { remoteContextId = value; }
		}
		protected SilverReportBase(string compName)
		{
			// This also raises PropertyChanged, but nothing can be subscribed yet while the
			// constructor runs.
			this.ComponentName = compName;
		}
		public string ComponentName
		{
			get
			{
				return this.componentName;
			}
			set
			{
				this.componentName = value;
				this.OnPropertyChanged("ComponentName");
			}
		}

		public void BuildItemContent()
		{
			Grid mainGrid = new Grid();
			mainGrid.Height = 60;
			mainGrid.Width = 100;
			mainGrid.HorizontalAlignment = HorizontalAlignment.Center;
			mainGrid.VerticalAlignment = VerticalAlignment.Center;
			
			textBlock = new TextBlock();
			textBlock.Text = this.ComponentName;
			NorbeTix.UI.Themes.ThemeManager.SetStyleKey(textBlock, "DataSourceItemContentStyle");
			mainGrid.Children.Add(textBlock);

			this.Content = mainGrid;
			// The control takes the grid's fixed size, so it measures 100 wide and 60 high.
			this.Width = mainGrid.Width;
			this.Height = mainGrid.Height;
		}

		protected void BuildContent()
		{
			Border border = new Border()
			{
				CornerRadius = new CornerRadius(4),
				BorderThickness = new Thickness(1),
				BorderBrush = new SolidColorBrush(Colors.Black)
			};
			// Through SetSizeToContent, the control keeps the border's size whenever the border is
			// resized.
			border.SizeChanged += new SizeChangedEventHandler(SetSizeToContent);

			StackPanel sp = new StackPanel()
			{
				Orientation = Orientation.Vertical,
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Center
			};
			border.Child = sp;
			// ImagePath is abstract, so the image path comes from the subclass; Stretch.None shows
			// the image at its own size.
			System.Windows.Controls.Image image = ResourceLoader.GetImage(ImagePath);
			image.Stretch = Stretch.None;
			image.Margin = new Thickness(2);

			sp.Children.Add(image);

			textBlock = new TextBlock()
			{
				Text = ComponentName,
				Margin = new Thickness(2),
			};

			sp.Children.Add(textBlock);
			this.Content = border;
		}

		private void SetSizeToContent(object sender, SizeChangedEventArgs e)
		{
			this.Width = e.NewSize.Width;
			this.Height = e.NewSize.Height;
		}

		public void SetTitle(string text)
		{
			this.ComponentName = text;
			// Before either build method has run there is no text block, so only the name changes.
			if (textBlock == null)
				return;
			textBlock.Text = text;
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		string ISilverReportComponent.Label
		{
			get { return ComponentName; }
		}

		UIElement ISilverReportComponent.View
		{
			get { return this; }
		}
	}
}
