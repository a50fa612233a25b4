/*
 * Opens a ViewRelationsDialog for a ViewRelationsAction. Execute returns right after showing it
 * and makes no completion call itself.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Relations;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Host.Actions.UI;
using System;

namespace Welnotec.Host.Actions.Handlers
{
    public sealed class ViewRelationsActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType rawAction, string entityId, string entityTypeName, string folderId)
        {
            var action = rawAction as ViewRelationsAction;
            // The as-cast gives null both for a missing action and for any other action type, so
            // this one check rejects both.
            if (action == null) throw new ArgumentException("Action was null or not a ViewRelationsAction.", "rawAction");

            var viewer = new ViewRelationsDialog(action);
            viewer.Show();
        }
    }
}
