/*
 * Bindable model for a report grid group header. It holds the grouped column's name, a count
 * aggregation, the summary aggregations, and flags for showing only the value and for disabling
 * collapse. Each setter stores its value and then raises PropertyChanged, even when the new value
 * equals the old one. The property names are passed as string literals, so renaming a property
 * means changing its literal to match, or bindings stop updating.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Welnotec.Controls.ReportDesigner
{
    public class ReportGroupHeaderInfo : INotifyPropertyChanged
    {
        private string columnName;
        public string ColumnName
        {
            get { return columnName; }
            set
            {
                columnName = value;
                OnPropertyChanged("ColumnName");
            }
        }

        private AggregationView countAggregationView;
        public AggregationView CountAggregationView
        {
            get { return countAggregationView; }
            set
            {
                countAggregationView = value;
                OnPropertyChanged("CountAggregationView");
            }
        }

        /// <summary>
        /// Only assigning a new sequence raises a notification. Changes made inside the sequence
        /// already assigned raise none.
        /// </summary>
        private IEnumerable<AggregationView> summaryAggregations;
        public IEnumerable<AggregationView> SummaryAggregations
        {
            get { return summaryAggregations; }
            set
            {
                summaryAggregations = value;
                OnPropertyChanged("SummaryAggregations");
            }
        }

        private bool showOnlyValue;
        public bool ShowOnlyValue
        {
            get { return showOnlyValue; }
            set
            {
                showOnlyValue = value;
                OnPropertyChanged("ShowOnlyValue");
            }
        }

        private bool disableCollapsing;
        public bool DisableCollapsing
        {
            get { return disableCollapsing; }
            set
            {
                disableCollapsing = value;
                OnPropertyChanged("DisableCollapsing");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies only when a handler is subscribed. It runs on whichever thread invoked the
        /// setter.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
