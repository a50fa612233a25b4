/*
 * Tree node for one data source, wrapping a DataSourceNodeModel built from the toolbox loader,
 * registration id and expandable flag. Its icon reflects whether the source is active, and
 * ToggleFieldIsActive updates the used state of one child column node. A context menu with an add
 * action appears only when a report element handler is set.
 */
namespace Welnotec.Designers.Reports.ToolBox
{
  using System.Linq;
  using System.Windows;

  using NorbeTix;
  using NorbeTix.UI;
  using NorbeTix.UI.Controls;
  using NorbeTix.UI.Controls.Timber;
  using NorbeTix.UI.Providers;
  using NorbeTix.UI.Tree;

  using DecisionsFramework;
  using DecisionsFramework.SL;

  using Welnotec.Designers.Reports.Controls;

  public class DataSourceNode : SilverNodeModelBase<DataSourceNodeModel>, ISilverUINodeModel, IExpandable, ISilverNodeActionModel
  {
    private SilverNode uiNode;

    private bool isActive;

    public DataSourceNode(IToolboxLoader toolbarLoader, string registrationId, string dataSourceName, bool isActive, bool isExpandable)
      : base(new DataSourceNodeModel(toolbarLoader, registrationId, isExpandable))
    {
      this.Label = dataSourceName;
      this.isActive = isActive;
      this.RegistrationId = registrationId;
    }

    public void SetView(System.Windows.UIElement element)
    {
      this.uiNode = element as SilverNode;
    }

    #region IExpandable Members

    public void Expand()
    {
      if (!this.Model.IsInitialized)
      {
        // Subscribing before Initialize means the view is expanded on the UI thread once loading
        // completes.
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
        return this.isActive ? "Icons.ActiveDataSource" : "Icons.InactiveDataSource";
      }
    }

    public string RegistrationId { get; private set; }

    internal void ToggleFieldIsActive(string fieldName, bool isActive)
    {
      // Matches the first column node whose NodeData equals the field name exactly, case included;
      // an unknown name leaves all nodes unchanged.
      var field = this.Model.Nodes.OfType<ReportColumnToolboxNode>().FirstOrDefault(item => item.NodeData == fieldName);
      if (null != field)
      {
        field.IsUsed = isActive;
      }
    }

    internal void SetLabel(string label)
    {
      this.Label = label;
    }

    internal IReportElementHandler ReportElementHandler { get; set; }

    #region Implementation of ISilverNodeActionModel

    public bool HasActions
    {
      get { return ReportElementHandler != null; }
    }

    public ContextMenuItem[] GetActions()
    {
      ContextMenuItem menuItem = null;
      if (ReportElementHandler != null)
      {
        menuItem = new ContextMenuItem("add", _ => ReportElementHandler.AddReportElement(this));
      }
      // Without a handler the method returns null rather than an empty array; the action passes
      // this node to AddReportElement.
      return menuItem != null ? new[] { menuItem } : null;
    }

    #endregion
  }
}
