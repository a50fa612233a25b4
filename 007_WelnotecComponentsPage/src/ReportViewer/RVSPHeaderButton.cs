/*
 * Defines a button with a checked flag and a numeric count, both dependency properties, and shows
 * them through its template. When the template is applied, it looks up an optional counter
 * element, shows it only while Count is positive, and sets the visual states. After that, a Count
 * change only toggles the counter's visibility, while an IsChecked change reruns the full visual
 * state update. Both updates do nothing while no template is present, and OnApplyTemplate brings
 * them up to date later.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Declares that the template may contain a FrameworkElement under this name. The name must
    /// stay identical to CounterRootName below.
    /// </summary>
    [TemplatePart(Name = "CounterRoot_Part", Type = typeof(FrameworkElement))]
	public class RVSPHeaderButton : Button
    {
        public const string CounterRootName = "CounterRoot_Part";

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(RVSPHeaderButton), new PropertyMetadata(false, OnIsCheckedPropertyChanged));

        public static readonly DependencyProperty CountProperty =
            DependencyProperty.Register("Count", typeof(int), typeof(RVSPHeaderButton), new PropertyMetadata(0, OnCountChanged));

        /// <summary>
        /// Has no change callback and is not read anywhere in this class, so any effect it has
        /// comes from template bindings to it.
        /// </summary>
        public static readonly DependencyProperty ShowAlternateStateProperty =
            DependencyProperty.Register("ShowAlternateState", typeof(bool), typeof(RVSPHeaderButton), new PropertyMetadata(false));

        private FrameworkElement counterRootElement;

        #region Public properties
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        
        public int Count
        {
            get { return (int)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }

        public bool ShowAlternateState
        {
            get { return (bool)GetValue(ShowAlternateStateProperty); }
            set { SetValue(ShowAlternateStateProperty, value); }
        }
        #endregion

        #region Public methods
        public override void OnApplyTemplate()
        {
			base.OnApplyTemplate();
            // The as cast yields null when the template lacks the part or the part is not a
            // FrameworkElement, and UpdateCounter then returns without doing anything.
            counterRootElement = GetTemplateChild(CounterRootName) as FrameworkElement;
            // Count may have changed before the template existed, when OnCountChanged found no
            // element, so this call brings the counter in line.
            UpdateCounter();
			UpdateVisualState();
		}
        #endregion

        #region Private mehods
        private void UpdateCounter()
        {
            if (counterRootElement == null)
                return;

            // For example, a Count of 3 shows the counter, while 0 or any negative value collapses
            // it so it takes no layout space.
            counterRootElement.Visibility = Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Sets one state in each of three separate groups. In the first group Disabled outranks
        /// Pressed, which outranks MouseOver, so a disabled button under the mouse still shows
        /// Disabled.
        /// </summary>
        private void UpdateVisualState()
        {
            if (!IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", true);
            }
            else if (IsPressed)
            {
                VisualStateManager.GoToState(this, "Pressed", true);
            }
            else if (IsMouseOver)
            {
                VisualStateManager.GoToState(this, "MouseOver", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", true);
            }

            if (IsChecked)
            {
                VisualStateManager.GoToState(this, "Checked", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unchecked", true);
            }

            // A focused but disabled button is reported as Unfocused.
            if (IsFocused && IsEnabled)
            {
                VisualStateManager.GoToState(this, "Focused", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unfocused", true);
            }
        }

        private static void OnIsCheckedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RVSPHeaderButton button = d as RVSPHeaderButton;
            if (button != null)
            {
                button.UpdateVisualState();
            }
        }

        private static void OnCountChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            RVSPHeaderButton button = element as RVSPHeaderButton;
            if (button != null)
                button.UpdateCounter();
        }
        #endregion
    }
}
