/*
 * Keeps a flat list of column toolbox nodes for one report context in step with the columns the
 * reporting service returns for it. Initialize runs the first load on a worker thread. It then
 * marks the model initialized and raises Initialized on the UI thread. Refresh can be called again
 * later to reconcile. Each reconcile first removes nodes whose column is gone, then appends nodes
 * for new columns, raising NodeRemoved, NodeAdded and finally Refreshed on the calling thread.
 */
namespace Welnotec.Designers.Reports.ToolBox
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using DecisionsFramework.Design.Report.Service.Comunication;
  using DecisionsFramework.SL;

  using NorbeTix.UI;
  using NorbeTix.UI.Tree;
  using System.Windows;

  public class ColumnCategoryModel : ISilverTreeAsyncModel, Welnotec.Designers.Reports.Controls.IRefreshable
  {
    public ColumnCategoryModel(string reportContextId) 
      :this(reportContextId, false, false)
    {
    }

    private readonly object initLock = new object();

    private bool initialized;

    private string reportContextId;

    /// <summary>
    /// Holds only ReportColumnToolboxNode instances, since RefreshColumns is the only place that
    /// adds to it; the casts in that method rely on this.
    /// </summary>
    private readonly List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();

    private readonly object refreshLock = new object();

    private bool ignoreUsedStateIcon;

    private bool allowMultipleSelection;

    public ColumnCategoryModel(string reportContextId, bool ignoreUsedStateIcon, bool allowMultipleSelection)
    {
      this.reportContextId = reportContextId;
      this.ignoreUsedStateIcon = ignoreUsedStateIcon;
      this.allowMultipleSelection = allowMultipleSelection;
    }

    public ISilverNodeModel[] Nodes
    {
      get
      {
        // Returns a new array, so callers get a snapshot that later reconciles do not change.
        return this.nodes.ToArray<ISilverNodeModel>();
      }
    }

    public void Initialize()
    {
      SilverDispatcher.StartThread(InitAsync);
    }

    private void InitAsync()
    {
      // A call after a successful load does nothing; the flag is set only on the UI thread, after
      // the refresh finishes.
      if (this.initialized)
      {
        return;
      }

      try
      {
        this.Refresh();

        SilverDispatcher.Send(() =>
        {
          this.initialized = true;

          this.InvokeInitialized(EventArgs.Empty);
        });
      }
      catch (Exception e)
      {
        // Raised on the worker thread, and the model stays uninitialized, so Initialize can be
        // tried again.
        this.InvokeInitializeError(new SilverTreeAsyncModelErrorArgs(e));
      }
    }

    public void Refresh()
    {
      this.RefreshColumns();
    }

    private void RefreshColumns()
    {
      // A null result is treated as no columns, which makes the reconcile below remove every
      // existing node.
      var columns = SilverServices.ReportingService.GetColumnsForReport(SilverServices.Context, this.reportContextId) ?? new ReportFieldInfo[0];
      var sortedColumns = new List<ReportFieldInfo>(columns.OrderBy(c => c.DisplayName)).ToArray();
      var toRemove = new List<ISilverNodeModel>();
      foreach (var node in this.nodes)
      {
        // Matching here compares FieldName with the node's NodeData case-sensitively.
        if (sortedColumns.AsQueryable().Count(col => col.FieldName == ((ReportColumnToolboxNode)node).NodeData) == 0)
        {
          toRemove.Add(node);
        }
      }

      toRemove.ForEach(node =>
      {
        // The index is taken before Remove so listeners get the position the node held.
        this.InvokeNodeRemoved(new SilverTreeModelEventArgs(node, this.nodes.IndexOf(node)));
        this.nodes.Remove(node);
      });

      foreach (ReportFieldInfo col in sortedColumns)
      {
        // A node is built for every column but kept only if no existing node has the same field
        // name ignoring case; existing nodes keep their earlier IsUsed and DataSourceName.
        var node = new ReportColumnToolboxNode(col.FieldName, col.DisplayName, this.ignoreUsedStateIcon, allowMultipleSelection);
        node.DataSourceName = col.DataSource;
        node.IsUsed = col.IsUsed;
        if (this.nodes.AsQueryable().Count(n => node.NodeData.Equals(((ReportColumnToolboxNode)n).NodeData, StringComparison.OrdinalIgnoreCase)) == 0)
        {
          this.nodes.Add(node);
          // New nodes are appended in display-name order after the survivors, so with existing [B]
          // and columns [A, B, C] the list becomes [B, A, C], with A reported at index 1 and C at
          // 2.
          this.InvokeNodeAdded(new SilverTreeModelEventArgs(node, this.nodes.Count - 1));
        }
      }

      this.InvokeRefreshed(EventArgs.Empty);
    }

    #region ISilverTreeAsyncModel Members
    
    public event EventHandler Initialized;

    private void InvokeInitialized(EventArgs e)
    {
      var handler = this.Initialized;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

    private void InvokeInitializeError(SilverTreeAsyncModelErrorArgs e)
    {
      var handler = this.InitializeError;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    public bool IsInitialized
    {
      get
      {
        return this.initialized;
      }
    }

    #endregion

    #region ISilverTreeDynamicModel Members

    public event SilverTreeModelEventHandler NodeAdded;

    private void InvokeNodeAdded(SilverTreeModelEventArgs args)
    {
      var handler = this.NodeAdded;
      if (handler != null)
      {
        handler(this, args);
      }
    }

    public event SilverTreeModelEventHandler NodeRemoved;

    private void InvokeNodeRemoved(SilverTreeModelEventArgs args)
    {
      var handler = this.NodeRemoved;
      if (handler != null)
      {
        handler(this, args);
      }
    }

    #endregion

    #region IRefreshable Members

    public event EventHandler Refreshed;

    private void InvokeRefreshed(EventArgs e)
    {
      var handler = this.Refreshed;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    #endregion

    internal IReportElementHandler ReportElementHandler { get; set; }
  }
}
