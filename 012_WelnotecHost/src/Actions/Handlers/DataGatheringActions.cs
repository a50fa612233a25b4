/*
 * Five dialog-driven action handlers share one shape, one handler each for an int, a decimal, a
 * nullable decimal, a date/time and a time span answer. Each setup override fills its dialog from
 * the action's title, label and current answer. Each accept override reads the dialog's answer and
 * sends it to CommonActionService in a background call, either for several entities at once or for
 * a single one. It then hands OnExecutionCompleted back to the UI thread. The overloads that take
 * one entity ID wrap it in a one-element EntityActionInfo array and delegate, so every path meets
 * the same array-based code.
 */
using NorbeTix.UI.Actions;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Actions.Formatting;
using DecisionsFramework.ServiceLayer.Services.Accounts.Permission;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Core.Helpers;
using Welnotec.Host.Actions.UI;
using System.Windows;

namespace Welnotec.Host.Actions.Handlers
{
    /// <summary>
    /// Int handler; unlike the other four handlers here, it can pass a minimum and a maximum to its
    /// dialog.
    /// </summary>
    public class GetIntActionHandler : BasicGetDataMultipleActionHandler<GetIntAction, GetIntActionDialog>
    {
        /// <summary>
        /// Chooses between the unbounded and the bounded dialog setup from the action's range.
        /// </summary>
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetIntActionDialog dialog, GetIntAction action)
        {
            // Both bounds at zero is read as no range given: MinValue 0 with MaxValue 0 takes the
            // three-argument setup, while MinValue 0 with MaxValue 10 takes the bounded one. A
            // range of exactly 0 to 0 therefore cannot be requested.
            if (action.MinValue == 0 && action.MaxValue == 0)
            {
                dialog.SetupDialog(action.Title, action.Label, action.CurrentAnswer);
            }
            else
            {
                // Any non-zero bound sends both values, so a range such as -5 to 0 still reaches
                // the dialog as a range.
                dialog.SetupDialog(action.Title, action.Label, action.CurrentAnswer, action.MinValue, action.MaxValue);
            }
        }

