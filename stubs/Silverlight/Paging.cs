// Stand-in for Silverlight's PagedCollectionView (System.Windows.Data) and the sdk DataPager control
// (System.Windows.Controls): a collection view that shows one page of its items at a time, and a pager that
// moves its Source view between pages. WPF has neither.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace System.Windows.Data
{
    public class PagedCollectionView : ListCollectionView
    {
        private readonly IList items;
        private int pageSize;
        private int pageIndex;

        public PagedCollectionView(IEnumerable source)
            : this(source as IList ?? (source ?? new object[0]).Cast<object>().ToList())
        {
        }

        private PagedCollectionView(IList list)
            : base(list)
        {
            items = list;
            // Paging runs through the view's Filter, so a caller that sets Filter replaces the
            // paging, unlike Silverlight, where Filter and paging work together.
            Filter = IsOnCurrentPage;
        }

        /// <summary>Items per page; 0 shows all items.</summary>
        public int PageSize
        {
            get { return pageSize; }
            // A negative size becomes 0 here, where Silverlight throws an ArgumentException.
            set { pageSize = value < 0 ? 0 : value; pageIndex = 0; Refresh(); }
        }

        public int PageIndex { get { return pageIndex; } }

        /// <summary>All items of the source, on every page.</summary>
        public int ItemCount { get { return items.Count; } }

        public int PageCount
        {
            get { return pageSize == 0 ? 1 : Math.Max(1, (items.Count + pageSize - 1) / pageSize); }
        }

        public event EventHandler<EventArgs> PageChanged;

        public bool MoveToPage(int index)
        {
            if (index < 0 || index >= PageCount)
                return false;
            pageIndex = index;
            Refresh();
            PageChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private bool IsOnCurrentPage(object item)
        {
            if (pageSize == 0)
                return true;
            int index = items.IndexOf(item);
            return index >= pageIndex * pageSize && index < (pageIndex + 1) * pageSize;
        }
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Data;

    /// <summary>Moves a PagedCollectionView between its pages: previous and next buttons around "page / pages".</summary>
    public class DataPager : ContentControl
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(IEnumerable), typeof(DataPager), new PropertyMetadata(null, OnSourceChanged));

        private readonly TextBlock pageText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };

        public DataPager()
        {
            Button previous = new Button { Content = "<", MinWidth = 20 };
            previous.Click += (s, e) => PageIndex = PageIndex - 1;
            Button next = new Button { Content = ">", MinWidth = 20 };
            next.Click += (s, e) => PageIndex = PageIndex + 1;
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            panel.Children.Add(previous);
            panel.Children.Add(pageText);
            panel.Children.Add(next);
            Content = panel;
        }

        public IEnumerable Source
        {
            get { return (IEnumerable)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// PageIndex is a plain property here and the pager has no PageSize, unlike the SDK
        /// DataPager, whose PageIndex and PageSize are dependency properties.
        /// </summary>
        public int PageIndex
        {
            get { var view = Source as PagedCollectionView; return view == null ? -1 : view.PageIndex; }
            set { var view = Source as PagedCollectionView; if (view != null) view.MoveToPage(value); }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataPager pager = (DataPager)d;
            PagedCollectionView old = e.OldValue as PagedCollectionView;
            if (old != null)
                old.PageChanged -= pager.OnPageChanged;
            PagedCollectionView view = e.NewValue as PagedCollectionView;
            if (view != null)
                view.PageChanged += pager.OnPageChanged;
            pager.OnPageChanged(view, EventArgs.Empty);
        }

        private void OnPageChanged(object sender, EventArgs e)
        {
            PagedCollectionView view = Source as PagedCollectionView;
            pageText.Text = view == null ? string.Empty : string.Format("{0} / {1}", view.PageIndex + 1, view.PageCount);
        }
    }
}
