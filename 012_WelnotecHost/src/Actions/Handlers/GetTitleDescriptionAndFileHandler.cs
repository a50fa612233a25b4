/*
 * Collects a title, description and file for one or several entities. Each Execute overload stores
 * the action in a field and fetches the existing file off the UI thread into the file field. It
 * then dispatches ExecuteUI with the list of entities. ExecuteUI reads both fields, so they must
 * be set before it runs. On OK, ExecuteUI starts a thread that picks the multi-entity or
 * single-entity service call by entity count and then reports completion on the UI thread.
 */
using DecisionsFramework;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Actions.Interfaces;
using static NorbeTix.UI.SilverServices;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using Welnotec.Core.Helpers;
using Welnotec.Host.Actions.UI;
using System;

namespace Welnotec.Host.Actions.Handlers
{
    public class GetTitleDescriptionAndFileHandler : BaseActionHandler, IMultipleActionHandler
    {
        /// <summary>
        /// Static, so every handler instance logs through the same instance.
        /// </summary>
        private static Log log = new Log("GetTitleDescriptionAndFileActionHandler");
        /// <summary>
        /// Set by the background fetch in Execute and read by ExecuteUI. It stays null until the
        /// fetch returns.
        /// </summary>
        private FileData file = null;
        private GetTitleDescriptionAndFileAction getTitleDescriptionAndFileAction = null;

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            getTitleDescriptionAndFileAction = (GetTitleDescriptionAndFileAction)action;

            // load file
            SilverInvoker.SafeExecuteAsync(() =>
            {
                this.file = CommonActionService.FetchTitleDescriptionAndFileActionFile(userContext, getTitleDescriptionAndFileAction.ActionUniqueName, entityID);
                // The single entity is wrapped in a one-element array, so ExecuteUI takes its
                // entities.Length == 1 branch.
                SilverDispatcher.Send(ExecuteUI, userContext, new EntityActionInfo[] { ActionMessageUtils.BuildEntityActionInfo(folderID, entityTypeName, entityID, action.ActionUniqueName) });
            });
        }

        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            getTitleDescriptionAndFileAction = (GetTitleDescriptionAndFileAction)action;

            SilverInvoker.SafeExecuteAsync(() =>
            {
                // The pre-filled file comes from the first entity only. An empty actionIds array
                // throws IndexOutOfRangeException here.
                this.file = CommonActionService.FetchTitleDescriptionAndFileActionFile(userContext, getTitleDescriptionAndFileAction.ActionUniqueName, actionIds[0].EntityID);
                SilverDispatcher.Send(ExecuteUI, userContext, actionIds);
            });
        }

        private void ExecuteUI(AbstractUserContext userContext, EntityActionInfo[] entities)
        {
            GetTitleDescriptionAndFileDialog dialog = new GetTitleDescriptionAndFileDialog();

            dialog.CanResize = true;

            // As in the other handlers, nulls are replaced on the action's CurrentAnswer object
            // itself, not on a copy.
            TitleAndDescription tad = getTitleDescriptionAndFileAction.CurrentAnswer;
            TextType textType = getTitleDescriptionAndFileAction.TextType;

            if (tad == null)
            {
                tad = new TitleAndDescription();
            }
            if (tad.Title == null)
            {
                tad.Title = "";
            }
            if (tad.Description == null)
            {
                tad.Description = "";
            }

            dialog.SetupDialog(
                getTitleDescriptionAndFileAction.Title,
                getTitleDescriptionAndFileAction.Label,
                tad,
                this.file,
                textType,
                getTitleDescriptionAndFileAction.EnsureTitleNotEmpty,
                getTitleDescriptionAndFileAction.EnsureDescriptionNotEmpty,
                getTitleDescriptionAndFileAction.EnsureFileNotEmpty
                );

            dialog.Closed += (a, b) =>
            {
                // DialogResult is a nullable bool. A null result is treated like Cancel and goes
                // to the else branch.
                if (dialog.DialogResult != null && dialog.DialogResult.Value)
                {
                    try
                    {
                        // The arguments are evaluated on the UI thread before StartThread runs.
                        // The dialog's answer is therefore read while the dialog is still
                        // reachable, and the lambda receives it as tdf.
                        SilverDispatcher.StartThread(
                            (TitleDescriptionAndFile tdf, string aId) =>
                            {
                                // Two or more entities take the batch call. Exactly one takes the
                                // single call with that entity's own ActionID and EntityID. Zero
                                // entities call no service, but completion is still reported
                                // below.
                                if (entities.Length > 1)
                                {
                                    CommonActionService.ProcessMultiTitleDescriptionAndFileAction(userContext, ActionMessageUtils.GetEntityActions(entities), tdf);
                                }
                                else if (entities.Length == 1)
                                {
                                    try
                                    {
                                        CommonActionService.ProcessTitleDescriptionAndFileAction(userContext, entities[0].ActionID, entities[0].EntityID, tdf);
                                    }
                                    catch (Exception e)
                                    {
                                        // Only the single-entity save has its exception caught
                                        // here. The failure is shown as a message and completion
                                        // still follows.
                                        MessageDialog.Show("File Not Saved", e.Message, MessageDialogButton.OK, MessageDialogIcon.GenericInformation, (sender, args) => { });
                                    }
                                }

                                // Reached after either branch, so OnExecutionCompleted runs on the
                                // UI thread once per confirmed dialog.
                                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
                            }, dialog.GetTitleDescriptionAndFile(), getTitleDescriptionAndFileAction.ActionUniqueName);
                    }
                    catch (Exception e)
                    {
                        // This catch covers exceptions raised on this thread while reading the
                        // dialog's answer or starting the worker thread.
                        if (log.IsErrorEnabled)
                            log.LogError(null, e, "error invoking callback operation(s)");
                        SilverErrorPopup popup = new SilverErrorPopup();
                        popup.Title = "Error";
                        popup.Description = "GetTitleDescriptionAndFileAction Exception";
                        // The popup shows the exception message, a newline, then the stack trace.
                        popup.Content = string.Format("{0}\n{1}", e.Message, e.StackTrace);
                        popup.HasCloseButton = true;
                        popup.Show();
                    }
                }
                else
                    OnExecutionCompleted();
            };

            // A 200 by 200 layout size is reported before the dialog is shown.
            OnLayoutResized(200, 200);

            dialog.Show();
        }
    }
}