        /// <summary>
        /// Sends the entered integer to the service and signals completion; the size of the entity
        /// array decides which service method runs.
        /// </summary>
        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetIntActionDialog dialog, GetIntAction action)
        {
            // The answer is read here, before the background delegate, so the dialog is touched
            // only on the calling thread and the value is fixed before the service call starts.
            var answer = dialog.GetAnswer();

            // Entity count picks the branch below: two or more go through the batch call and
            // exactly one through the single call. An empty array makes no service call at all,
            // yet completion is still signalled.
            SilverInvoker.SafeExecuteAsync(() =>
            {
                // Call action with decoded action id
                if (entities.Length > 1)
                {
                    // GetEntityActions turns the whole array into the batch form, so one call
                    // carries the same answer for every entity.
                    CommonActionService.ProcessMultiIntAction(userContext, ActionMessageUtils.GetEntityActions(entities), answer);
                }
                else if (entities.Length == 1)
                {
                    // The single-entity call takes the action ID and entity ID straight from the
                    // only element.
                    CommonActionService.ProcessIntAction(userContext, entities[0].ActionID, entities[0].EntityID, answer);
                }

                // Return control to engine on UI thread
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            });
        }

        /// <summary>
        /// Single-ID entry point: it builds an EntityActionInfo from the ID and the action's unique
        /// name, with null as the first argument, and reuses the array overload, so setup is
        /// identical for one entity.
        /// </summary>
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetIntActionDialog dialog, DecisionsFramework.ServiceLayer.Actions.Common.GetIntAction action)
        {
            BeforeShowDialog(userContext, new EntityActionInfo[] { ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName) }, dialog, action);
        }

        /// <summary>
        /// Wraps the ID the same way, so an accepted answer for one entity always reaches the
        /// entities.Length == 1 branch.
        /// </summary>
        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetIntActionDialog dialog, DecisionsFramework.ServiceLayer.Actions.Common.GetIntAction action)
        {
            AfterAcceptDialog(userContext, new EntityActionInfo[] { ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName) }, dialog, action);
        }
    }

    /// <summary>
    /// Prompts the user for a decimal value and then calls an action on an entity (or list of entities)
    /// </summary>
    public class GetDecimalActionHandler : BasicGetDataMultipleActionHandler<GetDecimalAction, GetDecimalActionDialog>
    {
        /// <summary>
        /// No bounds exist for decimals; the dialog gets only the title, label and current answer.
        /// </summary>
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetDecimalActionDialog dialog, GetDecimalAction action)
        {
            dialog.SetupDialog(action.Title, action.Label, action.CurrentAnswer);
        }

        /// <summary>
        /// Same flow as the int handler with a decimal answer: read it first, then use the batch
        /// call for two or more entities and the single call for one. No service call is made for
        /// none, and completion always follows.
        /// </summary>
        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetDecimalActionDialog dialog, GetDecimalAction action)
        {
            // Captured outside the async delegate so the dialog is not read from the background
            // call.
            var answer = dialog.GetAnswer();

            SilverInvoker.SafeExecuteAsync(() =>
            {
                // Call action with decoded action id
                if (entities.Length > 1)
                {
                    CommonActionService.ProcessMultiDecimalAction(userContext, ActionMessageUtils.GetEntityActions(entities), answer);
                }
                else if (entities.Length == 1)
                {
                    CommonActionService.ProcessDecimalAction(userContext, entities[0].ActionID, entities[0].EntityID, answer);
                }

                // Return control to engine on UI thread
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            });
        }

        /// <summary>
        /// Wraps the single ID in a one-element array and reuses the array overload.
        /// </summary>
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetDecimalActionDialog dialog, DecisionsFramework.ServiceLayer.Actions.Common.GetDecimalAction action)
        {
            BeforeShowDialog(userContext, new EntityActionInfo[] { ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName) }, dialog, action);
        }

        /// <summary>
        /// The one-element array sends the accepted answer down the single-entity service call.
        /// </summary>
        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetDecimalActionDialog dialog, DecisionsFramework.ServiceLayer.Actions.Common.GetDecimalAction action)
        {
            AfterAcceptDialog(userContext, new EntityActionInfo[] { ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName) }, dialog, action);
        }
    }


    /// <summary>
    /// Same pattern as the decimal handler, routed to the NullableDecimal service methods.
    /// </summary>
    public class GetNullableDecimalActionHandler : BasicGetDataMultipleActionHandler<GetNullableDecimalAction, GetNullableDecimalActionDialog>
    {
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetNullableDecimalActionDialog dialog, GetNullableDecimalAction action)
        {
            dialog.SetupDialog(action.Title, action.Label, action.CurrentAnswer);
        }

        /// <summary>
        /// Reads the answer, then calls the multi or the single NullableDecimal service method
        /// according to entity count; an empty array skips the call but still completes.
        /// </summary>
        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetNullableDecimalActionDialog dialog, GetNullableDecimalAction action)
        {
            var answer = dialog.GetAnswer();

            SilverInvoker.SafeExecuteAsync(() =>
            {
                // Call action with decoded action id
                if (entities.Length > 1)
                {
                    CommonActionService.ProcessMultiNullableDecimalAction(userContext, ActionMessageUtils.GetEntityActions(entities), answer);
                }
                else if (entities.Length == 1)
                {
                    CommonActionService.ProcessNullableDecimalAction(userContext, entities[0].ActionID, entities[0].EntityID, answer);
                }

                // Return control to engine on UI thread
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            });
        }

        /// <summary>
        /// Delegates with a one-element array built from the ID and the action's unique name.
        /// </summary>
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetNullableDecimalActionDialog dialog, DecisionsFramework.ServiceLayer.Actions.Common.GetNullableDecimalAction action)
        {
            BeforeShowDialog(userContext, new EntityActionInfo[] { ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName) }, dialog, action);
        }

        /// <summary>
        /// Single ID becomes a one-element array, so the single-entity branch runs.
        /// </summary>
        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetNullableDecimalActionDialog dialog, DecisionsFramework.ServiceLayer.Actions.Common.GetNullableDecimalAction action)
        {
            AfterAcceptDialog(userContext, new EntityActionInfo[] { ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName) }, dialog, action);
        }
    }


    /// <summary>
    /// Prompts the user for a date/time value and then calls an action on an entity (or list of entities)
    /// </summary>
    public class GetDateTimeActionHandler : BasicGetDataMultipleActionHandler<GetDateTimeAction, GetDateTimeActionDialog>
    {
        /// <summary>
        /// Fills the date/time dialog from the action's title, label and current answer.
        /// </summary>
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetDateTimeActionDialog dialog, GetDateTimeAction action)
        {
            dialog.SetupDialog(action.Title, action.Label, action.CurrentAnswer);
        }

        /// <summary>
        /// The date/time answer follows the shared path: it is read on the calling thread and sent
        /// to the batch or single DateTime service method in the background, then completion runs
        /// on the UI thread.
        /// </summary>
        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetDateTimeActionDialog dialog, GetDateTimeAction action)
        {
            var answer = dialog.GetAnswer();

            SilverInvoker.SafeExecuteAsync(() =>
            {
                // Call action with decoded action id
                if (entities.Length > 1)
                {
                    // Every selected entity receives the same date/time value.
                    CommonActionService.ProcessMultiDateTimeAction(userContext, ActionMessageUtils.GetEntityActions(entities), answer);
                }
                else if (entities.Length == 1)
                {
                    CommonActionService.ProcessDateTimeAction(userContext, entities[0].ActionID, entities[0].EntityID, answer);
                }

                // Return control to engine on UI thread
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            });
        }

        /// <summary>
        /// Delegates with a one-element array built from the ID and the action's unique name.
        /// </summary>
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetDateTimeActionDialog dialog, DecisionsFramework.ServiceLayer.Actions.Common.GetDateTimeAction action)
        {
            BeforeShowDialog(userContext, new EntityActionInfo[] { ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName) }, dialog, action);
        }

        /// <summary>
        /// Single ID becomes a one-element array, so the single-entity branch runs.
        /// </summary>
        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetDateTimeActionDialog dialog, DecisionsFramework.ServiceLayer.Actions.Common.GetDateTimeAction action)
        {
            AfterAcceptDialog(userContext, new EntityActionInfo[] { ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName) }, dialog, action);
        }
    }

    /// <summary>
    /// Prompts the user for a time span value and then calls an action on an entity (or list of entities)
    /// </summary>
    public class GetTimeSpanActionHandler : BasicGetDataMultipleActionHandler<GetTimeSpanAction, GetTimeSpanActionDialog>
    {
        /// <summary>
        /// Only the title, label and current answer are passed; no bounds are given for time spans.
        /// </summary>
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetTimeSpanActionDialog dialog, GetTimeSpanAction action)
        {
            dialog.SetupDialog(action.Title, action.Label, action.CurrentAnswer);
        }

        /// <summary>
        /// Shared accept flow, routed to the Timespan service methods.
        /// </summary>
        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetTimeSpanActionDialog dialog, GetTimeSpanAction action)
        {
            var answer = dialog.GetAnswer();

            SilverInvoker.SafeExecuteAsync(() =>
            {
                // Call action with decoded action id
                if (entities.Length > 1)
                {
                    // Batch call, used for two or more entities with one shared time span.
                    CommonActionService.ProcessMultiTimespanAction(userContext, ActionMessageUtils.GetEntityActions(entities), answer);
                }
                else if (entities.Length == 1)
                {
                    CommonActionService.ProcessTimespanAction(userContext, entities[0].ActionID, entities[0].EntityID, answer);
                }

                // Return control to engine on UI thread
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            });
        }

        /// <summary>
        /// Delegates with a one-element array built from the ID and the action's unique name.
        /// </summary>
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetTimeSpanActionDialog dialog, DecisionsFramework.ServiceLayer.Actions.Common.GetTimeSpanAction action)
        {
            BeforeShowDialog(userContext, new EntityActionInfo[] { ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName) }, dialog, action);
        }

        /// <summary>
        /// Single ID becomes a one-element array, so the single-entity branch runs.
        /// </summary>
        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetTimeSpanActionDialog dialog, DecisionsFramework.ServiceLayer.Actions.Common.GetTimeSpanAction action)
        {
            AfterAcceptDialog(userContext, new EntityActionInfo[] { ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName) }, dialog, action);
        }
    }
}
