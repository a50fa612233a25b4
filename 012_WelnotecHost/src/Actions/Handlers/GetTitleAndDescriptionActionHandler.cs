/*
 * Shows a resizable, maximizable OK/Cancel dialog for editing a title and description. The dialog
 * is seeded from the action's current answer and its text type, label and not-empty flags. On OK
 * the edited pair goes to a single-entity or multi-entity service call, which runs off the UI
 * thread before completion is reported on the UI thread. Only an OK result invokes the callback. A
 * null answer, title or description is replaced with an empty value first, so the editor never
 * receives nulls.
 */
using System;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Actions;
using Welnotec.Host.Actions.UI;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI.Actions;
using System.Windows.Controls;
using System.Windows;
using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers
{
    public class GetTitleAndDescriptionActionHandler : BaseActionHandler, IMultipleActionHandler
    {
        /// <summary>
        /// Passed to SetupDialog as the window identifier, together with the 400 by 300 size.
        /// </summary>
        private const string WINDOW_ID = "GetTitleAndDescription";

        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<TitleAndDescription> callback)
        {
            GetTitleAndDescriptionAction act = (GetTitleAndDescriptionAction)action;
            OKCancelDialog dialog = new OKCancelDialog();
            GetTitleAndDescriptionControl editor = new GetTitleAndDescriptionControl();

            // Stretch alignment on the editor, its layout root and the description box lets them
            // fill the dialog as it is resized or maximized. Auto scrollbars appear on the
            // description only when its text overflows.
            editor.VerticalContentAlignment = VerticalAlignment.Stretch;
            editor.VerticalAlignment = VerticalAlignment.Stretch;
            editor.HorizontalAlignment = HorizontalAlignment.Stretch;
            editor.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            editor.tbDescription.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            editor.tbDescription.VerticalContentAlignment = VerticalAlignment.Stretch;
            editor.tbDescription.VerticalAlignment = VerticalAlignment.Stretch;
            editor.tbDescription.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            editor.tbDescription.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            editor.tbDescription.HorizontalAlignment = HorizontalAlignment.Stretch;
            // NaN is the auto-size value for Width and Height. It replaces any fixed size, so the
            // stretched elements follow the dialog's size.
            editor.Width = double.NaN;
            editor.Height = double.NaN;
            editor.tbDescription.Width = double.NaN;
            editor.tbDescription.Height = double.NaN;
            editor.LayoutRoot.Width = double.NaN;
            editor.LayoutRoot.Height = double.NaN;
            editor.LayoutRoot.VerticalAlignment = VerticalAlignment.Stretch;

            // tad refers to the action's own CurrentAnswer object, so the null-to-empty
            // replacements below change that object in place. Only a null answer gets a fresh
            // instance. For example, a null CurrentAnswer yields a new object with Title "" and
            // Description "".
            TitleAndDescription tad = act.CurrentAnswer;
            TextType textType = act.TextType;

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

            // Resizing and maximizing are the reason the stretch and auto-size settings above
            // matter.
            dialog.CanResize = true;
            dialog.CanMaximize = true;

            editor.Setup(
                tad,
                textType,
                act.EnsureTitleNotEmpty,
                act.EnsureDescriptionNotEmpty,
                act.Label
                );

            dialog.SetupDialog(
                act.Title,
                null,
                editor,
                WINDOW_ID,
                new Size(400d,300d)
                );

            // Only DialogResult true invokes the callback. A false or null result leaves the
            // handler without a service call.
            dialog.Closed += (a, b) =>
            {
                if (dialog.DialogResult == true)
                {
                    // The answer is read from the editor when the dialog closes, not when it was
                    // set up.
                    TitleAndDescription titleDescriptionAnswser = editor.GetAnswer();
                    callback(titleDescriptionAnswser);
                }
            };

            dialog.Show();
        }

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            Execute(userContext, action, folderID, (TitleAndDescription data) =>
                SilverInvoker.SafeExecuteAsync(() =>
                    {
                        // Runs off the UI thread through SafeExecuteAsync. OnExecutionCompleted is
                        // then marshalled back to the UI thread.
                        CommonActionService.ProcessTitleAndDescriptionAction(userContext, action.ActionUniqueName, entityID, data);
                        SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
                    }));
        }

        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            Execute(userContext, action, folderID, (TitleAndDescription data) =>
                SilverInvoker.SafeExecuteAsync(() =>
                    {
                        // One call applies the same title and description to all entity actions
                        // built from actionIds.
                        CommonActionService.ProcessMultiTitleAndDescriptionAction(userContext, ActionMessageUtils.GetEntityActions(actionIds), data);
                        SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
                    }));
        }
    }
}
