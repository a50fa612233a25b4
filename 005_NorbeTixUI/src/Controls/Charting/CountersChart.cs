/*
 * Shows one counter per data item, optionally folding items outside a kept group into a single
 * Other counter. BuildChartElements rebuilds the observable Counters collection, and its change
 * handler styles each counter as it is added; RefreshCounters restyles all of them when the chart
 * info changes. Styling follows the same low, normal and high thresholds as the single counter
 * chart, plus the item's colour. Selecting a counter opens a go-to or browse menu for navigable
 * items and browses directly otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using NorbeTix.UI.Controls.Charting.Primitives;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.Report;

namespace NorbeTix.UI.Controls.Charting
{
    public class CountersChart : SingleSeriesChart
    {
        public CountersChart()
        {
            this.chartInfo = ChartInfo.BuildChartInfo(ChartType.CountersChart);
            this.counters = new ObservableCollection<Counter>();
            // Subscribed before any counter exists, so every counter added to the collection gets
            // styled, including ones added from outside.
            this.counters.CollectionChanged += OnCounterCollectionChanged;
            ThemeManager.SetStyleKey(this, "Charts.CountersChart");
        }

        public ObservableCollection<Counter> Counters
        {
            get { return counters; }
            set { throw new System.NotSupportedException("Changing the Counters property is not supported."); }
        }
        /// <summary>
        /// Copies thresholds and historical settings onto the current CountersChartInfo, then
        /// restyles every counter; skipped when there is no current info or the new one is of
        /// another type.
        /// </summary>
        protected override void BeforeSettingChartInfo(ChartInfo newValue)
        {
            base.BeforeSettingChartInfo(newValue);
            if (this.ChartInfo == null)
                return;

            CountersChartInfo newChartinfo = newValue as CountersChartInfo;
            if (newChartinfo == null)
                return;
            if (this.ChartInfo is CountersChartInfo)
            {
                ((CountersChartInfo)this.ChartInfo).LowValue = newChartinfo.LowValue;
                ((CountersChartInfo)this.ChartInfo).NormalValue = newChartinfo.NormalValue;
                ((CountersChartInfo)this.ChartInfo).HighValue = newChartinfo.HighValue;
                ((CountersChartInfo)this.ChartInfo).UseHistoricalValue = newChartinfo.UseHistoricalValue;
                ((CountersChartInfo)this.ChartInfo).HistoricalValue = newChartinfo.HistoricalValue;
            }

            RefreshCounters();
        }
        protected override void OnChartInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshCounters();
        }
        public override void BuildChartElements()
        {
            // Clearing raises a Reset, which the change handler ignores.
            this.Counters.Clear();

            Dictionary<string, AggregatedDataItem> PutInGroup = null;
            // Grouping applies only when there are more items than GroupsOverXCount; the
            // dictionary from FindNMaxElements, keyed by label, decides which items keep their own
            // counter.
            if (this.ChartInfo.PutAnyGroupOverXIntoOtherCategory && this.ChartInfo.GroupsOverXCount < this.DataSource.Count)
            {
                PutInGroup = ChartHost.FindNMaxElements(DataSource, this.ChartInfo.GroupsOverXCount);
            }

            double currentValue = 0.0;
            foreach (var item in this.DataSource)
            {
                if (PutInGroup != null && !PutInGroup.ContainsKey(item.Label))
                {
                    // Example: with values 10 and 20 outside the kept labels, both are summed into
                    // one Other counter of 30.
                    currentValue += Convert.ToDouble(item.Value);
                }
                else
                {
                    this.Counters.Add(new Counter() { Owner = this, DataItem = item, SelectionHandler = HandleCounterSelection });
                }
            }
            // Other is added only when the sum is positive, so skipped items summing to zero or
            // less get no counter. Its item is not navigable, so selecting it browses data
            // directly.
            if (currentValue > 0)
            {
                AggregatedDataItem other = new AggregatedDataItem("Other", currentValue, false);
                this.Counters.Add(new Counter() { Owner = this, DataItem = other, SelectionHandler = HandleCounterSelection });
            }

            // Counters were already styled as they were added; this pass repeats it for all of
            // them.
            RefreshCounters();
        }
        private void RefreshCounters()
        {
            foreach (Counter counter in this.Counters)
            {
                RefreshCounter(counter);
            }
        }
        private void OnCounterCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are styled; removals and resets need nothing.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count > 0)
            {
                foreach (var item in e.NewItems)
                {
                    if (item is Counter)
                        RefreshCounter((Counter)item);
                }
            }
        }
        private void HandleCounterSelection(Counter counter)
        {
            AggregatedDataItem item = counter.DataItem;
            if (item == null)
                return;
            // Navigable items get a two-entry menu shown to the right of the counter; other items
            // go straight to browsing.
            if (item.Navigable)
            {
                ContextMenuItem[] contextMenuItems = new ContextMenuItem[]
                {
                    new ContextMenuItem(String.Format("Go to {0}", item.Label), (i) => this.Host.NavigateTo(item)),
                    new ContextMenuItem(String.Format("Browse {0}", item.Label), (i) => this.Host.BrowseData(item)),
                };
                ContextMenuView contextMenuView = new ContextMenuView(contextMenuItems);
                contextMenuView.AutoHideMenu = true;
                contextMenuView.AutoCloseMenu = true; // a picked item closes the menu, as the pie chart's
                contextMenuView.ShowAtRight(counter);
            }
            else
            {
                this.Host.BrowseData(item);
            }
        }
        protected void RefreshCounter(Counter counter)
        {
            CountersChartInfo chartInfo = this.ChartInfo as CountersChartInfo;
            if (chartInfo == null)
                return;
            // Unlike the single counter chart, the trend indicator follows the UseHistoricalValue
            // flag rather than a mode.
            counter.ShowTrendIndicator = chartInfo.UseHistoricalValue;
            counter.HistoricalValue = chartInfo.HistoricalValue;
            // A value at or below LowValue is low, at or below NormalValue normal, above it high;
            // ReverseLowAndHighStyles swaps low and high.
            if (counter.Value <= chartInfo.LowValue)
                ThemeManager.SetStyleKey(counter, chartInfo.ReverseLowAndHighStyles ? CounterChart.CHART_COUNTER_STYLE_HIGH : CounterChart.CHART_COUNTER_STYLE_LOW);
            else if (counter.Value <= chartInfo.NormalValue)
                ThemeManager.SetStyleKey(counter, CounterChart.CHART_COUNTER_STYLE_NORMAL);
            else
                ThemeManager.SetStyleKey(counter, chartInfo.ReverseLowAndHighStyles ? CounterChart.CHART_COUNTER_STYLE_LOW : CounterChart.CHART_COUNTER_STYLE_HIGH);
            // An item with a colour paints both border and background with it, set after the style
            // key.
            if (counter.DataItem.Color != null)
            {
                counter.BorderBrush = DesignerColorUtilities.ConvertToBrush(counter.DataItem.Color);
                counter.Background = DesignerColorUtilities.ConvertToBrush(counter.DataItem.Color);
            }
            counter.ShowLabel = ChartInfo.ChartLabelType == ChartLabelType.Label || ChartInfo.ChartLabelType == ChartLabelType.LabelAndValue;
            counter.ShowValue = ChartInfo.ChartLabelType == ChartLabelType.Value || ChartInfo.ChartLabelType == ChartLabelType.LabelAndValue;
        }

        private ObservableCollection<Counter> counters;
    }
}
