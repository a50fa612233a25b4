using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;

using DecisionsFramework.Design;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Properties;

using Welnotec.Designers.Common.Mapping;
using System.Windows.Controls;
using Welnotec.Designers.Rules.Editors;
using Welnotec.Designers.Rules.Containers;

namespace Welnotec.Designers.Rules.Models
{
  /// <summary>
  /// View model for one action inside a rule. It wraps the display data delivered for the action
  /// and raises PropertyChanged for selection, debug and display changes. It also builds the
  /// right-click menu, and it opens either a flow picker or a property editor as a popup layer or
  /// as an inline editor.
  /// </summary>
  public sealed class ActionModel : IRuleAction, IRuleItem, IEditableRuleStep, IEditableRuleItem
  {

    #region Initialization and Properties

    /// <summary>
    /// Every read of Id, ValidationIssues, ActionName and HasFlow goes through this field. It is
    /// never null after construction, because the constructor assigns it through UpdateDisplayData,
    /// which throws on null.
    /// </summary>
    private RuleActionDisplayData displayData;

    public ActionModel(ActionType actionType, string ruleSessionId, RuleActionDisplayData displayData)
    {
      this.ActionType = actionType;
      this.RuleSessionId = ruleSessionId;

      // Routing through UpdateDisplayData applies its null check. The notifications it raises here
      // have no subscribers yet.
      this.UpdateDisplayData(displayData);
    }




    #region Selectable

    private bool isSelected = false;

    public bool IsSelected
    {
      get { return isSelected; }
      set
      {
        // The equality guard keeps bindings from receiving a notification when the value has not
        // changed.
        if (isSelected == value) return;
        isSelected = value;

        OnPropertyChanged("IsSelected");
      }
    }

    #endregion





    /// <summary>
    /// Replaces the whole display data object. It then notifies the three bound properties that
    /// read through the field, so the views refresh the name and the validation state.
    /// </summary>
    public void UpdateDisplayData(RuleActionDisplayData displayData)
    {
      if (displayData == null) throw new System.ArgumentNullException("displayData");

      this.displayData = displayData;

      this.OnPropertyChanged("ValidationIssues");
      this.OnPropertyChanged("ActionName");
      this.OnPropertyChanged("DisplayData");
    }



  


    #endregion


    #region IRuleAction

    /// <summary>
    /// Source of both IsInDebugMode and Context. While it is null the action reports no debug mode
    /// and no context.
    /// </summary>
    public IRuleCollection ParentGroup { get; set; }

    public string Id
    {
      get { return displayData.RuleActionId; }
    }

    internal ActionType ActionType { get; private set; }

    internal string RuleSessionId { get; private set; }

    public DecisionsFramework.ValidationIssue[] ValidationIssues
    {
      get { return displayData.ValidationIssues; }
    }

    public bool IsInDebugMode
    {
      get { return ParentGroup != null && ParentGroup != null && ParentGroup.IsInDebugMode; }
    }

    #region DEBUG PROPERTIES AND METHODS

    public NorbeTix.UI.Contexts.ISilverContext Context
    {
      get { return ParentGroup != null && ParentGroup != null ? ParentGroup.Context : null; }
    }

    private bool debugSuccess = false;

    /// <summary>
    /// Each of the five debug flags checks IsInDebugMode before its equality guard. Assigning one,
    /// even to its current value, throws InvalidOperationException unless ParentGroup is set and
    /// reports debug mode.
    /// </summary>
    public bool DebugSuccess
    {
      get { return debugSuccess; }
      set
      {
        // The following exception is thrown when the IRuleAction instance is created and bound _without_ 
        // the IsInDebugMode property set.
        if (!IsInDebugMode)
          throw new System.InvalidOperationException("You can set debug properties only in debug mode.");

        if (debugSuccess == value) return;
        debugSuccess = value;

        this.OnPropertyChanged("DebugSuccess");
      }
    }

    private bool debugFailure = false;

    public bool DebugFailure
    {
      get { return debugFailure; }
      set
      {
        // The following exception is thrown when the IRuleAction instance is created and bound _without_ 
        // the IsInDebugMode property set.
        if (!IsInDebugMode)
          throw new System.InvalidOperationException("You can set debug properties only in debug mode.");

        if (debugFailure == value) return;
        debugFailure = value;

        this.OnPropertyChanged("DebugFailure");
      }
    }

    private bool debugCompleted = false;

    public bool DebugCompleted
    {
      get { return debugCompleted; }
      set
      {
        // The following exception is thrown when the IRuleAction instance is created and bound _without_ 
        // the IsInDebugMode property set.
        if (!IsInDebugMode)
          throw new System.InvalidOperationException("You can set debug properties only in debug mode.");

        if (debugCompleted == value) return;
        debugCompleted = value;

        this.OnPropertyChanged("DebugCompleted");
      }
    }

