/*
 * Object editor that asks the reporting service to replace a date column with a calculated column.
 * It uses the source column id and the calculated column type name from its editor information.
 * Initialize keeps that information, and Execute performs the call for the report context of the
 * active ReportDesigner, signalling completion on every path.
 */
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core;

namespace Welnotec.Designers.Reports.ObjectEditors
{
    public class ReplaceDateColumnEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        private DecisionsFramework.Design.Report.ReplaceDateColumnEditorInformation info = null;

        public override void Initialize(NorbeTix.UI.Contexts.ISilverContext context, IContextProvider provider, EditorInformation information)
        {
            base.Initialize(context, provider, information);
            // The as-cast leaves info null for any other EditorInformation type; Execute then
            // skips the service call but still completes.
            this.info = information as DecisionsFramework.Design.Report.ReplaceDateColumnEditorInformation;
        }


        public void Execute(NorbeTix.UI.Contexts.ISilverContext context)
        {
            // Without a ReportDesigner there is no report context id to send, so the editor
            // completes at once.
            ReportDesigner designer = context as ReportDesigner;

            if(designer == null)
            {
                OnCompleted();
                return;
            }

            DecisionsFramework.SL.SilverDispatcher.StartSafeThread<string>(delegate (string contextId)
                {
                    try
                    {
                        if(info == null)
                            return;
                        NorbeTix.UI.SilverServices.ReportingService.ReplaceDateColumn(NorbeTix.UI.SilverServices.Context, contextId, info.SourceColumnId, info.CalculatedColumnTypeName);
                        NorbeTix.UI.Core.ClientEventsHandler.GetNow();
                    }
                    finally
                    {
                        // Placed in finally so completion is signalled even when info is null or
                        // either call throws.
                        OnCompleted();
                    }
                }, designer.ReportContextId);
        }
    }
}
