/*
 * Connects a report designer to the hints service. GetHints sends the designer's report context id
 * to the hints service client. ShowHint passes a hint to the handler for its type, and sends any
 * other kind to the designer's shared hints. The designer is held only through a weak reference,
 * so each method first checks that it still exists and returns null or false if it has been
 * collected.
 */
using DecisionsFramework.Design.Hints.Report;
using System;

namespace Welnotec.Designers.Reports.Hints
{
    /// <summary>
    /// The Hints Handler that connects the ReportsDesigner objects
    /// back to the ReportsDesigner object
    /// </summary>
    public class ReportDesignerHintsHandler : NorbeTix.UI.LocalServices.IHintsHandler
    {
        /// <summary>
        /// Weak so that this handler does not keep the designer in memory; it is set once in the
        /// constructor and is never reassigned.
        /// </summary>
        private WeakReference designerReference = null;

        public ReportDesignerHintsHandler(ReportDesigner designer)
        {
            if (designer == null) throw new ArgumentNullException("designer");
            designerReference = new WeakReference(designer);
        }

        public DecisionsFramework.Design.Hints.HintsSearchResult GetHints()
        {
            // IsAlive can turn false right after it is read, so the result of Target is still
            // tested for null on the next line.
            ReportDesigner reportDesigner = designerReference.IsAlive ? designerReference.Target as ReportDesigner : null;
            if (reportDesigner == null) return null;

            DecisionsFramework.Design.Hints.HintsServiceClient hintsService = new DecisionsFramework.Design.Hints.HintsServiceClient();
            // The request carries a single data pair named "context" whose value holds only the
            // designer's report context id.
            DecisionsFramework.Design.Hints.HintsSearchResult result = hintsService.GetHints(NorbeTix.UI.SilverServices.Context, new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair()
            {
                Name = "context",
                OutputValue = new ReportDesignerHintContext()
                {
                    ReportContextId = reportDesigner.ReportContextId
                }
            });
            return result;
        }


        public bool ShowHint(DecisionsFramework.Design.Hints.AbstractHintData hint)
        {
            // Is the reference stale or nonexistent?
            ReportDesigner reportDesigner = designerReference.IsAlive ? designerReference.Target as ReportDesigner : null;
            if (reportDesigner == null) return false;

            // Only the first type that matches is handled, and that handler's result is returned.
            AddColumnHintData addColumnHint = hint as AddColumnHintData;
            if (addColumnHint != null) return AddColumnHintHandler.Handle(reportDesigner, addColumnHint);

            AddViewHintData addViewHint = hint as AddViewHintData;
            if (addViewHint != null) return AddViewHintHandler.Handle(reportDesigner, addViewHint);

            ColumnHeaderHintData columnHeaderHint = hint as ColumnHeaderHintData;
            if (columnHeaderHint != null) return ColumnHeaderHintHandler.Handle(reportDesigner, columnHeaderHint);

            // Shared hints
            return reportDesigner.ShowSharedHint(hint);
        }
    }
}
