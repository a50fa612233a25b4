/*
 * Tree nodes for the report browser. A folder node owns a ReportTreeModel for its folder, so its
 * children load on demand. A report node wraps an ElementRegistration, takes its name as the label
 * and uses a DummyTreeModel.
 */
using System.Windows;
using DecisionsFramework.Design.Form;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Tree;
using DecisionsFramework.SL;
using Welnotec.Controls;
using Welnotec.Components;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public class ReportTreeNode : SilverNodeModelBase<ReportTreeModel>
	{
		public ReportTreeNode(string label = "", string folderId = null)
			: base(new ReportTreeModel(folderId))
		{
			this.Label = label;
		}
	}

	public class ReportDocumentNode : SilverNodeModelBase<DummyTreeModel>
	{
		public ElementRegistration Report { get; private set; }

		public ReportDocumentNode(ElementRegistration report)
			: base(new DummyTreeModel())
		{
			this.Report = report;
			this.Label = report.Name;
		}
	}
}
