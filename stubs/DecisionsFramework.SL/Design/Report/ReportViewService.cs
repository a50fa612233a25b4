// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the contract of the
// server's ReportViewService (the operations the report viewer, matrix, chart and report tree parts call)
// with its client, which reaches the implementation registered with ServiceClientFactory (no server here),
// and the few data classes only these operations use.
using System;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Design.Report.Matrix
{
    /// <summary>A kind of matrix dimension the server offers for a field type.</summary>
    public partial class AbstractDimension
    {
        public string Name { get; set; }
    }
}

namespace DecisionsFramework.Design.Report
{
    public partial class CounterChartInfoBase
    {
        /// <summary>Id of the report whose total is the historical value (HistoricalValueMode.Provide).</summary>
        public string HistoricalValueSource { get; set; }
    }
}

namespace DecisionsFramework.Design.Report.Service.Comunication
{
    /// <summary>What the user may do with a report context.</summary>
    public class ReportViewInfo
    {
        public bool CanEditReport { get; set; }
        public bool HasColumns { get; set; }
        public bool HasMatrix { get; set; }
        public bool HasCharts { get; set; }
        public string[] ChartNames { get; set; }
        public bool HasBlurbSummary { get; set; }
        public bool HasTextSummary { get; set; }
        public bool ShowCellsTemplate { get; set; }
        public bool HasCalendar { get; set; }
    }
}

namespace DecisionsFramework.Design.Report.Service
{
    using DecisionsFramework.Design.Report.Service.Comunication;

    public interface IReportViewServiceContract
    {
        ReportViewContext BuildReportViewInfo(AbstractUserContext userContext, string reportId, string folderId, string contextId, string snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType);
        ReportViewContext BuildMatrixViewInfo(AbstractUserContext userContext, string reportId, string folderId, string contextId, string snapshotName, ReportViewConfiguration configuration);
        ReportViewContext UpdateReportViewInfo(AbstractUserContext userContext, string contextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType);
        ReportViewContext RefreshReportData(AbstractUserContext userContext, string contextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType);
        ReportViewResult LoadReportData(AbstractUserContext userContext, string contextId, int pageIndex, ReportTextOutputType textOutputType);
        ReportViewResult LoadReportRawData(AbstractUserContext userContext, string reportId, string folderId);
        ReportViewContext LoadReportIntersectionData(AbstractUserContext userContext, string contextId, int pageIndex, ReportTextOutputType textOutputType, IntersectionData intersection, bool useMatrix);
        ReportViewContext LoadReportTileData(AbstractUserContext userContext, string contextId, int pageIndex, ReportTextOutputType textOutputType, string tileId, string tileName);
        ReportViewContext DrillCalendar(AbstractUserContext userContext, string contextId, DateTime dateStart, DateTime dateEnd, ReportTextOutputType textOutputType);
        ReportViewResult GetTileData(AbstractUserContext userContext, string contextId, string tileId, string tileName);
        ReportViewResult GetReportViewMatrixIntersectionData(AbstractUserContext userContext, string contextId, IntersectionData intersection);
        ReportViewResult GetReportViewAggregationIntersectionData(AbstractUserContext userContext, string contextId, IntersectionData intersection);
        ReportTextOutput[] GetReportTextOutput(AbstractUserContext userContext, string reportId, string folderId, ReportTextOutputType textOutputType);
        ReportSummary GetReportSummary(AbstractUserContext userContext, string folderId, string reportId, string historicalValueSource);
        ReportSummary GetReportSummaryBySnapshot(AbstractUserContext userContext, string folderId, string reportId, DateTime? from, DateTime? to);
        ReportViewInfo UpdateReportViewContextUserAccess(AbstractUserContext userContext, string contextId);
        ReportViewInfo GetReportViewInfo(AbstractUserContext userContext, string reportId);
        void ReleaseReportContext(AbstractUserContext userContext, string contextId);
        void DiscardChanges(AbstractUserContext userContext, string contextId);
        void SaveReport(AbstractUserContext userContext, string contextId, ReportViewConfiguration configuration);
        ReportViewContext SaveReportAs(AbstractUserContext userContext, string contextId, string name, ReportViewConfiguration configuration, bool shared);
        void AddReportToFavorites(AbstractUserContext userContext, string reportId);
        void RemoveReportFromFavorites(AbstractUserContext userContext, string reportId);
        string BuildRuntimeEditContext(AbstractUserContext userContext, string contextId);
        string AddColumn(AbstractUserContext userContext, string contextId, string fieldName, bool isCalculatedColumn);
        string EditColumn(AbstractUserContext userContext, string contextId, string columnId);
        void DeleteColumn(AbstractUserContext userContext, string contextId, string columnId);
        void RunRowFlowHandler(AbstractUserContext userContext, string contextId, string flowId, int rowId);
        void RunSelectedRowFlowHandler(AbstractUserContext userContext, string contextId, string flowId, ReportRow row);
        FlowExecutionStateInstruction RunReportFlowLink(AbstractUserContext userContext, string contextId, string flowId, int rowId, bool showUI);
        FileData ProcessReportContextForOutput(AbstractUserContext userContext, string contextId, string flowId);
        ReportForTree[] GetReportsForTree(AbstractUserContext userContext, string defaultReportId, string defaultFolderId, string currentFolderId, bool includeFolderDefaultReports, bool includeFavorites, bool includeSnapshots, DateTime? from, DateTime? to, string folderId);
        ReportForTree[] GetReportsWithMatrixForTree(AbstractUserContext userContext, string defaultReportId, string defaultFolderId, string currentFolderId, bool includeFolderDefaultReports, bool includeFavorites, bool includeSnapshots, DateTime? from, DateTime? to);
        ChartSourceForTree[] BuildChartsSourcesFromReports(AbstractUserContext userContext, string defaultFolderId, string currentFolderId, bool includeFavorites);
        ChartSourceForTree[] BuildChartsSourcesFromMatrices(AbstractUserContext userContext, string defaultFolderId, string currentFolderId, bool includeFavorites);
        ChartSourceForTree[] BuildChartsSourcesFromReport(AbstractUserContext userContext, string reportId, bool useMatrix);
        ReportFieldInfo[] GetFields(AbstractUserContext userContext, string contextId);
        AbstractDimension[] GetDimensionsForType(AbstractUserContext userContext, string fullTypeName);
        void CreateMatrixDimension(AbstractUserContext userContext, string contextId, string dimensionTypeName, string field, bool isRow);
        string CreateAndEditMatrixDimension(AbstractUserContext userContext, string contextId, string dimensionTypeName, string field, bool isRow);
        void ShowMatrixDimensionByName(AbstractUserContext userContext, string contextId, string dimensionId, string name, bool isRow);
        void HideMatrixDimensionByName(AbstractUserContext userContext, string contextId, string dimensionId, string name, bool isRow);
        TableTemplate LoadTableTemplate(AbstractUserContext userContext, string contextId, bool isSummaryTemplate);
        void UpdateTableTemplate(AbstractUserContext userContext, string contextId, TableTemplate template, bool isSummaryTemplate);
    }

