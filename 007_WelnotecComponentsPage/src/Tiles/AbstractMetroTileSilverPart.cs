/*
 * Base class for tiles that run a configured flow and display what it returns. ExecuteFlow calls
 * the flow service on a background thread, passing the folder id and sometimes the current page
 * name. It then hands the reply to OnReceiveResult through SilverDispatcher.Send, which passes any
 * TileReturn to the subclass's DisplayFlowExecutionResult. Folder messages from the notification
 * bus, filtered by the four refresh flags, make the subclass rebuild through
 * InitializeRuntimeState. Subclasses can also bind a click on a result to a context menu of the
 * returned entity's actions.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Actions;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.SL;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.Design.Flow.CoreSteps.Metro;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Editors.Attributes;

namespace Welnotec.Components.Page.Tiles
{
 [Writable]
 public abstract class AbstractMetroTileSilverPart : SilverPart, IElementLinkProvider
 {
  #region Properties

  private string flowId;
  [PropertyClassification(0, "Flow", new[] { "Flow To Execute" })]
  [ElementRegistrationPickerEditor(
      new[] {ElementType.Flow},
      BehaviorTypeName = "DecisionsFramework.Design.Flow.CoreSteps.Metro.TileReturnFlowBehavior"
  )]
  [RequiredProperty("Please select the flow")]
  [WritableValue]
  public virtual string FlowId
  {
   get { return flowId; }
   set
   {
    // Setting the same value again raises no change notification.
    if (flowId == value)
     return;

    flowId = value;
    OnPropertyChanged("FlowId");
   }
  }

  private bool refreshOnTreeChange = false;
  [PropertyClassification(4, "Refresh on Tree Change", new[] { "Refresh Settings" })]
  [WritableValue]
  public bool RefreshOnTreeChange
  {
   get { return this.refreshOnTreeChange; }
   set { this.refreshOnTreeChange = value; }
  }

  private bool refreshOnCurrentFolderChange = false;

  [WritableValue]
  [PropertyClassification(3, "Refresh on Current Folder Change", new[] { "Refresh Settings" })]
  public bool RefreshOnCurrentFolderChange
  {
   get { return this.refreshOnCurrentFolderChange; }
   set { this.refreshOnCurrentFolderChange = value; }
  }

  private bool refreshOnAnyFolderChange = false;

  [PropertyClassification(1, "Refresh on Any Folder Change", new[] { "Refresh Settings" })]
  [WritableValue]
  public bool RefreshOnAnyFolderChange
  {
   get { return this.refreshOnAnyFolderChange; }
   set { this.refreshOnAnyFolderChange = value; }
  }

  private bool refreshOnContainedEntityChange = false;

  [WritableValue]
  [PropertyClassification(2, "Refresh on Contained Entity Change", new[] { "Refresh Settings" })]
  public bool RefreshOnContainedEntityChange
  {
   get { return this.refreshOnContainedEntityChange; }
   set { this.refreshOnContainedEntityChange = value; }
  }

  public ElementUsageData[] GetElementUsages()
  {
   // Reports the configured flow as this part's only linked element, with role Flow; a blank or
   // whitespace FlowId yields null rather than an empty array.
   return string.IsNullOrWhiteSpace(FlowId) ? null : new[]{new ElementUsageData(){ToEntityId = FlowId, Role = "Flow"}}; 
  }

  #endregion

  #region Methods

  /// <summary>
  /// Called from OnReceiveResult, and only with the TileReturn found in the first output of a
  /// completed flow.
  /// </summary>
  public abstract void DisplayFlowExecutionResult(TileReturn result);
  /// <summary>
  /// Rebuilds the subclass's runtime view; the folder message handlers below call it when their
  /// refresh flags allow.
  /// </summary>
  protected abstract void InitializeRuntimeState();
  public void ExecuteFlow(string folderId)
  {
   // The service calls run off the caller's thread, and each result is delivered through
   // SilverDispatcher.Send to OnReceiveResult.
   SilverDispatcher.StartThread(() =>
   {
    if (!string.IsNullOrEmpty(FlowId))
    {
     FlowExecutionServiceClient client = new FlowExecutionServiceClient();
     var inputs = client.GetFlowInputs(SilverServices.Context, FlowId);
     FlowExecutionStateInstruction result;
     // The number of inputs the flow declares decides how it is started: none, one, or exactly two
     // named FolderId and PageName. Any other shape, such as three inputs or two inputs with other
     // names, starts nothing and sends no result.
     if (ArrayUtilities.IsEmpty(inputs))
     {
      result = client.StartFlow(SilverServices.Context, FlowId);
      SilverDispatcher.Send(OnReceiveResult, result);
     }
     else if (inputs.Length == 1)
     {
      // With one input, folderId is passed as its only value, in a pair named FolderID.
      result = client.StartFlowWithPositionalData(SilverServices.Context, FlowId, new[] { new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair() { Name = "FolderID", OutputValue = folderId } });
      SilverDispatcher.Send(OnReceiveResult, result);
     }
     else if (inputs.Length == 2 && inputs.Any(f => f.Name == "FolderId") && inputs.Any(f => f.Name == "PageName"))
     {
      // The page name is read from the navigation service when the flow starts, not when the tile
      // was set up.
      result = client.StartFlowWithPositionalData(SilverServices.Context, FlowId, new[] { new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair() { Name = "FolderId", OutputValue = folderId },
                                                                                                      new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair() { Name = "PageName", OutputValue = LocalServicesHelper.NavigationService.CurrentPageName } });
      SilverDispatcher.Send(OnReceiveResult, result);
     }
    }
   });
  }

  private void OnReceiveResult(FlowExecutionStateInstruction result)
  {
   // Only a completed flow is handled, and other instructions are dropped. Null ResultData counts
   // as no outputs, and only the first output is checked for a TileReturn.
   if (result is FlowCompletedInstruction)
   {
    var outputs = ((FlowCompletedInstruction)result).ResultData ?? new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair[0];
    if (outputs.Length > 0 && outputs[0].OutputValue is TileReturn)
    {
     DisplayFlowExecutionResult(outputs[0].OutputValue as TileReturn);
    }
   }
  }

  /// <summary>
  /// Kept so that the next AttachEntityActions call can unhook the handler it added.
  /// </summary>
  private UIElement entityClickTarget;
  private MouseButtonEventHandler entityClickHandler;

  /// <summary>
  /// Takes the previous result's click handler off. When this result names both an entity id and
  /// a type, a click on clickTarget then opens the entity's actions at element, so only the latest
  /// result's handler stays attached and one click fetches actions once.
  /// </summary>
  protected void AttachEntityActions(UIElement clickTarget, TileReturn result, UIElement element)
  {
   if (entityClickTarget != null)
    entityClickTarget.MouseLeftButtonUp -= entityClickHandler;
   entityClickTarget = null;
   // A result without an entity id or type name attaches no handler, so it clears the previous
   // result's click behavior.
   if (clickTarget == null || String.IsNullOrEmpty(result.EntityId) || String.IsNullOrEmpty(result.EntityTypeName))
    return;
   entityClickHandler = (sender, args) => GetEntityActions(result, element);
   entityClickTarget = clickTarget;
   clickTarget.MouseLeftButtonUp += entityClickHandler;
  }

  protected void GetEntityActions(TileReturn result, UIElement element)
  {
   // Actions are fetched off the UI thread; the menu is then built and shown through
   // SilverDispatcher.Send.
   SilverDispatcher.StartThread(() =>
   {
    var actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[1], result.EntityTypeName, result.EntityId);

    SilverDispatcher.Send(() =>
    {
     ShowActions(actions, result, element);
    });
   });
  }

  protected void ShowActions(ActionHeader[] actions, TileReturn result, UIElement element)
  {
   // Menu items are built from the fetched headers for the returned entity and the part's context
   // folder. The menu opens below element and closes and hides itself.
   var actionsToShow = ContextMenuItemsBuilder.BuildActions(actions, result.EntityTypeName, result.EntityId, Context.FolderId);
   ContextMenuView v = new ContextMenuView(actionsToShow)
   {
    AutoCloseMenu = true,
    AutoHideMenu = true
   };
   v.ShowAtBottom(element);
  }

  protected override void SubscribeToNotificationBusEvents()
  {
   // Removals and additions refresh only under RefreshOnTreeChange, folder changes under any of
   // three flags, and entity changes under RefreshOnContainedEntityChange.
   NotificationBusUtils.AddListener<FolderEntitiesChangedMessage>(this, KnownNotificationBuses.FolderNotificationBus, 
                                                            OnFolderEntitiesChanged, DecisionsFramework.Utilities.Messaging.MessageThreadOption.BlockingOnMainThread);
   NotificationBusUtils.AddListener<FolderChangedMessage>(this, KnownNotificationBuses.FolderNotificationBus, 
                                                            OnFolderChanged, DecisionsFramework.Utilities.Messaging.MessageThreadOption.BlockingOnMainThread);
   NotificationBusUtils.AddListener<FolderRemovedMessage>(this, KnownNotificationBuses.FolderNotificationBus, 
                                                            OnFolderRemoved, DecisionsFramework.Utilities.Messaging.MessageThreadOption.BlockingOnMainThread);
   NotificationBusUtils.AddListener<FolderAddedMessage>(this, KnownNotificationBuses.FolderNotificationBus, 
                                                            OnFolderAdded, DecisionsFramework.Utilities.Messaging.MessageThreadOption.BlockingOnMainThread);
  }

  private void OnFolderRemoved(FolderRemovedMessage message)
  {
   // Messages without a folder id are ignored.
   if (message.FolderId == null) 
    return;

   if (RefreshOnTreeChange)
   {
    InitializeRuntimeState();
   }
  }

  private void OnFolderAdded(FolderAddedMessage message)
  {
   if (message.FolderId == null)
    return;

   if (RefreshOnTreeChange)
   {
    InitializeRuntimeState();
   }
  }
  
  private void OnFolderChanged(FolderChangedMessage message) 
  {
   if (message.FolderId == null)
    return;

   // Example: with RefreshOnAnyFolderChange off, a change to another folder returns here, while a
   // change to this part's FolderId goes on and refreshes if RefreshOnTreeChange or
   // RefreshOnCurrentFolderChange is set. With it on, every folder change that has an id
   // refreshes.
   if(!RefreshOnAnyFolderChange && message.FolderId != FolderId)
    return;

   if (RefreshOnTreeChange || RefreshOnAnyFolderChange || RefreshOnCurrentFolderChange)
   {
    InitializeRuntimeState();
   }
  }

  private void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message)
  {
   // Null EntityIds is treated as empty. A message whose changed ids include this part's FolderId
   // is skipped; any other message refreshes when RefreshOnContainedEntityChange is set.
   if ((message.EntityIds ?? new string[0]).Contains(FolderId))
    return;

   if (RefreshOnContainedEntityChange)
   {
    InitializeRuntimeState();
   }
  }

  #endregion
 }
}
