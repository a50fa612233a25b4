/*
 * Declares the entry points that open designers, previews and data browsers for forms, pages,
 * reports, flows and rules. Designers are addressed by element id, while some previews instead
 * take serialized bytes with a registration id and a window title. Pages can be presented into a
 * caller's ContentControl with DataPair parameters. Flows can run either with a callback that
 * receives the execution state instruction or with input data. Other members report that a surface
 * changed at runtime, edit a report table template through a callback that takes a flag and the
 * template, and build a mini-wizard step for adding a report column.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Workers;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.Design.Page.Layouts;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Utilities;

namespace NorbeTix.UI.LocalServices
{
    public interface IDesignerService
    {
        void ShowFormDesigner(string formId);
        void ShowFormBackgroundDesigner(string formBackgroundId);
        void ShowPageDesigner(string folderId, string pageId);
        void ShowReportDesigner(string reportId);
        void ShowReportPreview(string folderId, string reportId, params DataPair[] parameters);
        void ShowFlowDesigner(string flowId);
        /// <summary>
        /// The method returns nothing, so the outcome reaches the caller only through the callback.
        /// </summary>
        void RunFlow(string flowId, Action<FlowExecutionStateInstruction> callback);
        /// <summary>
        /// Runs the flow with the data as its inputs.
        /// </summary>
        void RunFlowWithData(string flowId, DataPair[] data);
        void ShowRuleDesigner(string ruleId);
        void ShowFormPreview(string formId);
        void ShowFormPreview(byte[] formData, string registrationId, string windowTitle);
        void ShowPagePreview(byte[] pageData, string registrationId, string windowTitle);
        void PresentPage(ContentControl holder, string folderId, SilverlightPortalPage page, params DataPair[] parameters);
        /// <summary>
        /// This overload matches the one above but adds an explicit sendNotification flag.
        /// </summary>
        void PresentPage(ContentControl holder, string folderId, SilverlightPortalPage page, bool sendNotification, params DataPair[] parameters);

        void SurfaceUpdatedAtRuntime(Core.ISilverSurface surface);
        void SurfaceUpdatedAtRuntime(UIElement element);
        void EditTableTemplate(DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.TableTemplate template, DecisionsFramework.Design.Report.Service.Comunication.ReportFieldInfo[] fields, string title, Action<bool, DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.TableTemplate> confirmEditorHandler);

        /// <summary>
        /// There are three overloads: untyped columns and rows with group names, a report's view
        /// result, or typed report columns and rows with groups, sorts and subtotal definitions.
        /// </summary>
        void BrowseData(object[] columns, System.Collections.IEnumerable data, string[] groupBy, string title);
        void BrowseData(DecisionsFramework.Design.Report.Service.Comunication.ViewReportResultData viewResultData, string title);
        void BrowseData(string title, DecisionsFramework.Design.Report.Service.Comunication.ReportColumnInfo[] columns, IEnumerable<DecisionsFramework.Design.Report.Service.Comunication.ReportRow> rows, string[] groups, string[] sorts, DecisionsFramework.Design.Report.SubcalcFields.SubCalcFieldDefinition[] subTotals);

        void ShowPageData(ContentControl pageHolder, string folderId, string pageId);
        void ShowPrintDialog(string folderId, string pageId);
        /// <summary>
        /// Takes the background worker that shows messages and errors while the template page is
        /// turned into an ExportElement.
        /// </summary>
        ExportElement PringPageTemplate(IBackgroundWorker worker, Export.PrintExportContext context, string folderId, string templatePageId);


        /// <summary>
        /// For each column, the handler receives a string and a flag.
        /// </summary>
        Controls.MiniWizard.IMiniWizardStep BuildQuickAddColumnWizardSetp(string reportContextId, Action<string, bool> addColumnHandler);
    }

}
