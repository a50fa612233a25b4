// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the ReportingService
// operations the report designer (part 010, Reports) calls. The client reaches the implementation
// registered with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Flow.Mapping;

namespace DecisionsFramework.ServiceLayer.Services.Reporting
{
    public partial interface IReportingServiceContract
    {
        DesignReportContext GetReportContext(AbstractUserContext userContext, string folderId, string registrationId, int previewRows);
        void ReleaseDesignReportContext(AbstractUserContext userContext, string reportContextId, string[] filterContextIds, string[] columnContextIds);
        DesignReportResultData GetDesignPreview(AbstractUserContext userContext, string folderId, string reportContextId);
        DesignReportResultData GetDesignPreview(AbstractUserContext userContext, string folderId, string reportContextId, int? rowCount);
        ReportDesignerFolderInfo GetDesignerTreeInfo(AbstractUserContext userContext, string reportContextId, string folderId, ReportElementType elementType);
        ReportFieldInfo[] GetColumnsForReport(AbstractUserContext userContext, string reportContextId);
        ReportFieldInfo[] GetDataSourceFields(AbstractUserContext userContext, string reportContextId, string elementRegistrationId);
        ReportElementInfo[] GetDataSources(AbstractUserContext userContext, string reportContextId);
        ReportElementInfo[] GetCalculatedColumnTypes(AbstractUserContext userContext, string reportContextId);
        DataDescription[] GetDataDescriptions(AbstractUserContext userContext, string reportContextId, string path);
        bool CanUseCharts(AbstractUserContext userContext, string reportContextId);
        string AddFilterToReport(AbstractUserContext userContext, string reportContextId, string elementRegistrationId, string name);
        void RemoveFilterFromReport(AbstractUserContext userContext, string reportContextId, string filterContextId);
        void UpdateFilterName(AbstractUserContext userContext, string reportContextId, string filterContextId, string newName);
        string AddColumnToReport(AbstractUserContext userContext, string reportContextId, string fieldName, string dataSourceName);
        string AddColumnAndDataSourceToReport(AbstractUserContext userContext, string reportContextId, string fieldName, string dataSourceRegistrationId, string dataSourceName);
        void AddColumnsToReport(AbstractUserContext userContext, string reportContextId, ReportFieldInfo[] fields);
        string AddCalculatedColumnByTypeToReport(AbstractUserContext userContext, string reportContextId, string calculatedColumnTypeName);
        void ReplaceDateColumn(AbstractUserContext userContext, string reportContextId, string sourceColumnId, string calculatedColumnTypeName);
        void RemoveColumnByColumnContextId(AbstractUserContext userContext, string reportContextId, string columnContextId);
        void UpdateColumnTitle(AbstractUserContext userContext, string reportContextId, string columnContextId, string title);
        void UpdateColumnWidth(AbstractUserContext userContext, string reportContextId, string columnId, double width);
        void UpdateColumnsVisisbleOrder(AbstractUserContext userContext, string reportContextId, string[] columnIds);
        void UpdateGroupedColumns(AbstractUserContext userContext, string reportContextId, string[] columns);
        void SetColumnSorting(AbstractUserContext userContext, string reportContextId, string columnContextId, SortOrder sortOrder);
        void SetPrimarySorting(AbstractUserContext userContext, string reportContextId, string columnContextId);
        void SetReportSorting(AbstractUserContext userContext, string reportContextId, string orderByField, SortOrder sortOrder);
        string GetInlineMergeFieldData(AbstractUserContext userContext, string columnContextId);
        void SetReportCellSummaryTemplate(AbstractUserContext userContext, string reportContextId, TableTemplate template);
        ReportCells ComputeCellTemplateOutput(AbstractUserContext userContext, string reportContextId, int? limitRows);
        Output ComputeMatrix(AbstractUserContext userContext, string reportContextId, int? limitRows);
        void RemoveChart(AbstractUserContext userContext, string reportContextId, string chartContextId);
        void UpdateReportViews(AbstractUserContext userContext, string reportContextId, ReportClientData data);
        void UpdateClientData(AbstractUserContext userContext, string reportContextId, ReportClientData data);
        string SaveReportProperties(AbstractUserContext userContext, string reportContextId, ReportPropertyData properties);
        void SaveReport(AbstractUserContext userContext, string reportContextId);
        void SaveReportWithPreview(AbstractUserContext userContext, string reportContextId, byte[] preview, byte[] thumbnail);
        MatrixDefinition GetMatrixDefinition(AbstractUserContext userContext, string reportContextId);
        void UpdateMatrixDefinition(AbstractUserContext userContext, string reportContextId, MatrixDefinition matrixDefinition);
        void SetMatrixTotal(AbstractUserContext userContext, string reportContextId, bool forRow, bool enabled);
        void SetDimensionTotal(AbstractUserContext userContext, string reportContextId, string dimensionId, bool enabled);
        void SetDimensionPercentage(AbstractUserContext userContext, string reportContextId, string dimensionId, bool enabled);
        string AddMatrixRowDimension(AbstractUserContext userContext, string reportContextId, string dimensionTypeName);
        string AddMatrixColumnDimension(AbstractUserContext userContext, string reportContextId, string dimensionTypeName);
        string AddMatrixChildElement(AbstractUserContext userContext, string reportContextId, string parentId);
        bool MoveMatrixElement(AbstractUserContext userContext, string reportContextId, string elementId, bool up);
        bool RemoveMatrixElement(AbstractUserContext userContext, string reportContextId, string elementId);
        ViewReportResultData GetMatrixIntersectionData(AbstractUserContext userContext, string reportContextId, IntersectionData intersection, int? limitRows);
    }

