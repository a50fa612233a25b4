/*
 * Builds the URLs that subclasses use to run a flow, either by flow ID or by alias.
 */
namespace Welnotec.Host.Actions.Handlers
{
    public abstract class BaseRunFlowUrlActionHandler : BaseActionHandler
    {
        /// <summary>
        /// Adds editingContext as a second query parameter only when it is non-empty; for example,
        /// flowId "abc" with context "e1" gives "FlowRun.aspx?flowId=abc&amp;editingContext=e1".
        /// </summary>
        protected static string GetRunFlowByFlowIdRelativeUrl(string flowId, string editingContext)
        {
            if (string.IsNullOrEmpty(editingContext))
                return "FlowRun.aspx?flowId=" + flowId;
            else
                return string.Format("FlowRun.aspx?flowId={0}&editingContext={1}", flowId, editingContext);
        }

        protected static string GetRunFlowByAliasRelativeUrl(string alias, string editingContext)
        {
            if (string.IsNullOrEmpty(editingContext))
                return PortalHelper.MakePortalBaseUrl("Flows/" + alias);
            else
                return PortalHelper.MakePortalBaseUrl(string.Format("Flows/{0}?editingContext={1}", alias, editingContext));
        }

        /// <summary>
        /// Makes the same choice as above, but the path is "sl/?FlowId=..." and the result goes
        /// through PortalHelper.MakePortalBaseUrl, as the alias form does.
        /// </summary>
        protected static string GetRunFlowByFlowIdAbsoluteUrl(string flowId, string editingContext)
        {
            string relativePath = string.Empty;
            if (string.IsNullOrEmpty(editingContext))
                relativePath = string.Format("sl/?FlowId={0}", flowId);
            else
                relativePath = string.Format("sl/?FlowId={0}&editingContext={1}", flowId, editingContext);

            return PortalHelper.MakePortalBaseUrl(relativePath);
        }
    }
}
