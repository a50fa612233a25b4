using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.ServiceLayer.Actions;

namespace NorbeTix.UI.Actions
{
    public static partial class ActionHelper
    {
        /// <summary>
        /// The headers of the actions the server offers for an entity (a blocking service call):
        /// of the given action types (all when null), with the global actions added when
        /// includeGlobalActions, only the default grid actions when defaultGridActionsOnly, and
        /// without the actions whose unique names are excluded.
        /// </summary>
        public static ActionHeader[] LoadActionHeaders(string entityId, string entityTypeName, bool includeGlobalActions, EntityActionType[] actionTypes, bool defaultGridActionsOnly, string[] excludedActionNames)
        {
            EntityActionType[] types = actionTypes ?? new EntityActionType[1];
            List<ActionHeader> headers = new List<ActionHeader>(
                SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, types, entityTypeName, entityId) ?? new ActionHeader[0]);
            if (includeGlobalActions)
                headers.AddRange(SilverServices.CommonActionService.GetGlobalActionHeaders(SilverServices.Context, types) ?? new ActionHeader[0]);
            IEnumerable<ActionHeader> result = headers.Where(h => h != null);
            if (defaultGridActionsOnly)
                result = result.Where(h => h.IsDefaultGridAction);
            if (excludedActionNames != null && excludedActionNames.Length > 0)
                result = result.Where(h => !excludedActionNames.Contains(h.ActionUniqueName));
            return result.ToArray();
        }
    }
}