    private bool debugCurrent = false;

    public bool DebugCurrent
    {
      get { return debugCurrent; }
      set
      {
        // The following exception is thrown when the IRuleAction instance is created and bound _without_ 
        // the IsInDebugMode property set.
        if (!IsInDebugMode)
          throw new System.InvalidOperationException("You can set debug properties only in debug mode.");

        if (debugCurrent == value) return;
        debugCurrent = value;

        this.OnPropertyChanged("DebugCurrent");
      }
    }

    private bool debugCurrentPath = false;

    public bool DebugCurrentPath
    {
      get { return debugCurrentPath; }
      set
      {
        // The following exception is thrown when the IRuleAction instance is created and bound _without_ 
        // the IsInDebugMode property set.
        if (!IsInDebugMode)
          throw new System.InvalidOperationException("You can set debug properties only in debug mode.");

        if (debugCurrentPath == value) return;
        debugCurrentPath = value;

        this.OnPropertyChanged("DebugCurrentPath");
      }
    }

    #endregion


    #endregion


    #region IEditableRuleStep

    /// <summary>
    /// One-shot choice set by PickFlow or Edit. CreateView consumes it and resets it to Auto, and
    /// Commands reads it to decide which button to offer.
    /// </summary>
    ActionModelEditorType overrideEditorType = ActionModelEditorType.Auto;

    internal RuleActionDisplayData DisplayData
    {
      get { return displayData; }
    }

    #region Context Menu

    public void ShowContextMenu(UIElement stickTo, bool simple = true)
    {
      var designerSettings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
      // When the designer settings turn the automatic right-click menu off, the menu closes and
      // hides on its own; when it is on, or settings are missing, the menu stays open with a close
      // button and title (as the actions menu does).
      bool autoPop = designerSettings == null ? false : !designerSettings.AutoShowRightClickMenu;
      // A null issue list is treated as empty. The header then reads "0 validation issues" and is
      // disabled.
      var issues = ValidationIssues ?? new DecisionsFramework.ValidationIssue[0];

      // Each issue becomes one sub-item showing its Reason.
      var validationsItem = new ContextMenuItem(
        string.Format("{0} validation issues", issues.Length),
        (from issue in issues
        select new ContextMenuItem(issue.Reason)).ToArray()
        ) { Disabled = issues.Length == 0 };

      // Edit and Pick a Flow are mutually exclusive on HasFlow, so exactly one of them is enabled.
      // Their Tag carries the anchor element so the handlers can position the popup and find the
      // mapping context.
      var contextMenu = new ContextMenuView(new ContextMenuItem[] {
      validationsItem,
      ContextMenuItem.SeparatorItem,
      new ContextMenuItem("Delete", OnDeleteMenuClick),
      ContextMenuItem.SeparatorItem,
      new ContextMenuItem("Edit", OnEditMenuClick) { Disabled = !displayData.HasFlow, Tag = stickTo },
      new ContextMenuItem("Pick a Flow", OnPickFlowMenuClick) { Disabled = displayData.HasFlow, Tag = stickTo }
      })
      {
        Highlighted = true,
        AutoCloseMenu = autoPop,
        AutoHideMenu = autoPop,
        HasCloseButton = !autoPop,
        Title = !autoPop ? "Actions" : string.Empty
      };
      // With the menu kept open, the close button only raises MenuClosedFromButton, and this
      // handler is what hides the menu.
      if (!autoPop) contextMenu.MenuClosedFromButton += mv => mv.Hide();
      contextMenu.ShowAtBottom(stickTo);
    }

    private void OnDeleteMenuClick(ContextMenuItem item)
    {
      // Called on the UI thread, the method re-invokes itself through StartSafeThread. The second
      // run takes the else branch, so the remove-action service call happens off the UI thread.
      if (SilverDispatcher.IsOnUIThread)
      {
        SilverDispatcher.StartSafeThread<ContextMenuItem>(OnDeleteMenuClick, item);
      }
      else
      {
        var ruleEditService = new RuleEditServiceClient();
        // The action is identified to the service by the rule session id and this action's id.
        ruleEditService.RemoveAction(NorbeTix.UI.SilverServices.Context, this.RuleSessionId, this.Id);
        NorbeTix.UI.Core.ClientEventsHandler.GetNow();
      }
    }

