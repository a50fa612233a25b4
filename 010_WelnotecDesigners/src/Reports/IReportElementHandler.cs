/*
 * Report designer handler that adds a report element described by a tree node model.
 */
using NorbeTix.UI.Tree;
using System.Windows;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service;
using Welnotec.Designers.Reports.ToolBox;

namespace Welnotec.Designers.Reports
{
    public interface IReportElementHandler
    {
        void AddReportElement(ISilverNodeModel nodeModel);
    }
}
