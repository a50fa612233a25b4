/*
 * Pairs one action with the array of entities it applies to; the constructor stores both
 * references as given, without checks.
 */
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.Utilities.Messaging;

namespace NorbeTix.UI.Actions
{
    internal class MultipleActionInfo
    {
        public BaseActionType Action { get; set; }
        public EntityActionInfo[] Entities { get; set; }

        public MultipleActionInfo(BaseActionType action, EntityActionInfo[] entities)
        {
            Action = action;
            Entities = entities;
        }
    }
}