    // Called by ContextMenu
    private void OnEditMenuClick(ContextMenuItem item)
    {
      if (item.Tag is UIElement)
      {
        // Records this step as the current one on the mapping context provided to the anchor, when
        // there is one, before the editor opens.
        var mappingContext = ((UIElement)item.Tag).GetProvidedStuff<IMappingContext>();
        if (mappingContext != null) mappingContext.CurrentStepId = this.Id;

        ShowEditorPopup(item.Tag as UIElement, ActionModelEditorType.Edit);
      }
    }

    // Called by ContextMenu
    private void OnPickFlowMenuClick(ContextMenuItem item)
    {
      if (item.Tag is UIElement)
      {
        var mappingContext = ((UIElement)item.Tag).GetProvidedStuff<IMappingContext>();
        if (mappingContext != null) mappingContext.CurrentStepId = this.Id;

        // Forces the flow picker even though the menu only enables this item when no flow is set.
        ShowEditorPopup(item.Tag as UIElement, ActionModelEditorType.PickFlow);
      }
    }

    #endregion


    #region PropertyChanged Boilerplate

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion



    #region Editor Popup

    public string ActionName { get { return displayData.DisplayName; } }


    /// <summary>
    /// The single popup layer currently open for this action. OnLayerAfterClose compares incoming
    /// events against it and ignores events from other layers.
    /// </summary>
    private RuleBuilderEditLayer layer = null;

    /// <summary>
    /// Automatically creates UIElement view and shows popup anchored around the UIElement passed through stickTo.
    /// </summary>
    /// <param name="stickTo">Anchor element.</param>
    internal void ShowEditorPopup(UIElement stickTo, ActionModelEditorType editorType = ActionModelEditorType.Auto)
    {
      // Any popup already open is closed first, so at most one layer is tracked.
      ClosePopup();

      // The parent group's context is preferred. Without a parent, the context provided to the
      // anchor element is used.
      var context = Context ?? stickTo.GetProvidedStuff<NorbeTix.UI.Contexts.ISilverContext>();
      UIElement view = CreateView(context, editorType);

      layer = new RuleBuilderEditLayer(context, stickTo, view, false);
      layer.AfterClose += OnLayerAfterClose;
      layer.Show();
    }

    private void OnLayerAfterClose(object sender, NorbeTix.UI.Controls.Layers.SilverLayerEventArgs args)
    {
      // Events from a layer that is no longer the tracked one are ignored, so a stale close cannot
      // clear the current popup.
      if (args.Layer != layer)
        return;

      try
      {
        // Completion depends on the view type. Views implementing IRuleActionEditor are told to
        // Update this action, and property editors instead get EditComplete on their context.
        var content = args.Layer == null ? null : args.Layer.Content as RuleBuilderLayerContent;
        var ruleEditor = content == null ? null : content.Content as IRuleActionEditor;

        // Call editor update explicitly.
        if (ruleEditor != null) ruleEditor.Update(this);
        else
        {
          // Call explicit context edit complete
          if (content.Content is NorbeTix.UI.Controls.PropertyGrid.ContextEditor)
          {
            // I really don't know why does yet it blows up when leaving the ContextEditor without
            // focusing on the DirtyButton.
            if (Application.Current.RootVisual is Control) ((Control) Application.Current.RootVisual).Focus();

            var context = ((NorbeTix.UI.Controls.PropertyGrid.ContextEditor)content.Content).Context;
            if (context != null) context.EditComplete(DecisionsFramework.Design.Properties.EditCompleteType.Normal);
          }
        }
      }
      finally
      {
        // The finally block always unsubscribes, drops the layer and raises HasPopupView, even if
        // completing the editor throws.
        if (args.Layer != null)
        {
          args.Layer.AfterClose -= OnLayerAfterClose;
        }

        layer.Tag = null;
        layer = null;

        OnPropertyChanged("HasPopupView");
      }
    }

    /// <summary>
    /// Applies the same completion logic as OnLayerAfterClose, but to inline editors handed back
    /// through DisposeEditor rather than to a popup layer.
    /// </summary>
    private void EditorClosed(UIElement view)
    {
      // This is necessary for QuickAccessView
      var ruleEditor = view as IRuleActionEditor;
      if (ruleEditor != null) ruleEditor.Update(this);
      else
      {
        // Call explicit context edit complete
        if (view is NorbeTix.UI.Controls.PropertyGrid.ContextEditor)
        {
          if (Application.Current.RootVisual is Control) ((Control) Application.Current.RootVisual).Focus();

          var context = ((NorbeTix.UI.Controls.PropertyGrid.ContextEditor)view).Context;
          if (context != null) context.EditComplete(DecisionsFramework.Design.Properties.EditCompleteType.Normal);
        }
      }
    }

