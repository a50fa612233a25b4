/*
 * Code-behind for a panel that exposes its menu placeholder border and switches between Collapsed
 * and Expanded visual states from two buttons.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Welnotec.Components.Page.Chat
{
    public partial class ParticipantsPanel : UserControl
    {
        public Border MenuPlaceholder { get { return this.menuPlaceholder; } }

        public ParticipantsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The panel changes state without a transition; the clicked button's reset to Normal is
        /// queued on the Dispatcher so it runs after the current click handling finishes.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "Collapsed", false);

            var btn = sender as System.Windows.Controls.Control;

            this.Dispatcher.BeginInvoke(
                    () => VisualStateManager.GoToState(btn, "Normal", true)
                );
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "Expanded", false);

            var btn = sender as System.Windows.Controls.Control;

            this.Dispatcher.BeginInvoke(
                    () => VisualStateManager.GoToState(btn, "Normal", true)
                );
        }
    }
}
