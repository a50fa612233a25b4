/*
 * Runs a folder flow and passes it an array of folder ids under the name "folderIds". The
 * single-entity Execute wraps the one entity id in a one-element array. The multi-entity Execute
 * collects the EntityID of each selected item. Both forward the action's FlowId and
 * TestForFlowInputs to the same positional-data helper, so the flow always gets an array.
 */
using System;
using System.Linq;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder.FolderUserActions;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Host.Actions.Handlers
{
    public class RunFolderFlowGroupActionHandler : BaseActionHandler, IMultipleActionHandler
    {
        public override void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (!(action is RunFolderFlowGroupAction))
                throw new ArgumentException("action must be RunFolderFlowGroupAction");

            RunFolderFlowGroupAction view = (RunFolderFlowGroupAction)action;
            // Even one entity is sent as an array, so the flow input keeps the same shape as in
            // the multi-entity overload.
            string[] actionIds = new string[] { entityID };

            string id = view.FlowId;

            // MUST send back as folderIds
            DataPair[] dataPairs = new DataPair[]
            {
                new DataPair(){ Name="folderIds", OutputValue=actionIds }
            };

            ShowDesignersHelper.ShowRunFlowWithPositionalData(id, dataPairs, view.TestForFlowInputs);
        }

        public void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, DecisionsFramework.Utilities.Messaging.EntityActionInfo[] actionIds, string folderID)
        {
            // A null or empty selection is rejected before the action type is checked.
            if (actionIds == null || actionIds.Length == 0)
                throw new ArgumentException("actionIds");
            if (!(action is RunFolderFlowGroupAction))
                throw new ArgumentException("action must be RunFolderFlowGroupAction");

            RunFolderFlowGroupAction view = (RunFolderFlowGroupAction)action;
            // Order and duplicates are kept as given. For example, three selected items with ids
            // a, b and a give the array [a, b, a].
            string[] actionIdArray = actionIds.Select(a => a.EntityID).ToArray();

            // MUST send back as folderIds
            DataPair[] dataPairs = new DataPair[]
            {
                new DataPair(){ Name="folderIds", OutputValue=actionIdArray }
            };

            ShowDesignersHelper.ShowRunFlowWithPositionalData(view.FlowId, dataPairs, view.TestForFlowInputs);
        }
    }
}