    public partial class ReportingServiceClient : ServiceClientBase<IReportingServiceContract>
    {
        public DesignReportContext GetReportContext(AbstractUserContext userContext, string folderId, string registrationId, int previewRows)
        {
            return Invoke("GetReportContext", s => s.GetReportContext(userContext, folderId, registrationId, previewRows));
        }

        public void ReleaseDesignReportContext(AbstractUserContext userContext, string reportContextId, string[] filterContextIds, string[] columnContextIds)
        {
            Invoke("ReleaseDesignReportContext", s => s.ReleaseDesignReportContext(userContext, reportContextId, filterContextIds, columnContextIds));
        }

        public DesignReportResultData GetDesignPreview(AbstractUserContext userContext, string folderId, string reportContextId)
        {
            return Invoke("GetDesignPreview", s => s.GetDesignPreview(userContext, folderId, reportContextId));
        }

        public DesignReportResultData GetDesignPreview(AbstractUserContext userContext, string folderId, string reportContextId, int? rowCount)
        {
            return Invoke("GetDesignPreview", s => s.GetDesignPreview(userContext, folderId, reportContextId, rowCount));
        }

        public ReportDesignerFolderInfo GetDesignerTreeInfo(AbstractUserContext userContext, string reportContextId, string folderId, ReportElementType elementType)
        {
            return Invoke("GetDesignerTreeInfo", s => s.GetDesignerTreeInfo(userContext, reportContextId, folderId, elementType));
        }

        public ReportFieldInfo[] GetColumnsForReport(AbstractUserContext userContext, string reportContextId)
        {
            return Invoke("GetColumnsForReport", s => s.GetColumnsForReport(userContext, reportContextId));
        }

        public ReportFieldInfo[] GetDataSourceFields(AbstractUserContext userContext, string reportContextId, string elementRegistrationId)
        {
            return Invoke("GetDataSourceFields", s => s.GetDataSourceFields(userContext, reportContextId, elementRegistrationId));
        }

        public ReportElementInfo[] GetDataSources(AbstractUserContext userContext, string reportContextId)
        {
            return Invoke("GetDataSources", s => s.GetDataSources(userContext, reportContextId));
        }

        public ReportElementInfo[] GetCalculatedColumnTypes(AbstractUserContext userContext, string reportContextId)
        {
            return Invoke("GetCalculatedColumnTypes", s => s.GetCalculatedColumnTypes(userContext, reportContextId));
        }

        public DataDescription[] GetDataDescriptions(AbstractUserContext userContext, string reportContextId, string path)
        {
            return Invoke("GetDataDescriptions", s => s.GetDataDescriptions(userContext, reportContextId, path));
        }

        public bool CanUseCharts(AbstractUserContext userContext, string reportContextId)
        {
            return Invoke("CanUseCharts", s => s.CanUseCharts(userContext, reportContextId));
        }

        public string AddFilterToReport(AbstractUserContext userContext, string reportContextId, string elementRegistrationId, string name)
        {
            return Invoke("AddFilterToReport", s => s.AddFilterToReport(userContext, reportContextId, elementRegistrationId, name));
        }

        public void RemoveFilterFromReport(AbstractUserContext userContext, string reportContextId, string filterContextId)
        {
            Invoke("RemoveFilterFromReport", s => s.RemoveFilterFromReport(userContext, reportContextId, filterContextId));
        }

