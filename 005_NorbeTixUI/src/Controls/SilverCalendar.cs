/*
 * A Calendar with its own themed style key that wires two optional template buttons: TodayButton
 * selects and shows today's date, and ClearButton removes the selection.
 */
using System;
using System.Windows.Controls;
using NorbeTix.UI.Themes;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace NorbeTix.UI.Controls
{
    public class SilverCalendar : Calendar
    {
        #region Private Fields
        private ButtonBase todayButton;
        private ButtonBase clearButton;
        #endregion

        #region Constructors
        public SilverCalendar()
        {
            ThemeManager.SetStyleKey(this, "SilverCalendar");
        }
        #endregion

        #region Exposed Methods
        /// <summary>
        /// The template can be applied more than once, so handlers are detached from the old parts
        /// before the new ones are looked up. A missing part leaves its field null and is skipped.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (todayButton != null)
            {
                todayButton.Click -= OnTodayButtonClick;
            }
            todayButton = GetTemplateChild("TodayButton") as ButtonBase;
            if (todayButton != null)
            {
                todayButton.Click += OnTodayButtonClick;
            }
            if (clearButton != null)
            {
                clearButton.Click -= OnClearButtonClick;
            }
            clearButton = GetTemplateChild("ClearButton") as ButtonBase;
            if (clearButton != null)
            {
                clearButton.Click += OnClearButtonClick;
            }
        }
        #endregion

        #region Private Methods
        void OnTodayButtonClick(object sender, RoutedEventArgs e)
        {
            this.SelectedDate = DateTime.Today;
            // The visible month also moves to today, even when another month is being browsed.
            this.DisplayDate = DateTime.Today;
        }
        void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            // Only the selection is cleared; DisplayDate stays on the month being viewed.
            this.SelectedDate = null;
        }
        #endregion
    }
}
