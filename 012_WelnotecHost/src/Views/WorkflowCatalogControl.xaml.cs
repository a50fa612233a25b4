/*
 * Hosts a picker over workflow catalog items and runs a catalog item's default action when the
 * user selects it. Initialize must be called after construction: it creates the picker model,
 * hooks selection, and routes ServiceCatalogChangedEvent client events to a local bus whose
 * messages refresh the picker on the UI thread. NavigateTo looks up action headers off the UI
 * thread, then runs the chosen action back on the UI thread and shows any error in a popup.
 */
using System.Windows.Controls;

using Welnotec.Host.WorkflowCatalog;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using DecisionsFramework.ServiceLayer.Services.ServiceCatalog;
using NorbeTix.UI.Actions;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.SL;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Utilities.Messaging;
using System.Windows;
using NorbeTix.UI.Controls;

namespace Welnotec.Host.Views
{
    public partial class WorkflowCatalogControl : UserControl
    {
        private WorkflowCatalogPickerModel model;
        /// <summary>
        /// Client catalog-change events are routed to this bus, and this control listens to it.
        /// </summary>
        const string WorkflowCatalogNotificationBus = "ServiceCatalogNotificationBus";

        public WorkflowCatalogControl() { InitializeComponent(); }

        public void Initialize()
        {
            this.model = new WorkflowCatalogPickerModel();
            this.picker.Initialize(model);
            this.picker.SelectionChanged += this.OnPickerItemSelected;
            // Unregistering first replaces any earlier routing of this event id before it is
            // registered to this bus again.
            ClientEventsHandler.UnRegister(ServiceCatalogChangedEvent.EventId);
            NotificationsHelper.Instance.SubscribeToNotificationBus<ServiceCatalogChangedEvent>(WorkflowCatalogNotificationBus, OnWorkflowCatalogChanged, MessageThreadOption.UIThread);
            ClientEventsHandler.Register(ServiceCatalogChangedEvent.EventId, WorkflowCatalogNotificationBus);
        }

        private void OnWorkflowCatalogChanged(ServiceCatalogChangedEvent obj)
        {
            this.picker.Refresh();
        }

        void OnPickerItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly selected item is considered.
            Welnotec.Controls.EntityPickerItem selectedItem = e.AddedItems.Count > 0 ? e.AddedItems[0] as Welnotec.Controls.EntityPickerItem : null;
            if (selectedItem != null)
            {
                EntityHeaderData entityHeader = selectedItem.Data as EntityHeaderData;
                // Only ServiceCatalogItem headers trigger navigation, matched by full type name.
                if (entityHeader != null && entityHeader.TypeName == typeof(ServiceCatalogItem).FullName)
                {
                    this.NavigateTo(entityHeader);
                }
            }
        }

        private void NavigateTo(EntityHeaderData catalogItemHeader)
        {
            // On the UI thread, the method restarts itself on a separate thread so the action
            // service call does not block the UI.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(() => NavigateTo(catalogItemHeader));
                return;
            }
            string catalogItemId = catalogItemHeader.Id;
            string catalogItemName = catalogItemHeader.EntityName;
            string catalogItemFolderId = catalogItemHeader.FolderID;
            // Take the first action that is flagged as default or is named Open URL, Navigate To
            // or after the catalog item. If there is none... we dont auto-navigate.
            ActionHeader[] all = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context,
                new EntityActionType[] { EntityActionType.ReadSingle, EntityActionType.ReadMultiple },
                typeof(ServiceCatalogItem).FullName, catalogItemId);
            ActionHeader defaultAction = null;
            // The first header in returned order wins: one whose Flg starts with '1', or whose
            // name is "Open URL", contains "Navigate To [", or equals the catalog item name. If
            // none match, nothing happens.
            foreach (ActionHeader item in all)
            {
                if (!string.IsNullOrEmpty(item.Flg) && item.Flg[0] == '1')
                {
                    defaultAction = item;
                    break;
                }
                else if ((item.Nm == "Open URL") || (item.Nm.IndexOf("Navigate To [") > -1) || item.Nm == catalogItemName)
                {
                    defaultAction = item;
                    break;
                }
            }
            if (defaultAction != null)
            {
                // The action runs on the UI thread, and any exception it throws is shown in an
                // error popup instead of propagating.
                SilverDispatcher.SafeSend(() =>
                {
                    try
                    {
                        ActionHelper.ExecuteCommand(defaultAction, SilverServices.Context,
                            typeof (ServiceCatalogItem).FullName, catalogItemId, catalogItemFolderId);
                    }
                    catch (System.Exception e)
                    {
                        SilverErrorPopup.ShowExeption(e);
                    }
                });
            }
        }
    }
}
