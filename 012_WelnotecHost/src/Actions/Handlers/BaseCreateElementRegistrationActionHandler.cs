/*
 * Creates a new element registration from a create action. Execute checks its inputs, records the
 * action and the target folder, and opens a CreateElementDialog, passing ProcessInvoker as a
 * callback. ProcessInvoker refuses to run on the UI thread. It creates the registration through
 * the configuration service, hands the new ID to the subclass's OnCreated, and then sends
 * OnExecutionCompleted through SilverDispatcher.Send. Subclasses supply the element type through
 * the constructor and may override CreateElementRegistration.
 */
using System;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.SL;
using Welnotec.Controls;
using static NorbeTix.UI.SilverServices;
using SilverServices = NorbeTix.UI.SilverServices;

namespace Welnotec.Host.Actions.Handlers
{
    public abstract class BaseCreateElementRegistrationActionHandler<T> : BaseActionHandler where T : CreateElementAction
    {
        /// <summary>
        /// Execute sets these fields and the later ProcessInvoker callback reads them, so a second
        /// Execute on the same instance overwrites them first.
        /// </summary>
        private ElementType elementType;
        private string subElementType;
        private string folderId;
        protected T action;

        public BaseCreateElementRegistrationActionHandler(ElementType elementType, string subElementType = "")
        {
            this.elementType = elementType;
            this.subElementType = subElementType;
        }

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null)
            {
                throw new ArgumentNullException("entityTypeName");
            }
            if (string.IsNullOrEmpty(entityID))
            {
                throw new ArgumentNullException("entityID");
            }
            if (!(action is T))
            {
                throw new ArgumentException(string.Format("action must be a {0}.", typeof(T).Name));
            }

            T createAction = (T)action;
            this.action = createAction;
            // A blank or whitespace FolderId falls back to the entity ID; for example, FolderId "
            // " with entityID "f1" gives folder "f1".
            folderId = string.IsNullOrWhiteSpace(createAction.FolderId) ? entityID : createAction.FolderId;

            string behaviorType = null;
            // Only a CreateElementWithBehaviorAction supplies a behavior type to the dialog; for
            // any other action it stays null.
            if (createAction is CreateElementWithBehaviorAction)
            {
                behaviorType = ((CreateElementWithBehaviorAction)(CreateElementAction)createAction).BehaviorType;
            }

            CreateElementDialog dlg = new CreateElementDialog(folderId, this.elementType, ProcessInvoker, createAction.PreselectedTemplateId, behaviorType, this.subElementType, createAction.BaseName) { WindowTitle = createAction.CreateDialogTitle };
            dlg.Show();
        }

        private bool ProcessInvoker(string contextId)
        {
            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method cannot be called on the UI thread.");

            // Returns false only when creation or OnCreated throws, after showing the error in a
            // popup. The completion notice is sent on both paths.
            bool success = true;
            try
            {
                string id = CreateElementRegistration(contextId);
                OnCreated(id, folderId);
            }
            catch (Exception e)
            {
                SilverErrorPopup.ShowException("Create " + this.elementType, string.Format("Error while creating Element {0}: {1}", this.elementType, e.Message), e);
                success = false;
            }

            SilverDispatcher.Send(OnExecutionCompleted);
            return success;
        }

        protected abstract void OnCreated(string elementId, string folderId);

        protected ElementContextInfo GetElementContextInfo(string contextId)
        {
            return ConfigSerivce.GetElementInfoFromContext(SilverServices.Context, contextId);
        }
        protected virtual string CreateElementRegistration(string contextId)
        {
            return ConfigSerivce.CreateElementRegistrationFromContext(SilverServices.Context, contextId);
        }
    }
}