        public void UpdateFilterName(AbstractUserContext userContext, string reportContextId, string filterContextId, string newName)
        {
            Invoke("UpdateFilterName", s => s.UpdateFilterName(userContext, reportContextId, filterContextId, newName));
        }

        public string AddColumnToReport(AbstractUserContext userContext, string reportContextId, string fieldName, string dataSourceName)
        {
            return Invoke("AddColumnToReport", s => s.AddColumnToReport(userContext, reportContextId, fieldName, dataSourceName));
        }

        public string AddColumnAndDataSourceToReport(AbstractUserContext userContext, string reportContextId, string fieldName, string dataSourceRegistrationId, string dataSourceName)
        {
            return Invoke("AddColumnAndDataSourceToReport", s => s.AddColumnAndDataSourceToReport(userContext, reportContextId, fieldName, dataSourceRegistrationId, dataSourceName));
        }

        public void AddColumnsToReport(AbstractUserContext userContext, string reportContextId, ReportFieldInfo[] fields)
        {
            Invoke("AddColumnsToReport", s => s.AddColumnsToReport(userContext, reportContextId, fields));
        }

        public string AddCalculatedColumnByTypeToReport(AbstractUserContext userContext, string reportContextId, string calculatedColumnTypeName)
        {
            return Invoke("AddCalculatedColumnByTypeToReport", s => s.AddCalculatedColumnByTypeToReport(userContext, reportContextId, calculatedColumnTypeName));
        }

        public void ReplaceDateColumn(AbstractUserContext userContext, string reportContextId, string sourceColumnId, string calculatedColumnTypeName)
        {
            Invoke("ReplaceDateColumn", s => s.ReplaceDateColumn(userContext, reportContextId, sourceColumnId, calculatedColumnTypeName));
        }

        public void RemoveColumnByColumnContextId(AbstractUserContext userContext, string reportContextId, string columnContextId)
        {
            Invoke("RemoveColumnByColumnContextId", s => s.RemoveColumnByColumnContextId(userContext, reportContextId, columnContextId));
        }

        public void UpdateColumnTitle(AbstractUserContext userContext, string reportContextId, string columnContextId, string title)
        {
            Invoke("UpdateColumnTitle", s => s.UpdateColumnTitle(userContext, reportContextId, columnContextId, title));
        }

        public void UpdateColumnWidth(AbstractUserContext userContext, string reportContextId, string columnId, double width)
        {
            Invoke("UpdateColumnWidth", s => s.UpdateColumnWidth(userContext, reportContextId, columnId, width));
        }

        public void UpdateColumnsVisisbleOrder(AbstractUserContext userContext, string reportContextId, string[] columnIds)
        {
            Invoke("UpdateColumnsVisisbleOrder", s => s.UpdateColumnsVisisbleOrder(userContext, reportContextId, columnIds));
        }

        public void UpdateGroupedColumns(AbstractUserContext userContext, string reportContextId, string[] columns)
        {
            Invoke("UpdateGroupedColumns", s => s.UpdateGroupedColumns(userContext, reportContextId, columns));
        }

        public void SetColumnSorting(AbstractUserContext userContext, string reportContextId, string columnContextId, SortOrder sortOrder)
        {
            Invoke("SetColumnSorting", s => s.SetColumnSorting(userContext, reportContextId, columnContextId, sortOrder));
        }

        public void SetPrimarySorting(AbstractUserContext userContext, string reportContextId, string columnContextId)
        {
            Invoke("SetPrimarySorting", s => s.SetPrimarySorting(userContext, reportContextId, columnContextId));
        }

        public void SetReportSorting(AbstractUserContext userContext, string reportContextId, string orderByField, SortOrder sortOrder)
        {
            Invoke("SetReportSorting", s => s.SetReportSorting(userContext, reportContextId, orderByField, sortOrder));
        }

        public string GetInlineMergeFieldData(AbstractUserContext userContext, string columnContextId)
        {
            return Invoke("GetInlineMergeFieldData", s => s.GetInlineMergeFieldData(userContext, columnContextId));
        }

        public void SetReportCellSummaryTemplate(AbstractUserContext userContext, string reportContextId, TableTemplate template)
        {
            Invoke("SetReportCellSummaryTemplate", s => s.SetReportCellSummaryTemplate(userContext, reportContextId, template));
        }

        public ReportCells ComputeCellTemplateOutput(AbstractUserContext userContext, string reportContextId, int? limitRows)
        {
            return Invoke("ComputeCellTemplateOutput", s => s.ComputeCellTemplateOutput(userContext, reportContextId, limitRows));
        }

