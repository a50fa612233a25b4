/*
 * Builds the ActionMessage describing an executed action and its target entities, and converts
 * EntityActionInfo records into EntityAction objects. The single-entity overloads wrap their
 * arguments and delegate to the array-based ones.
 */
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System.Collections.Generic;

namespace NorbeTix.UI.Actions
{
    public static class ActionMessageUtils
    {
        /// <summary>
        /// Argument order matters here: folderID becomes the folder of the one entity, and that
        /// entity's action id is left null.
        /// </summary>
        public static ActionMessage BuildActionMessage(BaseActionType action, AbstractUserContext user, string entityClassName, string entityID, string folderID)
        {
            return BuildActionMessage(action, user, new[] { BuildEntityActionInfo(folderID, entityClassName, entityID, null) }, folderID);
        }

        /// <summary>
        /// A null entities array becomes an empty array, so Entities on the message is never null.
        /// </summary>
        public static ActionMessage BuildActionMessage(BaseActionType action, AbstractUserContext user, EntityActionInfo[] entities, string folderID)
        {
            return new ActionMessage
            {
                FolderID = folderID,
                RefreshScope = action.RefreshScope,
                ActionName = action.Name,
                ActionTypeName = action.GetType().FullName,
                RequiresLeaseCheck = action.RequiresLeaseCheck,
                ActionUniqueName = action.ActionUniqueName,
                Entities = entities ?? new EntityActionInfo[0]
            };
        }


        /// <summary>
        /// Same as the four-argument overload with a null folder id.
        /// </summary>
        public static EntityActionInfo BuildEntityActionInfo(string entityClassName, string entityID, string actionID)
        {
            return BuildEntityActionInfo(null, entityClassName, entityID, actionID);
        }

        public static EntityActionInfo BuildEntityActionInfo(string folderId, string entityClassName, string entityID, string actionID)
        {
            return new EntityActionInfo
            {
                FolderID = folderId,
                EntityClassName = entityClassName,
                EntityID = entityID,
                ActionID = actionID
            };
        }

        /// <summary>
        /// Extension method that copies each info field by field, ActionID becoming
        /// ActionUniqueName; order is kept, and a null array yields an empty result.
        /// </summary>
        public static EntityAction[] GetEntityActions(this EntityActionInfo[] array)
        {
            var actions = new List<EntityAction>();

            foreach (var entity in array ?? new EntityActionInfo[0])
            {
                actions.Add(new EntityAction
                {
                    ActionUniqueName = entity.ActionID,
                    EntityId = entity.EntityID,
                    EntityTypeName = entity.EntityClassName,
                    EntityFolderId = entity.FolderID
                });
            }
            return actions.ToArray();
        }
    }
}
