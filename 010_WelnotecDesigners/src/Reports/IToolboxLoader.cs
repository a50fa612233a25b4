/*
 * Loads report designer toolbox content: the folder tree, data sources, fields, and calculated
 * columns, and builds toolbox nodes from report element descriptions; ReportContextId is both
 * readable and writable.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service;
using NorbeTix.UI.Tree;
using Welnotec.Designers.Reports.ToolBox;
using NorbeTix.UI;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Designers.Reports
{
    public interface IToolboxLoader
    {
        /// <summary>
        /// categoryType is nullable, so a folder tree can be requested without naming a
        /// ReportingCategoryType.
        /// </summary>
        ReportDesignerFolderInfo GetDesignerTree(string folderId, ReportingCategoryType? categoryType);
        ReportColumnToolboxNode[] GetAllFields();
        IEnumerable<ReportColumnToolboxNode> GetDataSourceFields(String elementRegistrationId);
        ReportElementInfo[] GetDataSources();
        IEnumerable<CalcColumnToolboxNode> GetCalculatedColumns();

        string ReportContextId { get; set; }

        ReportElementToolboxNode BuildReportElementNode(ReportElementInfo element);
        /// <summary>
        /// Both flags pass to the built node: whether the data source is active and whether it can
        /// expand.
        /// </summary>
        DataSourceNode BuildDataSourceNode(ReportElementInfo element, Boolean isActive, Boolean isExpandable);
    }
}
