/*
 * Shows a reconnect countdown that calls ReconnectManager.ReconnectNow when it reaches zero or
 * when the button is pressed. A one-second DispatcherTimer counts reconnectInSeconds down on the
 * label. Reconnect moves the attempt off the UI thread and, on failure, restarts the countdown
 * from nextInterval, which grows by two after each expired countdown, up to ten.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DecisionsFramework.SL;
using Welnotec.Host.LocalServices;

namespace Welnotec.Host.Views
{
    public partial class DisconnectedView : UserControl
    {
        #region private fields and properties

        DispatcherTimer updateUITimer = new DispatcherTimer();

        /// <summary>
        /// nextInterval is the countdown length after a failed attempt; reconnectInSeconds is the
        /// remaining count.
        /// </summary>
        int nextInterval = 2;
        int reconnectInSeconds = 2;

        #endregion

        public DisconnectedView()
        {
            InitializeComponent();
            this.updateUITimer.Interval = TimeSpan.FromSeconds(1);
            updateUITimer.Tick += OnUpdateTick;

            this.reconnectInSeconds = this.nextInterval = 2;
            this.Loaded += OnDisconnectedViewLoaded;
            // A view whose layer closed (the connection came back) stops counting down.
            this.Unloaded += (s, e) => this.updateUITimer.Stop();
        }

        /// <summary>
        /// E.g. starting at 2: the first tick shows 2, the second shows 1, the third reaches zero,
        /// raises nextInterval to 4 and reconnects.
        /// </summary>
        void OnUpdateTick(object sender, EventArgs e)
        {
            if (reconnectInSeconds > 0)
            {
                txtReconnectMessage.Text = string.Format("Reconnecting in {0} seconds...", reconnectInSeconds);
                this.reconnectInSeconds--;
                return;
            }

            // Sequence 2, 4, 6, 8, 10, then it stays at 10; a button click does not raise it.
            if (nextInterval < 10)
                nextInterval += 2;

            txtReconnectMessage.Text = "Reconnecting...";
            this.updateUITimer.Stop();
            Reconnect();
        }

        void OnDisconnectedViewLoaded(object sender, RoutedEventArgs e)
        {
            // Detached so a later load does not restart the timer a second time.
            this.Loaded -= OnDisconnectedViewLoaded;
            this.reconnectButton.Focus();
            updateUITimer.Start();
        }

        private void OnReconnectClick(object sender, RoutedEventArgs e)
        {
            this.updateUITimer.Stop();
            this.Reconnect();
        }

        /// <summary>
        /// Called on the UI thread, it updates the label and reruns itself on a background thread;
        /// there, a failed attempt restarts the countdown on the UI thread.
        /// </summary>
        private void Reconnect()
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                this.txtReconnectMessage.Text = "Reconnecting...";
                SilverDispatcher.StartThread(Reconnect);
                return;
            }

            if (!ReconnectManager.ReconnectNow())
            {
                SilverDispatcher.Send(() =>
                {
                    this.reconnectInSeconds = nextInterval;
                    updateUITimer.Start();
                });
            }
        }
    }
}