        public Output ComputeMatrix(AbstractUserContext userContext, string reportContextId, int? limitRows)
        {
            return Invoke("ComputeMatrix", s => s.ComputeMatrix(userContext, reportContextId, limitRows));
        }

        public void RemoveChart(AbstractUserContext userContext, string reportContextId, string chartContextId)
        {
            Invoke("RemoveChart", s => s.RemoveChart(userContext, reportContextId, chartContextId));
        }

        public void UpdateReportViews(AbstractUserContext userContext, string reportContextId, ReportClientData data)
        {
            Invoke("UpdateReportViews", s => s.UpdateReportViews(userContext, reportContextId, data));
        }

        public void UpdateClientData(AbstractUserContext userContext, string reportContextId, ReportClientData data)
        {
            Invoke("UpdateClientData", s => s.UpdateClientData(userContext, reportContextId, data));
        }

        public string SaveReportProperties(AbstractUserContext userContext, string reportContextId, ReportPropertyData properties)
        {
            return Invoke("SaveReportProperties", s => s.SaveReportProperties(userContext, reportContextId, properties));
        }

        public void SaveReport(AbstractUserContext userContext, string reportContextId)
        {
            Invoke("SaveReport", s => s.SaveReport(userContext, reportContextId));
        }

        public void SaveReportWithPreview(AbstractUserContext userContext, string reportContextId, byte[] preview, byte[] thumbnail)
        {
            Invoke("SaveReportWithPreview", s => s.SaveReportWithPreview(userContext, reportContextId, preview, thumbnail));
        }

        public MatrixDefinition GetMatrixDefinition(AbstractUserContext userContext, string reportContextId)
        {
            return Invoke("GetMatrixDefinition", s => s.GetMatrixDefinition(userContext, reportContextId));
        }

        public void UpdateMatrixDefinition(AbstractUserContext userContext, string reportContextId, MatrixDefinition matrixDefinition)
        {
            Invoke("UpdateMatrixDefinition", s => s.UpdateMatrixDefinition(userContext, reportContextId, matrixDefinition));
        }

        public void SetMatrixTotal(AbstractUserContext userContext, string reportContextId, bool forRow, bool enabled)
        {
            Invoke("SetMatrixTotal", s => s.SetMatrixTotal(userContext, reportContextId, forRow, enabled));
        }

        public void SetDimensionTotal(AbstractUserContext userContext, string reportContextId, string dimensionId, bool enabled)
        {
            Invoke("SetDimensionTotal", s => s.SetDimensionTotal(userContext, reportContextId, dimensionId, enabled));
        }

        public void SetDimensionPercentage(AbstractUserContext userContext, string reportContextId, string dimensionId, bool enabled)
        {
            Invoke("SetDimensionPercentage", s => s.SetDimensionPercentage(userContext, reportContextId, dimensionId, enabled));
        }

        public string AddMatrixRowDimension(AbstractUserContext userContext, string reportContextId, string dimensionTypeName)
        {
            return Invoke("AddMatrixRowDimension", s => s.AddMatrixRowDimension(userContext, reportContextId, dimensionTypeName));
        }

        public string AddMatrixColumnDimension(AbstractUserContext userContext, string reportContextId, string dimensionTypeName)
        {
            return Invoke("AddMatrixColumnDimension", s => s.AddMatrixColumnDimension(userContext, reportContextId, dimensionTypeName));
        }

        public string AddMatrixChildElement(AbstractUserContext userContext, string reportContextId, string parentId)
        {
            return Invoke("AddMatrixChildElement", s => s.AddMatrixChildElement(userContext, reportContextId, parentId));
        }

        public bool MoveMatrixElement(AbstractUserContext userContext, string reportContextId, string elementId, bool up)
        {
            return Invoke("MoveMatrixElement", s => s.MoveMatrixElement(userContext, reportContextId, elementId, up));
        }

        public bool RemoveMatrixElement(AbstractUserContext userContext, string reportContextId, string elementId)
        {
            return Invoke("RemoveMatrixElement", s => s.RemoveMatrixElement(userContext, reportContextId, elementId));
        }

        public ViewReportResultData GetMatrixIntersectionData(AbstractUserContext userContext, string reportContextId, IntersectionData intersection, int? limitRows)
        {
            return Invoke("GetMatrixIntersectionData", s => s.GetMatrixIntersectionData(userContext, reportContextId, intersection, limitRows));
        }
    }
}

