using System;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Pages through data held elsewhere (such as a report on the server): first / previous /
	/// "page x of y" / next / last. The owner tells it where it is (UpdatePager, or PageSize and
	/// ItemCount); a page the user picks becomes PageIndex and raises PageIndexChanged.
	/// </summary>
	public class SilverDataPager : ContentControl
	{
		private readonly Button firstButton = new Button { Content = "|<", MinWidth = 24, Margin = new Thickness(1) };
		private readonly Button previousButton = new Button { Content = "<", MinWidth = 24, Margin = new Thickness(1) };
		private readonly Button nextButton = new Button { Content = ">", MinWidth = 24, Margin = new Thickness(1) };
		private readonly Button lastButton = new Button { Content = ">|", MinWidth = 24, Margin = new Thickness(1) };
		private readonly TextBlock pageText = new TextBlock { Margin = new Thickness(6, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center };
		private int pageIndex;
		private int pageCount = 1;
		private int pageSize;
		private int itemCount;
		private bool unknownPageCount;

		public SilverDataPager()
		{
			StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
			panel.Children.Add(firstButton);
			panel.Children.Add(previousButton);
			panel.Children.Add(pageText);
			panel.Children.Add(nextButton);
			panel.Children.Add(lastButton);
			Content = panel;

			firstButton.Click += (s, e) => MoveTo(0);
			previousButton.Click += (s, e) => MoveTo(pageIndex - 1);
			nextButton.Click += (s, e) => MoveTo(pageIndex + 1);
			lastButton.Click += (s, e) => MoveTo(pageCount - 1);
			Refresh();
		}

		/// <summary>
		/// Raised when the user moved to another page; PageIndex holds it.
		/// </summary>
		public event EventHandler PageIndexChanged;

		/// <summary>
		/// The current page, from 0. Setting it does not raise PageIndexChanged.
		/// </summary>
		public int PageIndex
		{
			get { return pageIndex; }
			set
			{
				pageIndex = Math.Max(0, value);
				Refresh();
			}
		}

		public int PageSize
		{
			get { return pageSize; }
			set
			{
				pageSize = value;
				CountPages();
			}
		}

		public int ItemCount
		{
			get { return itemCount; }
			set
			{
				itemCount = value;
				CountPages();
			}
		}

		public int PageCount
		{
			get { return pageCount; }
		}

		/// <summary>
		/// Sets the current page and the number of pages; with unknownPageCount the pager offers
		/// the next page always and no last page.
		/// </summary>
		public void UpdatePager(int pageIndex, int pageCount, bool unknownPageCount)
		{
			this.pageIndex = Math.Max(0, pageIndex);
			this.pageCount = Math.Max(1, pageCount);
			this.unknownPageCount = unknownPageCount;
			Refresh();
		}

		/// <summary>
		/// Shows the current state: the page text and which moves are possible.
		/// </summary>
		public void Refresh()
		{
			pageText.Text = unknownPageCount
				? string.Format("Page {0}", pageIndex + 1)
				: string.Format("Page {0} of {1}", pageIndex + 1, pageCount);
			firstButton.IsEnabled = pageIndex > 0;
			previousButton.IsEnabled = pageIndex > 0;
			nextButton.IsEnabled = unknownPageCount || pageIndex < pageCount - 1;
			lastButton.IsEnabled = !unknownPageCount && pageIndex < pageCount - 1;
		}

		private void CountPages()
		{
			if (pageSize > 0)
				pageCount = Math.Max(1, (itemCount + pageSize - 1) / pageSize);
			Refresh();
		}

		private void MoveTo(int index)
		{
			if (index < 0 || (!unknownPageCount && index > pageCount - 1) || index == pageIndex)
				return;
			pageIndex = index;
			Refresh();
			EventHandler handler = PageIndexChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
