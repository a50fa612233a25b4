/*
 * Opens the platform's data-structure editor from a dynamic data grid and applies the result back
 * to that grid. Execute searches for an edit action in a background call. InvokeAction registers a
 * listener on the "UpdateTypeBus" notification bus and runs the action. OnAddEditDataStructure
 * loads the type named in the notification, and SetGridType updates the grid, then removes the
 * listener and signals completion. The listener ID is held in a field between these steps.
 */
using DecisionsFramework.Design.DataStructure;
using System;
using System.ComponentModel.Composition;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.DataGrid;
using DecisionsFramework;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Core;
using Welnotec.Core.Helpers;

namespace Welnotec.Components.Editors
{
    public class DefinedTypeEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        /// <summary>
        /// Set by InvokeAction and read by UnSubscribeClientBus; it stays null if no action was
        /// found, and then no listener is removed.
        /// </summary>
        string listenerID;

        public void Execute(ISilverContext context)
        {
            BaseActionType[] actions;
            SilverDynamicDataGrid grid = (SilverDynamicDataGrid)((ReflectionContextProvider)ContextProvider).Target;

            string entityID = "DATA STRUCTURES FOLDER";
            string entityTypeName = typeof(Folder).FullName;
            string searchActionText = "Defined Data Structure";

            // Edit mode applies only when the editor name lacks "Add" and the grid already holds a
            // defined type; the action is then searched on that type's definition instead of the
            // folder. SetGridType repeats this same test.
            if (!EditorInformation.Name.Contains("Add") && grid.Type != null && grid.Type is DecisionsDefinedType)
            {
                entityID = (grid.Type as DecisionsDefinedType).DefinitionId;
                entityTypeName = typeof(DefinedDataStructure).FullName;
                searchActionText = "Edit Defined Data Structure";
            }

            SilverInvoker.SafeExecuteAsync(() =>
            {
                actions = SilverServices.FolderService.SearchForActionsForAnyEntity(SilverServices.Context, new EntityActionType[] { EntityActionType.Edit }, entityTypeName, entityID, new string[] { searchActionText });

                // The search result is passed to InvokeAction through SilverDispatcher, together
                // with the entity ID and type name chosen above.
                SilverDispatcher.Send<BaseActionType[], string, string>(InvokeAction, actions, entityID, entityTypeName);
            });
        }

        private void InvokeAction(BaseActionType[] actions, string entityID, string entityTypeName)
        {
            if (actions != null && actions.Length > 0)
            {
                BaseActionType action = actions[0];

                // The listener is added before the command runs so that a notification raised by
                // the action is not missed. Only the first action found is used; with none, no
                // listener is added and nothing further happens.
                listenerID = NotificationBusRepository.GetBus("UpdateTypeBus").AddListener<string>(OnAddEditDataStructure, MessageThreadOption.Background);

                ActionHelper.ExecuteCommand(action, SilverServices.Context, entityTypeName, entityID, "DATA STRUCTURES FOLDER");
            }
        }

        private void OnAddEditDataStructure(string obj)
        {
            DecisionsType type;

            SilverInvoker.SafeExecuteAsync(() =>
            {
                // The notification payload is used as the full name of the type to fetch.
                type = SilverServices.DataStructureService.GetDecisionsTypeByFullName(SilverServices.Context, obj);

                SilverDispatcher.Send<DecisionsType>(SetGridType, type);
            });
        }

        private void SetGridType(DecisionsType obj)
        {
            SilverDynamicDataGrid grid = (SilverDynamicDataGrid)((ReflectionContextProvider)ContextProvider).Target;

            if (!EditorInformation.Name.Contains("Add") && grid.Type != null && grid.Type is DecisionsDefinedType)
            {
                // In edit mode the grid keeps its current type and only refreshes its display
                // fields, so the looked-up type is not applied.
                grid.SetDisplayFields();
            }
            else
            {
                grid.Type = obj;
            }

            UnSubscribeClientBus();
        }

        private void UnSubscribeClientBus()
        {
            if (!string.IsNullOrEmpty(listenerID))
                NotificationBusRepository.GetBus("UpdateTypeBus").RemoveListener(listenerID);

            OnCompleted();
        }
    }
}
