using System;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A titled frame around content inside a page (such as a designer's toolbox): Title is shown
	/// as its header; when allowed it can be minimized (the content is hidden, the header stays)
	/// and closed (it hides and raises Closed).
	/// </summary>
	public class SilverDecorator : HeaderedContentControl
	{
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(SilverDecorator), new PropertyMetadata(null, OnTitleChanged));

		private bool isMinimized;

		public SilverDecorator()
		{
			CanClose = true;
		}

		public event EventHandler Closed;

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public bool CanClose { get; set; }

		public bool CanMinimize { get; set; }

		public bool IsMinimized
		{
			get { return isMinimized; }
			set
			{
				if (value && !CanMinimize)
					return;
				isMinimized = value;
				FrameworkElement content = Content as FrameworkElement;
				if (content != null)
					content.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		/// <summary>
		/// Hides the decorator and raises Closed; does nothing when CanClose is off.
		/// </summary>
		public void Close()
		{
			if (!CanClose)
				return;
			Visibility = Visibility.Collapsed;
			EventHandler handler = Closed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((SilverDecorator)d).Header = e.NewValue;
		}
	}
}
