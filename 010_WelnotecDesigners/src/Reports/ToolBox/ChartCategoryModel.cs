/*
 * Supplies the children of a report toolbox's chart category as a tree model, with one node per
 * ChartHost.KnownCharts entry, present only while the reporting service says charts can be used
 * for the given report context. Initialize runs Refresh on a background thread, then uses
 * SilverDispatcher.Send to mark the model initialized and raise Initialized; an exception raises
 * InitializeError instead. Refresh only adds or removes nodes, raising NodeAdded or NodeRemoved
 * for each one so that listeners can mirror the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Charting;
using static NorbeTix.UI.SilverServices;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Report;
using ReportChartToolboxNode = Welnotec.Designers.Reports.ToolBox.ReportChartToolboxNode;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Reports.ToolBox
{
    public class ChartCategoryModel : ISilverTreeAsyncModel, ISilverTreeDynamicModel, ISilverTreeModel, Controls.IRefreshable
    {
        public ChartCategoryModel(string reportContextId)
        {
            this.reportContextId = reportContextId;
        }

        private string reportContextId;
        private readonly object initLock = new object();
        private bool initialized = false;
        private readonly List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();

        /// <summary>
        /// Returns a new array on each call, so changing the array leaves the model's list
        /// untouched.
        /// </summary>
        public ISilverNodeModel[] Nodes
        {
            get { return this.nodes.ToArray(); }
        }

        #region ISilverTreeAsyncModel Members

        public void Initialize()
        {
            SilverDispatcher.StartThread(InitAsync);
        }
    
        /// <summary>
        /// Runs on the thread started by Initialize. The flag is set and Initialized is raised
        /// through SilverDispatcher.Send, while InitializeError is raised on this background
        /// thread.
        /// </summary>
        private void InitAsync()
        {
            if (this.initialized)
                return;

            try
            {
                this.Refresh();
                SilverDispatcher.Send(() =>
                {
                    this.initialized = true;
                    this.InvokeInitialized(EventArgs.Empty);
                });
            }
            catch (Exception ex)
            {
                this.InvokeInitializeError(new SilverTreeAsyncModelErrorArgs(ex));
            }
        }

        #endregion

        #region ISilverTreeModel Members

        readonly object refreshLock = new object();

        public void Refresh()
        {
            this.RefreshChartTypes();
        }

        /// <summary>
        /// Changes nodes in only two cases: all nodes are removed when charts are unavailable, and
        /// the full known set is added when charts are available and the list is empty. In every
        /// other state nothing changes.
        /// </summary>
        private void RefreshChartTypes()
        {
            bool chartsEnabled = SilverServices.ReportingService.CanUseCharts(SilverServices.Context, this.reportContextId);
            if (!chartsEnabled && this.nodes.Count > 0)
            {
                // Iterates over a copy because removing from nodes while enumerating it would
                // fail. Each index is read just before that node's removal, so with three nodes
                // every NodeRemoved reports index 0.
                List<ISilverNodeModel> nodesList = new List<ISilverNodeModel>(this.nodes);
                nodesList.ForEach((node) =>
                {
                    InvokeNodeRemoved(new SilverTreeModelEventArgs(node, nodes.IndexOf(node)));
                    nodes.Remove(node);
                });
            }
            else if (chartsEnabled && this.nodes.Count == 0)
            {
                foreach (KeyValuePair<ChartType, string> chart in ChartHost.KnownCharts)
                {
                    ReportChartToolboxNode chartItem = new ReportChartToolboxNode(chart.Key, chart.Value, null);
                    nodes.Add(chartItem);
                    // Reports the slot just appended, so for n known charts the events carry 0
                    // through n-1 in KnownCharts order.
                    InvokeNodeAdded(new SilverTreeModelEventArgs(chartItem, nodes.Count - 1));
                }
            }
        }

        #endregion

        #region ISilverTreeAsyncModel Members

        public event EventHandler Initialized;

        private void InvokeInitialized(EventArgs e)
        {
            if (Initialized != null)
                Initialized(this, e);
        }

        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        private void InvokeInitializeError(SilverTreeAsyncModelErrorArgs e)
        {
            if (InitializeError != null)
                InitializeError(this, e);
        }
        #endregion

        #region ISilverTreeModel Members

        public bool IsInitialized
        {
            get { return this.initialized; }
        }

        public event SilverTreeModelEventHandler NodeAdded;

        private void InvokeNodeAdded(SilverTreeModelEventArgs args)
        {
            if (NodeAdded != null)
                NodeAdded(this, args);
        }

        public event SilverTreeModelEventHandler NodeRemoved;

        private void InvokeNodeRemoved(SilverTreeModelEventArgs args)
        {
            if (NodeRemoved != null)
                NodeRemoved(this, args);
        }
        #endregion
    }
}
