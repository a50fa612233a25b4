/*
 * Runs the folder flow named by FlowId and passes the acted-on entity's id as its single
 * positional input. TestForFlowInputs is forwarded to the helper unchanged.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder.FolderUserActions;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Host.Actions.Handlers
{
    public class RunFolderFlowActionHandler : BaseActionHandler
    {
        public override void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (!(action is RunFolderFlowAction))
                throw new ArgumentException("action must be RunFolderFlowAction");

            RunFolderFlowAction view = (RunFolderFlowAction)action;
            // The flow to run comes from FlowId on the action, not from ElementId as in the other
            // run-flow handlers.
            string id = view.FlowId;

            // MUST send back as folderId
            DataPair[] dataPairs = new DataPair[]
            {
                new DataPair(){ Name="folderId", OutputValue=entityID }
            };

            // The entityID, not the folderID parameter, is what the flow receives as folderId.
            ShowDesignersHelper.ShowRunFlowWithPositionalData(id, dataPairs, view.TestForFlowInputs);
        }
    }
}