    private UIElement CreateView(NorbeTix.UI.Contexts.ISilverContext context, ActionModelEditorType editorType)
    {
      // Example: after PickFlow(), a call with Auto still yields the flow picker even when HasFlow
      // is true. The override resets here, so the next call goes back to choosing by HasFlow.
      if (overrideEditorType != ActionModelEditorType.Auto)
      {
        editorType = overrideEditorType;
        overrideEditorType = ActionModelEditorType.Auto;
      }

      // For Auto, the choice is made by HasFlow: with no flow yet the user picks one, and with a
      // flow its properties are edited.
      if (editorType == ActionModelEditorType.PickFlow ||
          (editorType == ActionModelEditorType.Auto && !displayData.HasFlow))
      {
        return new RuleActionFlowPicker(context, this) { Margin = new Thickness(7.5) };
      }
      else if (editorType == ActionModelEditorType.Edit ||
          (editorType == ActionModelEditorType.Auto && displayData.HasFlow))
      {
        var editor = new NorbeTix.UI.Controls.PropertyGrid.ContextEditor
        {
          ShowOkCancelButtons = false,
          DisplayObjectEditors = false,
        };
        editor.Margin = new Thickness(12.5);
        editor.EditorType = DecisionsFramework.ServiceLayer.Actions.Common.PropertyEditorType.ActionStepEditor;
        // The builder is keyed by session and action id, so the property grid loads this action's
        // step properties.
        editor.SetContextBuilder(new RuleActionContextBuilder(this.RuleSessionId, this.Id));
        return editor;
      }

      // Reached only for an editor type other than PickFlow, Edit or Auto.
      return null;
    }

    private void ClosePopup()
    {
      if (layer == null) return;
      // The field is not cleared here. It is cleared in OnLayerAfterClose once the layer reports
      // that it closed.
      layer.Close();
    }

    /// <summary>
    /// Returns custom-made ActionTextView that Displays the Action's name along with its icon.
    /// </summary>
    /// <returns>ActionTextView</returns>
    public UIElement CreateHeaderView()
    {
      return new ActionTextView(this);
    }

    /// <summary>
    /// Will ignore UIElements that are not of type ActionTextView.
    /// </summary>
    /// <param name="view">UIElement to dispose.</param>
    public void DisposeHeaderView(UIElement view)
    {
      if (view is ActionTextView)
      {
      }
    }

    #endregion
    
    /// <summary>
    /// The action is its own editable item.
    /// </summary>
    public IEditableRuleItem EditableItem { get { return this; } }

    public UIElement StickToTarget { get { return null; } }

    public UIElement CreateEditor()
    {
      // The inline editor follows the same choice as the popup, including any pending override.
      return CreateView(Context, ActionModelEditorType.Auto);
    }

    public void DisposeEditor(UIElement editor)
    {
      this.EditorClosed(editor);
    }

    #endregion


    #region IEditableRuleItem

    /// <summary>
    /// Example: with no flow and the override at Auto, only "Next" is offered, and it calls Edit.
    /// Edit sets the override to Edit, so a re-read offers only "Done". Once CreateView consumes
    /// the override, the choice falls back to HasFlow.
    /// </summary>
    public EditableRuleItemCommand[] Commands
    {
      get
      {
        var commands = new System.Collections.Generic.List<EditableRuleItemCommand>();

        if (overrideEditorType == ActionModelEditorType.PickFlow ||
          (overrideEditorType == ActionModelEditorType.Auto && !displayData.HasFlow))
        {
          commands.Add(new EditableRuleItemCommand("EDIT", "Next", HorizontalAlignment.Right, VerticalAlignment.Bottom, this.Edit));
        }

        if (overrideEditorType == ActionModelEditorType.Edit ||
          (overrideEditorType == ActionModelEditorType.Auto && displayData.HasFlow))
        {
          commands.Add(new EditableRuleItemCommand("DONE", "Done", HorizontalAlignment.Right, VerticalAlignment.Bottom, this.Done));
        }
        
        return commands.ToArray();
      }
    }

    internal void PickFlow()
    {
      overrideEditorType = ActionModelEditorType.PickFlow;
      // Raising both names lets listeners re-read the commands and the editable item, and a later
      // CreateView then consumes the override.
      OnPropertyChanged("Commands");
      OnPropertyChanged("EditableItem");
    }

    internal void Edit()
    {
      overrideEditorType = ActionModelEditorType.Edit;
      OnPropertyChanged("Commands");
      OnPropertyChanged("EditableItem");
    }

    private void Done()
    {
      // Done only deselects the action. Pending edits are completed when the editor is disposed
      // through DisposeEditor or the layer closes.
      this.IsSelected = false;
    }

    #endregion
  }
}
