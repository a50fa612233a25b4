/*
 * Tree node labelled Columns that exposes a ColumnCategoryModel built from the report context and
 * display flags. The view is attached through SetView, which also passes the view's report element
 * handler to the model. Expand loads the model once before opening the view.
 */
namespace Welnotec.Designers.Reports.ToolBox
{
  using System.Windows;

  using DecisionsFramework;
  using DecisionsFramework.SL;

  using NorbeTix.UI.Controls.Timber;
  using NorbeTix.UI.Tree;
  using NorbeTix.UI.Providers;

  using Welnotec.Designers.Reports.Controls;


  public class ColumnsCategoryNode : SilverNodeModelBase<ColumnCategoryModel>, ISilverUINodeModel, IExpandable
  {
    private SilverNode uiNode;

    private bool isCategoryNode;

    public ColumnsCategoryNode(string reportContextId)
      : this(reportContextId, true, false, false)
    {

    }

    public ColumnsCategoryNode(string reportContextId, bool isCategoryNode)
      : this(reportContextId, isCategoryNode, false, false)
    {

    }

    public ColumnsCategoryNode(string reportContextId, bool isCategoryNode, bool ignoreUsedStateIcon, bool allowMultipleSelection)
      : base(new ColumnCategoryModel(reportContextId, ignoreUsedStateIcon, allowMultipleSelection))
    {
      this.Label = "Columns";
      this.IsCategoryNode = isCategoryNode;
    }

    public bool IsCategoryNode
    {
      get { return this.isCategoryNode; }
      set { this.isCategoryNode = value; }
    }

    public void SetView(UIElement element)
    {
      this.uiNode = element as SilverNode;

      // With no SilverNode view the handler is cleared to null.
      this.Model.ReportElementHandler = (this.uiNode != null) ? this.uiNode.GetProvidedStuff<IReportElementHandler>() : null;
    }

    #region IExpandable Members

    public void RefreshNodesAsync()
    {
      // already on a different thread then we want to refresh here
      if (!SilverDispatcher.IsOnUIThread)
      {
        // Off the UI thread the refresh runs synchronously on the current thread; on the UI thread
        // it moves to a new worker so the service call does not run on the UI thread.
        this.Model.Refresh();
      }
      else
      {
        SilverDispatcher.StartThread(this.Model.Refresh);
      }

    }

    public void Expand()
    {
      if (!this.Model.IsInitialized)
      {
        // The handler is attached before Initialize starts the worker so the event cannot fire
        // first; each call made before the load completes adds another handler.
        this.Model.Initialized += (sender, e) =>
        {
          SilverDispatcher.Send(() =>
          {
            if (this.uiNode != null)
            {
              this.uiNode.Expanded = true;
            }
          });
        };

        this.Model.Initialize();
      }
      else if (this.uiNode != null)
      {
        this.uiNode.Expanded = true;
      }
      
    }

    #endregion

    public override string NodeIconStyleKey
    {
      get
      {
        return "Icons.InactiveFields";
      }
      protected set
      {
        // ignore the setter
      }
    }

  }
}
