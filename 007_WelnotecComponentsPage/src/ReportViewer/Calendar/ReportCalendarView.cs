/*
 * Builds the calendar view control in code: a top bar with navigation buttons, the period title
 * and mode toggles, above a scrollable grid that is rebuilt from scratch on every change. The
 * CalendarViewLayout owns the view mode and works out the days, slots and each day's items from
 * the shared CalendarModel; this control only draws them. Every navigation or mode click first
 * changes the model or the layout and then calls Render, and Show replaces the item list before
 * rendering. Day clicks set the model's SelectedDay, and the model's SelectedDayChanged is passed
 * on with this control as sender.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using System.Windows.Input;
using System.Windows.Media;
using DecisionsFramework.Design.Report.Calendar;

namespace Welnotec.Components.Page.ReportViewer.Calendar
{
    /// <summary>
    /// The report viewer's calendar view: a navigation bar (previous, today, next, the period's
    /// title and the offered view modes) over the days of the layout, a month as a grid of day
    /// cells, a day or a week as day columns over the time slots, each showing the report's
    /// items. Picking a day selects it in the model, which raises SelectedDayChanged.
    /// </summary>
    public class ReportCalendarView : ContentControl
    {
        private readonly CalendarModel model = new CalendarModel();
        private readonly CalendarViewLayout layout;
        private readonly StackPanel navigationBar = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly TextBlock title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0), FontWeight = FontWeights.Bold };
        private readonly StackPanel modeButtons = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly Grid body = new Grid();
        /// <summary>
        /// Starts as an empty array rather than null, so Show can check Length to tell whether the
        /// previous list was empty.
        /// </summary>
        private CalendarItem[] items = new CalendarItem[0];

        public ReportCalendarView()
        {
            layout = new CalendarViewLayout(model);
            model.SelectedDayChanged += (s, e) => { if (SelectedDayChanged != null) SelectedDayChanged(this, e); };
            navigationBar.Children.Add(NavigationButton("<", () => layout.Move(-1)));
            navigationBar.Children.Add(NavigationButton("Today", () => model.CurrentDay = DateTime.Today));
            navigationBar.Children.Add(NavigationButton(">", () => layout.Move(1)));
            navigationBar.Children.Add(title);
            navigationBar.Children.Add(modeButtons);
            DockPanel root = new DockPanel();
            DockPanel.SetDock(navigationBar, Dock.Top);
            root.Children.Add(navigationBar);
            root.Children.Add(new ScrollViewer { Content = body, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = root;
        }

        public event EventHandler<DayChangedEventArgs> SelectedDayChanged;

        public CalendarViewLayout Layout
        {
            get { return layout; }
        }

        public bool IsNavigationBarVisible
        {
            get { return navigationBar.Visibility == Visibility.Visible; }
            set { navigationBar.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Shows the items, opening at the first of them the first time there are any.
        /// </summary>
        public void Show(CalendarItem[] calendarItems)
        {
            // The jump to the earliest item's day happens only when the previous list was empty,
            // so a later refresh keeps the day the user moved to. Items starting on 3 and 9 March
            // open the view on 3 March.
            bool first = items.Length == 0;
            items = calendarItems ?? new CalendarItem[0];
            if (first && items.Length > 0)
                model.CurrentDay = items.Min(i => i.StartDate).Date;
            Render();
        }

        private Button NavigationButton(string text, Action move)
        {
            Button button = new Button { Content = text, Margin = new Thickness(2) };
            // Render runs after each action because the control redraws nowhere else when the user
            // navigates.
            button.Click += delegate { move(); Render(); };
            return button;
        }

        private void Render()
        {
            title.Text = layout.Title();
            // The mode buttons are rebuilt on every render so their checked state follows
            // layout.Mode.
            modeButtons.Children.Clear();
            foreach (CalendarViewMode mode in layout.Modes)
            {
                // The mode is copied into a local so each click handler keeps its own mode.
                CalendarViewMode current = mode;
                ToggleButton button = new ToggleButton { Content = mode.ToString(), IsChecked = mode == layout.Mode, Margin = new Thickness(2) };
                button.Click += delegate { layout.Mode = current; Render(); };
                modeButtons.Children.Add(button);
            }

            // Children, rows and columns are all cleared, because the month view and the day view
            // use different grid shapes.
            body.Children.Clear();
            body.RowDefinitions.Clear();
            body.ColumnDefinitions.Clear();
            DateTime[] days = layout.Days();
            if (layout.Mode == CalendarViewMode.Month)
                RenderMonth(days);
            else
                RenderDays(days);
        }

        private void RenderMonth(DateTime[] days)
        {
            for (int column = 0; column < 7; column++)
                body.ColumnDefinitions.Add(new ColumnDefinition());
            // The row count follows the number of days: the layout's 42 month days give six rows,
            // each at least 60 pixels high.
            for (int row = 0; row < days.Length / 7; row++)
                body.RowDefinitions.Add(new RowDefinition { MinHeight = 60 });
            for (int n = 0; n < days.Length; n++)
            {
                StackPanel cell = new StackPanel();
                // Days outside the current day's month are dimmed to half opacity.
                cell.Children.Add(new TextBlock { Text = days[n].Day.ToString(), Opacity = days[n].Month == model.CurrentDay.Month ? 1 : 0.5 });
                foreach (CalendarItem item in layout.ItemsOn(items, days[n]))
                    cell.Children.Add(new TextBlock { Text = item.Title, TextTrimming = TextTrimming.CharacterEllipsis });
                // Day n goes to row n / 7 and column n % 7; n = 9 lands in row 1, column 2.
                Place(DayCell(cell, days[n]), n / 7, n % 7, 1);
            }
        }

        private void RenderDays(DateTime[] days)
        {
            TimeSpan[] slots = layout.TimeSlots();
            // Column 0 holds the slot times and row 0 holds the day headers, so days and slots sit
            // one column and one row further in the grid.
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            foreach (DateTime day in days)
                body.ColumnDefinitions.Add(new ColumnDefinition());
            body.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int slot = 0; slot < slots.Length; slot++)
            {
                body.RowDefinitions.Add(new RowDefinition { MinHeight = 24 });
                // DateTime.Today only carries the slot offset here, so the time prints in the
                // culture's short time format.
                Place(new TextBlock { Text = DateTime.Today.Add(slots[slot]).ToShortTimeString(), Margin = new Thickness(2) }, slot + 1, 0, 1);
            }
            for (int n = 0; n < days.Length; n++)
            {
                Place(DayCell(new TextBlock { Text = days[n].ToString("ddd d"), FontWeight = FontWeights.Bold }, days[n]), 0, n + 1, 1);
                foreach (CalendarItem item in layout.ItemsOn(items, days[n]))
                {
                    // An item that began on an earlier day starts at the first slot, and one that
                    // ends on a later day runs to the last. With 30-minute slots from 8:00, an
                    // item from 9:10 to 10:05 covers slots 2 to 4, which are grid rows 3 to 5.
                    int from = item.StartDate.Date < days[n] ? 0 : layout.SlotOf(item.StartDate);
                    // Math.Max keeps the block at least one slot tall when the end time falls in a
                    // slot before the start's slot.
                    int to = item.EndDate.Date > days[n] ? slots.Length - 1 : Math.Max(from, layout.SlotOf(item.EndDate));
                    Border block = new Border { Background = SystemColors.HighlightBrush, Margin = new Thickness(1), Child = new TextBlock { Text = item.Title, Foreground = SystemColors.HighlightTextBrush, TextWrapping = TextWrapping.Wrap } };
                    Place(block, from + 1, n + 1, to - from + 1);
                }
            }
        }

        /// <summary>
        /// A day's cell: a click picks the day (again, when it is already picked).
        /// </summary>
        private Border DayCell(UIElement content, DateTime day)
        {
            Border cell = new Border { Child = content, BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0.5), Background = Brushes.Transparent, Padding = new Thickness(2) };
            cell.MouseLeftButtonUp += delegate(object sender, MouseButtonEventArgs e)
            {
                // Clearing first means a click on the day already picked assigns it after a
                // different value, so the repeat click goes through as a new selection.
                if (model.SelectedDay == day)
                    model.SelectedDay = null;
                model.SelectedDay = day;
            };
            return cell;
        }

        private void Place(UIElement element, int row, int column, int rowSpan)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            Grid.SetRowSpan(element, rowSpan);
            body.Children.Add(element);
        }
    }
}