    public partial class ReportViewServiceClient : ServiceClientBase<IReportViewServiceContract>
    {
        public ReportViewContext BuildReportViewInfo(AbstractUserContext userContext, string reportId, string folderId, string contextId, string snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
        { return Invoke("BuildReportViewInfo", s => s.BuildReportViewInfo(userContext, reportId, folderId, contextId, snapshotName, configuration, pageIndex, textOutputType)); }

        public ReportViewContext BuildMatrixViewInfo(AbstractUserContext userContext, string reportId, string folderId, string contextId, string snapshotName, ReportViewConfiguration configuration)
        { return Invoke("BuildMatrixViewInfo", s => s.BuildMatrixViewInfo(userContext, reportId, folderId, contextId, snapshotName, configuration)); }

        public ReportViewContext UpdateReportViewInfo(AbstractUserContext userContext, string contextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
        { return Invoke("UpdateReportViewInfo", s => s.UpdateReportViewInfo(userContext, contextId, configuration, pageIndex, textOutputType)); }

        public ReportViewContext RefreshReportData(AbstractUserContext userContext, string contextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
        { return Invoke("RefreshReportData", s => s.RefreshReportData(userContext, contextId, configuration, pageIndex, textOutputType)); }

        public ReportViewResult LoadReportData(AbstractUserContext userContext, string contextId, int pageIndex, ReportTextOutputType textOutputType)
        { return Invoke("LoadReportData", s => s.LoadReportData(userContext, contextId, pageIndex, textOutputType)); }

        public ReportViewResult LoadReportRawData(AbstractUserContext userContext, string reportId, string folderId)
        { return Invoke("LoadReportRawData", s => s.LoadReportRawData(userContext, reportId, folderId)); }

        public ReportViewContext LoadReportIntersectionData(AbstractUserContext userContext, string contextId, int pageIndex, ReportTextOutputType textOutputType, IntersectionData intersection, bool useMatrix)
        { return Invoke("LoadReportIntersectionData", s => s.LoadReportIntersectionData(userContext, contextId, pageIndex, textOutputType, intersection, useMatrix)); }

        public ReportViewContext LoadReportTileData(AbstractUserContext userContext, string contextId, int pageIndex, ReportTextOutputType textOutputType, string tileId, string tileName)
        { return Invoke("LoadReportTileData", s => s.LoadReportTileData(userContext, contextId, pageIndex, textOutputType, tileId, tileName)); }

        public ReportViewContext DrillCalendar(AbstractUserContext userContext, string contextId, DateTime dateStart, DateTime dateEnd, ReportTextOutputType textOutputType)
        { return Invoke("DrillCalendar", s => s.DrillCalendar(userContext, contextId, dateStart, dateEnd, textOutputType)); }

        public ReportViewResult GetTileData(AbstractUserContext userContext, string contextId, string tileId, string tileName)
        { return Invoke("GetTileData", s => s.GetTileData(userContext, contextId, tileId, tileName)); }

        public ReportViewResult GetReportViewMatrixIntersectionData(AbstractUserContext userContext, string contextId, IntersectionData intersection)
        { return Invoke("GetReportViewMatrixIntersectionData", s => s.GetReportViewMatrixIntersectionData(userContext, contextId, intersection)); }

        public ReportViewResult GetReportViewAggregationIntersectionData(AbstractUserContext userContext, string contextId, IntersectionData intersection)
        { return Invoke("GetReportViewAggregationIntersectionData", s => s.GetReportViewAggregationIntersectionData(userContext, contextId, intersection)); }

        public ReportTextOutput[] GetReportTextOutput(AbstractUserContext userContext, string reportId, string folderId, ReportTextOutputType textOutputType)
        { return Invoke("GetReportTextOutput", s => s.GetReportTextOutput(userContext, reportId, folderId, textOutputType)); }

        public ReportSummary GetReportSummary(AbstractUserContext userContext, string folderId, string reportId, string historicalValueSource)
        { return Invoke("GetReportSummary", s => s.GetReportSummary(userContext, folderId, reportId, historicalValueSource)); }

        public ReportSummary GetReportSummaryBySnapshot(AbstractUserContext userContext, string folderId, string reportId, DateTime? from, DateTime? to)
        { return Invoke("GetReportSummaryBySnapshot", s => s.GetReportSummaryBySnapshot(userContext, folderId, reportId, from, to)); }

        public ReportViewInfo UpdateReportViewContextUserAccess(AbstractUserContext userContext, string contextId)
        { return Invoke("UpdateReportViewContextUserAccess", s => s.UpdateReportViewContextUserAccess(userContext, contextId)); }

        public ReportViewInfo GetReportViewInfo(AbstractUserContext userContext, string reportId)
        { return Invoke("GetReportViewInfo", s => s.GetReportViewInfo(userContext, reportId)); }

        public void ReleaseReportContext(AbstractUserContext userContext, string contextId)
        { Invoke("ReleaseReportContext", s => s.ReleaseReportContext(userContext, contextId)); }

        public void DiscardChanges(AbstractUserContext userContext, string contextId)
        { Invoke("DiscardChanges", s => s.DiscardChanges(userContext, contextId)); }

        public void SaveReport(AbstractUserContext userContext, string contextId, ReportViewConfiguration configuration)
        { Invoke("SaveReport", s => s.SaveReport(userContext, contextId, configuration)); }

        public ReportViewContext SaveReportAs(AbstractUserContext userContext, string contextId, string name, ReportViewConfiguration configuration, bool shared)
        { return Invoke("SaveReportAs", s => s.SaveReportAs(userContext, contextId, name, configuration, shared)); }

        public void AddReportToFavorites(AbstractUserContext userContext, string reportId)
        { Invoke("AddReportToFavorites", s => s.AddReportToFavorites(userContext, reportId)); }

        public void RemoveReportFromFavorites(AbstractUserContext userContext, string reportId)
        { Invoke("RemoveReportFromFavorites", s => s.RemoveReportFromFavorites(userContext, reportId)); }

        public string BuildRuntimeEditContext(AbstractUserContext userContext, string contextId)
        { return Invoke("BuildRuntimeEditContext", s => s.BuildRuntimeEditContext(userContext, contextId)); }

        public string AddColumn(AbstractUserContext userContext, string contextId, string fieldName, bool isCalculatedColumn)
        { return Invoke("AddColumn", s => s.AddColumn(userContext, contextId, fieldName, isCalculatedColumn)); }

        public string EditColumn(AbstractUserContext userContext, string contextId, string columnId)
        { return Invoke("EditColumn", s => s.EditColumn(userContext, contextId, columnId)); }

        public void DeleteColumn(AbstractUserContext userContext, string contextId, string columnId)
        { Invoke("DeleteColumn", s => s.DeleteColumn(userContext, contextId, columnId)); }

        public void RunRowFlowHandler(AbstractUserContext userContext, string contextId, string flowId, int rowId)
        { Invoke("RunRowFlowHandler", s => s.RunRowFlowHandler(userContext, contextId, flowId, rowId)); }

        public void RunSelectedRowFlowHandler(AbstractUserContext userContext, string contextId, string flowId, ReportRow row)
        { Invoke("RunSelectedRowFlowHandler", s => s.RunSelectedRowFlowHandler(userContext, contextId, flowId, row)); }

        public FlowExecutionStateInstruction RunReportFlowLink(AbstractUserContext userContext, string contextId, string flowId, int rowId, bool showUI)
        { return Invoke("RunReportFlowLink", s => s.RunReportFlowLink(userContext, contextId, flowId, rowId, showUI)); }

        public FileData ProcessReportContextForOutput(AbstractUserContext userContext, string contextId, string flowId)
        { return Invoke("ProcessReportContextForOutput", s => s.ProcessReportContextForOutput(userContext, contextId, flowId)); }

        public ReportForTree[] GetReportsForTree(AbstractUserContext userContext, string defaultReportId, string defaultFolderId, string currentFolderId, bool includeFolderDefaultReports, bool includeFavorites, bool includeSnapshots, DateTime? from, DateTime? to, string folderId)
        { return Invoke("GetReportsForTree", s => s.GetReportsForTree(userContext, defaultReportId, defaultFolderId, currentFolderId, includeFolderDefaultReports, includeFavorites, includeSnapshots, from, to, folderId)); }

        public ReportForTree[] GetReportsWithMatrixForTree(AbstractUserContext userContext, string defaultReportId, string defaultFolderId, string currentFolderId, bool includeFolderDefaultReports, bool includeFavorites, bool includeSnapshots, DateTime? from, DateTime? to)
        { return Invoke("GetReportsWithMatrixForTree", s => s.GetReportsWithMatrixForTree(userContext, defaultReportId, defaultFolderId, currentFolderId, includeFolderDefaultReports, includeFavorites, includeSnapshots, from, to)); }

        public ChartSourceForTree[] BuildChartsSourcesFromReports(AbstractUserContext userContext, string defaultFolderId, string currentFolderId, bool includeFavorites)
        { return Invoke("BuildChartsSourcesFromReports", s => s.BuildChartsSourcesFromReports(userContext, defaultFolderId, currentFolderId, includeFavorites)); }

        public ChartSourceForTree[] BuildChartsSourcesFromMatrices(AbstractUserContext userContext, string defaultFolderId, string currentFolderId, bool includeFavorites)
        { return Invoke("BuildChartsSourcesFromMatrices", s => s.BuildChartsSourcesFromMatrices(userContext, defaultFolderId, currentFolderId, includeFavorites)); }

        public ChartSourceForTree[] BuildChartsSourcesFromReport(AbstractUserContext userContext, string reportId, bool useMatrix)
        { return Invoke("BuildChartsSourcesFromReport", s => s.BuildChartsSourcesFromReport(userContext, reportId, useMatrix)); }

        public ReportFieldInfo[] GetFields(AbstractUserContext userContext, string contextId)
        { return Invoke("GetFields", s => s.GetFields(userContext, contextId)); }

        public AbstractDimension[] GetDimensionsForType(AbstractUserContext userContext, string fullTypeName)
        { return Invoke("GetDimensionsForType", s => s.GetDimensionsForType(userContext, fullTypeName)); }

        public void CreateMatrixDimension(AbstractUserContext userContext, string contextId, string dimensionTypeName, string field, bool isRow)
        { Invoke("CreateMatrixDimension", s => s.CreateMatrixDimension(userContext, contextId, dimensionTypeName, field, isRow)); }

        public string CreateAndEditMatrixDimension(AbstractUserContext userContext, string contextId, string dimensionTypeName, string field, bool isRow)
        { return Invoke("CreateAndEditMatrixDimension", s => s.CreateAndEditMatrixDimension(userContext, contextId, dimensionTypeName, field, isRow)); }

        public void ShowMatrixDimensionByName(AbstractUserContext userContext, string contextId, string dimensionId, string name, bool isRow)
        { Invoke("ShowMatrixDimensionByName", s => s.ShowMatrixDimensionByName(userContext, contextId, dimensionId, name, isRow)); }

        public void HideMatrixDimensionByName(AbstractUserContext userContext, string contextId, string dimensionId, string name, bool isRow)
        { Invoke("HideMatrixDimensionByName", s => s.HideMatrixDimensionByName(userContext, contextId, dimensionId, name, isRow)); }

        public TableTemplate LoadTableTemplate(AbstractUserContext userContext, string contextId, bool isSummaryTemplate)
        { return Invoke("LoadTableTemplate", s => s.LoadTableTemplate(userContext, contextId, isSummaryTemplate)); }

        public void UpdateTableTemplate(AbstractUserContext userContext, string contextId, TableTemplate template, bool isSummaryTemplate)
        { Invoke("UpdateTableTemplate", s => s.UpdateTableTemplate(userContext, contextId, template, isSummaryTemplate)); }
    }
}
