/*
 * Lays out menu items in one horizontal row, shows as many as fit the control width with
 * separators between them, and folds the rest into a "More (n)" indicator. Setting Items measures
 * each label off-screen to build width-carrying views, then renders. Render rebuilds the host
 * panel's children from the current order of views, and it runs again on template apply, load,
 * size change and measure. Selecting an item that is not shown swaps it into the last visible slot
 * before rendering, so the selection stays visible. SelectView then marks it and raises
 * SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Themes;
using MenuItem = NorbeTix.UI.Controls.MenuItem;

namespace Welnotec.Host.Views
{
    public class SubmenuControl : Control
    {
        /// <summary>
        /// This is the template part "ItemsHost". It stays null until OnApplyTemplate, and until
        /// then Render and GetRealizedViews do nothing.
        /// </summary>
        private Panel itemsHost;
        private List<MenuItem> items = new List<MenuItem>();
        /// <summary>
        /// BuildViews adds one view per item in item order, but the selection methods swap entries
        /// afterwards, so this list's order, not the order of items, decides what is shown.
        /// </summary>
        private List<SubmenuItemView> views = new List<SubmenuItemView>();
        /// <summary>
        /// Render sets this while it rebuilds the children, so Loaded and SizeChanged events raised
        /// meanwhile do not start a nested Render.
        /// </summary>
        private bool supressSizeChanged;

        /// <summary>
        /// The three style keys are resolved through ThemeManager at render time. The separator
        /// width and the indicator padding are read from the styles' setters.
        /// </summary>
        public static readonly DependencyProperty MoreItemsIndicatorStyleKeyProperty =
            DependencyProperty.Register("MoreItemsIndicatorStyleKey", typeof (string), typeof (SubmenuControl), null);

        public static readonly DependencyProperty SeparatorStyleKeyProperty =
            DependencyProperty.Register("SeparatorStyleKey", typeof (string), typeof (SubmenuControl), null);

        public static readonly DependencyProperty ItemStyleKeyProperty =
            DependencyProperty.Register("ItemStyleKey", typeof (string), typeof (SubmenuControl), null);

        public string MoreItemsIndicatorStyleKey
        {
            get { return (string)GetValue(MoreItemsIndicatorStyleKeyProperty); }
            set { SetValue(MoreItemsIndicatorStyleKeyProperty, value); }
        }

        public string SeparatorStyleKey
        {
            get { return (string)GetValue(SeparatorStyleKeyProperty); }
            set { SetValue(SeparatorStyleKeyProperty, value); }
        }

        public string ItemStyleKey
        {
            get { return (string)GetValue(ItemStyleKeyProperty); }
            set { SetValue(ItemStyleKeyProperty, value); }
        }

        public event EventHandler<SubmenuItemEventArgs> SelectionChanged; 

        public SubmenuControl()
        {
            Loaded += OnMenuViewLoaded;
            SizeChanged += OnMenuViewSizeChanged;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            itemsHost = GetTemplateChild("ItemsHost") as Panel;
            // Until the template is applied no host exists, so this is the first point where a
            // render can produce children.
            Render(RenderSize);
        }

        public void SetSelectedItem(MenuItem item)
        {
            // For example, with views [A,B,C,D], A and B shown and D selected, D swaps with B to
            // give [A,D,C,B], and the re-render then shows A, D and More.
            var view = GetView(item);
            var realizedViews = new List<SubmenuItemView>(GetRealizedViews());

            if (realizedViews.Count > 0 && !realizedViews.Contains(view))
            {
                int viewIndex = views.IndexOf(view);
                int lastViewIndex = views.IndexOf(realizedViews.Last());
                views[viewIndex] = views[lastViewIndex];
                views[lastViewIndex] = view;
                Render(RenderSize);
            }

            SelectView(view);
        }

        public IEnumerable<MenuItem> Items
        {
            get { return this.items; }
            set
            {
                // Assigning Items copies the sequence and rebuilds every view, which drops any
                // previous selection; assigning null leaves the menu empty.
                this.items.Clear();
                if (value != null)
                    this.items.AddRange(value);
                BuildViews();
                Render(RenderSize);
            }
        }

        /// <summary>
        /// These handlers are called by item views through OnShowItemOption and OnHideItemOptions,
        /// and the More indicator's click calls ShowOptionsHandler.
        /// </summary>
        public Action<SubmenuItemView> ShowOptionsHandler { get; set; }
        public Action<SubmenuItemView> HideOptionsHandler { get; set; }

        #region Event Handlers

        private void OnMenuViewLoaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself, so only the first load triggers this render.
            Loaded -= OnMenuViewLoaded;
            if (!supressSizeChanged)
                Render(RenderSize);
        }

        private void OnMenuViewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!supressSizeChanged)
                Render(e.NewSize);
        }

        #endregion

        protected override Size MeasureOverride(Size availableSize)
        {
            var size =  base.MeasureOverride(availableSize);
            // Each measure pass re-renders at the available size, while the base measure result is
            // returned unchanged.
            Render(availableSize);
            return size;
        }

        private void Render(Size renderSize)
        {
            if (itemsHost == null)
                return;

            itemsHost.Children.Clear();
            if (views.Count == 0)
                return;

            supressSizeChanged = true;

            // The separator width comes from the Width setter of the separator style, and it is 0
            // when the style or the setter is absent.
            double separatorWidth = 0;
            var separatorStyle = ThemeManager.Instance.GetStyle(SeparatorStyleKey);
            if (separatorStyle != null)
            {
                var widthSetter = separatorStyle.Setters.OfType<Setter>()
                    .FirstOrDefault(setter => setter.Property == WidthProperty);
                if (widthSetter != null)
                    separatorWidth = Convert.ToDouble(widthSetter.Value);
            }

            // The left and right padding of the indicator style is added to the measured width of
            // the "More" label.
            double moreItemsSelectorPadding = 0;
            var moreItemsIndicatorStyle = ThemeManager.Instance.GetStyle(MoreItemsIndicatorStyleKey);
            if (moreItemsIndicatorStyle != null)
            {
                var paddingSetter = moreItemsIndicatorStyle.Setters.OfType<Setter>()
                    .FirstOrDefault(setter => setter.Property == PaddingProperty);
                if (paddingSetter != null)
                {
                    var padding = (Thickness)paddingSetter.Value;
                    moreItemsSelectorPadding = padding.Left + padding.Right;
                }
            }

            const int beginViewIndex = 0;
            int endViewIndex = 0;

            double viewsWidth = 0;
            double controlWidth = renderSize.Width;

            // The first view is always placed, even if it is wider than the control. For example,
            // widths 50, 60 and 70 with separator 10 and control 150 give 50, then 120, then 200 >
            // 150 breaks, so endViewIndex is 2.
            for (int viewIndex = 0; viewIndex < views.Count; viewIndex++)
            {
                var itemView = views[viewIndex];

                double elementsWidth = viewsWidth + itemView.Width;
                if (viewIndex > 0)
                    elementsWidth += separatorWidth;

                if (viewIndex > 0 && elementsWidth > controlWidth)
                    break;

                viewsWidth += itemView.Width;
                if (viewIndex > 0)
                    viewsWidth += separatorWidth;
                endViewIndex++;
            }

            // In that example freeSpace is 150 - 120 = 30.
            double freeSpace = controlWidth - viewsWidth;
            var separatorViews = new List<SubmenuItemView>();
            // items.Count equals views.Count here, because BuildViews creates one view per item.
            if (endViewIndex < items.Count)
            {
                int count = views.Count - endViewIndex;
                var moreMenuItem = new MenuItem("-1", string.Format("More ({0})", count), false);
                var moreMeasureElement = new ItemMeasureElement
                                             {
                                                 FontFamily = FontFamily,
                                                 FontSize = FontSize,
                                                 FontWeight = FontWeight,
                                                 AdditionalWidth = moreItemsSelectorPadding
                                             };
                moreMeasureElement.MenuItem = moreMenuItem;

                // Visible items are dropped from the end until the indicator plus a separator
                // fits, keeping at least one. In the example, a More width of 45 gives 55 > 30, so
                // endViewIndex becomes 1, freeSpace becomes 30 + 60 + 10 = 100, and the label
                // becomes "More (2)".
                while (freeSpace < moreMeasureElement.GetWidth() + separatorWidth)
                {
                    if (endViewIndex == 1)
                    {
                        //Even if there is 2 items that do not fit in the free space we move 1 of them 
                        // to the submenu to keep at least 1 user-visible item
                        break;
                    }
                    endViewIndex--;
                    freeSpace += views[endViewIndex].Width + separatorWidth;
                    count = views.Count - endViewIndex;
                    moreMeasureElement.MenuItem.Label = string.Format("More ({0})", count);
                }

                // The separator and the indicator are collected here and appended after the
                // visible items, so they always come last.
                var separator = new SubmenuItemView(this) { ViewType = SubmenuItemViewType.Separator };
                separatorViews.Add(separator);
                var itemsSelector = new SubmenuItemView(this)
                                        {
                	                        ViewType = SubmenuItemViewType.ItemsIndicator, 
			                                Model = moreMenuItem,
			                                Width = moreMeasureElement.GetWidth()
		                                };
                itemsSelector.MenuItemClick += (sender, args) =>
                {
                    if (ShowOptionsHandler != null) ShowOptionsHandler(itemsSelector);
                };
                separatorViews.Add(itemsSelector);
            }

            for (int viewIndex = beginViewIndex; viewIndex < endViewIndex; viewIndex++)
            {
                if (viewIndex > 0)
                {
                    // Separators between visible items are created fresh on each render and are
                    // never stored in views.
                    var separator = new SubmenuItemView(this) { ViewType = SubmenuItemViewType.Separator };
                    itemsHost.Children.Add(separator);
                }
                itemsHost.Children.Add(views[viewIndex]);
            }

            foreach (var view in separatorViews)
                itemsHost.Children.Add(view);

            // This is reset only on the path that reaches the end; returning early for empty views
            // happens before the flag is set.
            supressSizeChanged = false;
        }

        public IEnumerable<MenuItem> GetHiddenItems()
        {
            // This returns the models of all views that are not currently shown as Normal
            // children, in the order of views.
            return (from item in views.Except(this.GetRealizedViews()) select item.Model);
        }

        public void SelectItemByLabel(string label)
        {
            if (string.IsNullOrEmpty(label))
                return;

            // With duplicate labels, the first item in items order is selected.
            var item = this.items.FirstOrDefault(i => label == i.Label);   
            if (item != null)
            {
                SelectItem(item);
            }
        }

        public void SelectItem(MenuItem item)
        {
            var view = GetView(item);
            if (view != null)
            {
                var realizedViews = new List<SubmenuItemView>(GetRealizedViews());

                // This is the same swap as in SetSelectedItem, so the chosen item takes the last
                // visible slot before it is selected.
                if (realizedViews.Count > 0 && !realizedViews.Contains(view))
                {
                    int viewIndex = views.IndexOf(view);
                    int lastViewIndex = views.IndexOf(realizedViews.Last());
                    views[viewIndex] = views[lastViewIndex];
                    views[lastViewIndex] = view;
                    Render(RenderSize);
                }

                SelectView(view);
            }
        }

        public void SelectItemById(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;

            var item = this.items.FirstOrDefault(i => id == i.Id);
            if (item != null)
            {
                SelectItem(item);
            }
        }

        public string GetSelectedPageName()
        {
            // This returns the label of the first selected view, or null when nothing is selected
            // or that view has no model.
            var view = views.FirstOrDefault(item => item.IsSelected);
            return view == null
                ? null : view.Model == null ? null : view.Model.Label;
        }

        private bool HasView(MenuItem menuItem)
        {
            return views.FirstOrDefault(item => Object.Equals(menuItem, item.Model)) != null;
        }

        private SubmenuItemView GetView(MenuItem menuItem)
        {
            return views.FirstOrDefault(item => Object.Equals(menuItem, item.Model));
        }

        private IEnumerable<SubmenuItemView> GetRealizedViews()
        {
            if (itemsHost == null)
                return new SubmenuItemView[0];

            // Only Normal views count as realized, so separators and the More indicator are never
            // treated as shown items.
            return from item in itemsHost.Children.OfType<SubmenuItemView>()
                   where item.ViewType == SubmenuItemViewType.Normal
                   select item;
        }

        private void BuildViews()
        {
            this.views.Clear();
            if (items.Count > 0)
            {
                var itemMeasureElement = new ItemMeasureElement()
                                             {
                                                 FontFamily = FontFamily,
                                                 FontSize = FontSize,
                                                 FontWeight = FontWeight
                                             };
                foreach (MenuItem item in items)
                {
                    // Items equal to MenuItem.MenuItemSeparator get a separator view with no model
                    // and no owner control.
                    var menuItemView = item != MenuItem.MenuItemSeparator 
                        ? new SubmenuItemView(this) { Model = item, ViewType = SubmenuItemViewType.Normal }
                        : new SubmenuItemView() { ViewType = SubmenuItemViewType.Separator };
                    // A single measure element is reused for every item, so AdditionalWidth must
                    // be reset on each pass; otherwise the previous item's extra width would carry
                    // over.
                    itemMeasureElement.AdditionalWidth = item.HasChildren
                                                             ? 16 // measure element margin
                                                             : 0;
                    itemMeasureElement.MenuItem = item;
                    menuItemView.Width = itemMeasureElement.GetWidth();
                    views.Add(menuItemView);
                }
            }
        }

        private void SelectView(SubmenuItemView view)
        {
            // Every other view is cleared first, and the event is raised even when the view was
            // already selected.
            foreach (var item in views.Except(new[] { view }))
                item.IsSelected = false;
            view.IsSelected = true;
            if (SelectionChanged != null)
                SelectionChanged(this, new SubmenuItemEventArgs(view.Model));
        }

        internal void OnShowItemOption(SubmenuItemView view)
        {
            if (ShowOptionsHandler != null) ShowOptionsHandler(view);
        }

        internal void OnHideItemOptions(SubmenuItemView view)
        {
            if (HideOptionsHandler != null) HideOptionsHandler(view);
        }

        /// <summary>
        /// This helper measures a label with an off-screen TextBlock that carries the control's
        /// font, giving the text's natural width plus AdditionalWidth.
        /// </summary>
        private class ItemMeasureElement
        {
            private readonly TextBlock textBlock;

            public ItemMeasureElement()
            {
                textBlock = new TextBlock();
            }

            public MenuItem MenuItem { get; set; }
            public double AdditionalWidth { get; set; }

            public System.Windows.Media.FontFamily FontFamily
            {
                get { return textBlock.FontFamily; }
                set { textBlock.FontFamily = value; }
            }

            public double FontSize
            {
                get { return textBlock.FontSize; }
                set { textBlock.FontSize = value; }
            }

            public FontWeight FontWeight
            {
                get { return textBlock.FontWeight; }
                set { textBlock.FontWeight = value; }
            }

            public double GetWidth()
            {
                // MenuItem must be set before calling this. The label is read on each call, so
                // changing it changes the next measured width.
                textBlock.Text = MenuItem.Label;
                textBlock.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                return textBlock.ActualWidth + AdditionalWidth;
            }
        }
    }



}
