using System;
using System.Windows.Threading;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Runs an action once a burst of requests is over: each Execute restarts the wait, and the
    /// action runs on the UI thread when Interval has passed without another Execute. Stop drops
    /// a pending run. Create it on the UI thread.
    /// </summary>
    public class TemporizedAction
    {
        private readonly Action action;
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public TemporizedAction(Action action)
        {
            this.action = action;
            this.timer.Tick += OnTick;
        }

        public TimeSpan Interval
        {
            get { return timer.Interval; }
            set { timer.Interval = value; }
        }

        public void Execute()
        {
            timer.Stop();
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        private void OnTick(object sender, EventArgs e)
        {
            timer.Stop();
            action();
        }
    }
}
