using System;

namespace Welnotec.Components.Page.Charts {
    /// <summary>
    /// Events for changing the select-able chart parts. Has setter for ChartSource data member.
    /// </summary>
    public class ChartSourceSelectedEventArgs : EventArgs {
        /// <summary>
        /// Plain field with no change notification; handlers read whatever the raiser set.
        /// </summary>
        private ChartDataSource chartSource;

        public ChartDataSource ChartSource {
            get { return chartSource; }
            set { chartSource = value; }
        }
    }
}
