/*
 * Wraps a new ReportRootTreeModel as a tree root node and gives it the supplied configuration.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Components.Page.ReportViewer
{
  public class ReportRootNodeModel : SilverNodeModelBase<ReportRootTreeModel>
  {
    public ReportRootNodeModel(ConfigurationData configuration)
      : base(new ReportRootTreeModel())
    {
      Model.Configuration = configuration;
    }
  }
}
