/*
 * Lets the user pick a hosting account and sends the chosen id to the server's select-entity
 * action. Execute builds picker settings from the action and wraps them in a
 * HostingAccountPickerModel, whose type list is fixed to Account. The model lazily creates one
 * HostingAccountDataLoader, and its root node holds a HostingAccountTreeModel that shows no
 * folders and lists the root folder's accounts as pickable top-level nodes. The loader gets those
 * accounts from InstanceService.GetContractAccounts both when it fetches the root folder and when
 * it searches. The close handler forwards the picked id only when the dialog result is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Actions;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Utilities;
using Welnotec.Controls;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Dialogs;
using Welnotec.Core.Helpers;


namespace Welnotec.Host.Actions.Handlers
{
    public class SelectHostingAccountActionHandler : BaseActionHandler
    {
        private Action<string> callBackAction;
        private EntityPickerDialog pickerDialog;
        private SelectHostingAccountAction selectEntityAction;

        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<string> callback)
        {
            this.callBackAction = callback;

            this.selectEntityAction = (SelectHostingAccountAction)action;

            {
                // Unlike the other select handlers, no preselected entity id is passed here.
                var set = new EntityPickerSettings()
                {
                    Title = selectEntityAction.Title ?? action.Name,
                    CurrentFolderId = folderID,
                    RootFolderId = selectEntityAction.RootFolderID,
                    ShowFolders = selectEntityAction.ShowFolders,
                    ExpandFolders = selectEntityAction.ExpandFolders,
                    Actions = selectEntityAction.Actions,
                    EntityVisibility = selectEntityAction.EntityVisibility,
                    FolderVisibility = selectEntityAction.FolderVisibility,
                };
                var model = new HostingAccountPickerModel(selectEntityAction.Filters, set);
                // The dialog is built from the model, so this picker's tree and search come from
                // the hosting-account classes below instead of the default ones.
                this.pickerDialog = new EntityPickerDialog(model, false);


                pickerDialog.Closed += this.OnEntityPickerDialogClosed;
                pickerDialog.Show();
            }
        }

        private void OnEntityPickerDialogClosed(object sender, EventArgs e)
        {
            // Handles only the tracked dialog; clearing the field below makes any repeated close
            // event a no-op.
            if (this.pickerDialog != sender || this.pickerDialog == null)
                return;

            string pickedId = this.pickerDialog.GetPickedEntityId();

            pickerDialog.Closed -= this.OnEntityPickerDialogClosed;
            this.pickerDialog = null;

            // A false or null DialogResult is treated as a cancel.
            if (((EntityPickerDialog)sender).DialogResult != true)
                return;
            this.callBackAction(pickedId);
        }

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            Execute(userContext, action, folderID, (selectedEntityid) => SilverInvoker.SafeExecuteAsync(() =>
            {
                NorbeTix.UI.SilverServices.CommonActionService.SelectEntityAction(userContext, action.ActionUniqueName, entityID, selectedEntityid);
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            }));
        }
    }
    class HostingAccountPickerModel : BaseEntityPickerModel
    {
        /// <summary>
        /// Always Account, whatever types the action lists; the action's filters and settings pass
        /// through unchanged.
        /// </summary>
        public HostingAccountPickerModel(string[] filterNames, EntityPickerSettings settings) : base(new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = typeof(Account).FullName } }, filterNames, settings)
        {
        }

        /// <summary>
        /// The cast holds because DataLoader always returns the cached HostingAccountDataLoader;
        /// each read of this property builds a new root node around that same loader.
        /// </summary>
        public override ISilverNodeModel RootNavigationNode => new RootHostingAccountTreeNodeModel((HostingAccountDataLoader)DataLoader);

        HostingAccountDataLoader dataLoader;
        /// <summary>
        /// Created on first access and reused after that, so the tree and the search share one
        /// loader.
        /// </summary>
        public override EntityPickerDataLoader DataLoader
        {
            get
            {
                if (dataLoader == null)
                    dataLoader = new HostingAccountDataLoader(types, filterNames, settings);
                return dataLoader;
            }
        }
    }

    class RootHostingAccountTreeNodeModel : SilverNodeModelBase<HostingAccountTreeModel>
    {
        public RootHostingAccountTreeNodeModel(HostingAccountDataLoader dataLoader) : base(new HostingAccountTreeModel(dataLoader))
        {
        }
    }

    class HostingAccountTreeModel : EntityTreeModel
    {
        public HostingAccountTreeModel(HostingAccountDataLoader dataLoader) : base(dataLoader)
        {
        }

        /// <summary>
        /// Adds one pickable node for each account that FetchEntities returns for the root folder,
        /// which puts the accounts directly at the top of the tree.
        /// </summary>
        protected override ISilverNodeModel[] CreateAdditionalRootNodes()
        {
            List<ISilverNodeModel> ret = new List<ISilverNodeModel>();
            foreach (EntityHeaderData ehd in dataLoader.FetchEntities(dataLoader.RootFolder.FolderID))
            {
                ret.Add(CreatePickableNode(ehd, false, null));
            }

            return ret.ToArray();
        }

        /// <summary>
        /// No root folders are shown, so the account nodes from CreateAdditionalRootNodes are the
        /// only top-level items.
        /// </summary>
        protected override IEnumerable<PickerFolder> GetRootFolders()
        {
            return new PickerFolder[] { };
        }
    }

    class HostingAccountDataLoader : EntityPickerDataLoader
    {
        public HostingAccountDataLoader(EntityTypeInfo[] types, string[] filters, EntityPickerSettings settings) : base(types, filters, settings)
        {
        }
        
        public override EntityHeaderData[] SearchEntities(string searchText)
        {
            // A null result from the service is turned into an empty array, so the filter below
            // then returns no matches.
            EntityHeaderData[] accounts = NorbeTix.UI.SilverServices.InstanceService.GetContractAccounts(NorbeTix.UI.SilverServices.Context, RootFolder.FolderID) ?? new EntityHeaderData[0];
            // Keeps an account when its name or description contains the search text, ignoring
            // case under the current culture; a null name or description counts as no match. For
            // example, "prod" matches a name of "Production". An empty search text matches every
            // account that has a non-null name or description.
            return accounts.Where(eh => !(eh.EntityName == null || eh.EntityName.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) < 0) || !(eh.EntityDescription == null || eh.EntityDescription.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) < 0)).ToArray();
        }

        public override EntityHeaderData[] FetchEntities(string folderId)
        {
            // Only the root folder is answered from the contract-account service; any other folder
            // uses the base loader's lookup.
            if (folderId == RootFolder.FolderID)
            {
                //returning a new one since the UI is currently modifying the memory 
                return NorbeTix.UI.SilverServices.InstanceService.GetContractAccounts(NorbeTix.UI.SilverServices.Context, RootFolder.FolderID);
            }
            return base.FetchEntities(folderId);
        }
    }
}
