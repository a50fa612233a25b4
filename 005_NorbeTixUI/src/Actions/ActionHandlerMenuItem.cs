/*
 * Context menu entry that runs a server-defined action when clicked, either against one entity or
 * against several entities as a group. The constructor used decides which ActionHelper path
 * Clicked takes, and the action's name becomes the label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Core;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Security;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.SL;

namespace NorbeTix.UI.Actions
{
    public class ActionHandlerMenuItem : ContextMenuItem
    {
        public ActionHandlerMenuItem()
        {
        }

        /// <summary>
        /// Shared by both entity constructors; assigning Label goes through the base setter and
        /// raises PropertyChanged for it.
        /// </summary>
        ActionHandlerMenuItem(BaseActionType action) : base()
        {
            this.Action = action;
            this.Label = action.Name;
        }

        public ActionHandlerMenuItem(EntityActionInfo entity, BaseActionType action) : this(action)
        {
            this.GroupActions = false;
            this.Entities = new EntityActionInfo[] { entity };
        }

        /// <summary>
        /// GroupActions is true only here, so Clicked hands the whole array to the multiple-entity
        /// path.
        /// </summary>
        public ActionHandlerMenuItem(EntityActionInfo[] entities, BaseActionType action) : this(action)
        {
            this.GroupActions = true;
            this.Entities = entities;
        }

        public BaseActionType Action { get; private set; }
        public EntityActionInfo[] Entities { get; private set; }
        public bool GroupActions { get; private set; }

        /// <summary>
        /// Replaces the base Clicked without calling it, so handlers added to the Click event do
        /// not run for this item; both branches pass a null folder id and call the BaseActionType
        /// overloads.
        /// </summary>
        protected override void Clicked()
        {
            if (GroupActions)
            {
                ActionHelper.ExecuteMultipleCommand(this.Action, SilverServices.Context, this.Entities, null);
            }
            else
            {
                ActionHelper.ExecuteCommand(this.Action, SilverServices.Context, this.Entities[0].EntityClassName, this.Entities[0].EntityID, null);
            }
        }
    }
}
