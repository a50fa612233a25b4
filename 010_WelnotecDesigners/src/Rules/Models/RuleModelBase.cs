/*
 * Base model for one rule item in the designer. It holds the session id, the server-supplied
 * display data and the debug flags, and raises PropertyChanged and ValidationIssuesChanged when
 * these change. Display data arrives through the constructor and later through Update, and Id and
 * ValidationIssues are read from it. The context menu is built in two passes: ShowContextMenu
 * gathers the validation, clipboard and delete items, a worker thread fetches editors from the
 * rule edit service, and the combined list is sent back to the UI thread for display. Copy, cut,
 * paste and delete each go through RuleServiceHelper.ExecuteOnRuleEditService, and the debug state
 * and context are taken from the parent group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DecisionsFramework;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using Welnotec.Designers.Common.Validation;

namespace Welnotec.Designers.Rules.Models {

    public abstract class RuleModelBase : IRuleItem, INotifyPropertyChanged, IValidationWatcherSource {

        /// <summary>
        /// Raised from Update each time display data is replaced, so watchers can re-read
        /// ValidationIssues.
        /// </summary>
        public event Action<IValidationWatcherSource> ValidationIssuesChanged;

        public abstract string Label { get; }

        // INotifyPropertyChanged implementation start
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        // INotifyPropertyChanged implementation end

        public string RuleSessionId {
            get;
            private set;
        }

        /// <summary>
        /// Not null after construction, because the constructor routes it through Update, which
        /// throws on null.
        /// </summary>
        private RuleStepDisplayData displayData = null;
        private bool debugSuccess = false;
        private bool debugFailure = false;
        private bool debugCompleted = false;
        private bool debugCurrent = false;
        private bool debugCurrentPath = false;

        /// <summary>
        /// Update is virtual and runs here, so a subclass override executes before that subclass's
        /// own constructor body.
        /// </summary>
        protected RuleModelBase(string ruleSessionId, RuleStepDisplayData displayData) {
            if (string.IsNullOrWhiteSpace(ruleSessionId)) throw new ArgumentNullException("sessionId");
            RuleSessionId = ruleSessionId;
            
            Update(displayData);
        }

        public IRuleCollection ParentGroup {
            get;
            set;
        }

        public string Id {
            get { return displayData.Id; }
        }

        public RuleStepDisplayData DisplayData {
            get { return displayData; }
        }

        /// <summary>
        /// Id, DisplayData and ValidationIssues all derive from the display data, so all three are
        /// notified together.
        /// </summary>
        public virtual void Update(RuleStepDisplayData displayData) {
            if (displayData == null) throw new ArgumentNullException("displayData");

            this.displayData = displayData;

            OnPropertyChanged("Id");
            OnPropertyChanged("DisplayData");
            OnPropertyChanged("ValidationIssues");
            if (ValidationIssuesChanged != null) ValidationIssuesChanged(this);
        }

        /// <summary>
        /// Gives an empty array when there is no data or no issues, so callers can read Length
        /// directly.
        /// </summary>
        public ValidationIssue[] ValidationIssues {
            get {
                ValidationIssue[] issues = displayData == null ? null : displayData.ValidationIssues;
                if (issues == null) {
                    issues = new ValidationIssue[0];
                }
                return issues;
            }
        }

        /// <summary>
        /// In simple mode an empty list goes to the virtual overload, and the base version then
        /// shows nothing. Otherwise the list starts with the validation item. Copy and Cut are
        /// added only for steps, and the clipboard and delete items only when there is a parent.
        /// Paste After appears only on the last RuleStepModel of an AllGroupModel parent, and it is
        /// tagged with the parent's Id.
        /// </summary>
        public void ShowContextMenu(UIElement stickTo, bool simple) {
            if (simple) {
                ShowContextMenu(stickTo, true, new ContextMenuItem[0]);
            }
            else {
                List<ContextMenuItem> items = new List<ContextMenuItem>();
                items.Add(GetValidationIssuesMenuItem());
                if (ParentGroup != null) {
                    items.Add(ContextMenuItem.SeparatorItem);
                    if (this is IRuleStep) {
                        items.Add(new ContextMenuItem("Copy", OnCopyMenuItemClicked));
                        items.Add(new ContextMenuItem("Cut", OnCutMenuItemClicked));
                    }
                    items.Add(new ContextMenuItem("Delete", OnDeleteMenuItemClicked));
                    if (this is AllGroupModel) {
                        items.Add(new ContextMenuItem("Paste", OnPasteMenuItemClicked));
                    }
                    else if (ParentGroup is AllGroupModel && this is RuleStepModel && this == ParentGroup.Children.OfType<RuleStepModel>().LastOrDefault()) {
                        items.Add(new ContextMenuItem("Paste After", OnPasteMenuItemClicked) { Tag = ParentGroup.Id });
                    }
                }
                // Fetching editors is a blocking service call, so it runs on a separate thread.
                SilverDispatcher.StartThread(GetObjectEditors, stickTo, simple, items);
            }
        }

        /// <summary>
        /// Must run off the UI thread; it fetches the editors and then sends the final list to the
        /// UI thread with simple set to false.
        /// </summary>
        public void GetObjectEditors(UIElement stickTo, bool simple, IEnumerable<ContextMenuItem> items) {
            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method can't be called on the UI thread.");
            items = GetObjectEditorsItems(items);
            SilverDispatcher.Send(ShowContextMenu, stickTo, false, items);
        }

        /// <summary>
        /// Only Basic and Full editors become items, each tagged with its EditorInformation. A
        /// separator and the editor items are appended only when the service reports at least one
        /// editor. For example, base items plus one Full editor "X" give the base items, a
        /// separator, then X. A null answer returns the items unchanged.
        /// </summary>
        internal IEnumerable<ContextMenuItem> GetObjectEditorsItems(IEnumerable<ContextMenuItem> items) {
            RuleEditServiceClient client = new RuleEditServiceClient();
            ObjectEditorInformation info = client.GetRuleStepEditors(SilverServices.Context, RuleSessionId, Id);
            if (info != null && info.Editors != null && info.Editors.Length > 0) {
                IEnumerable<EditorInformation> validEditors = info.Editors.Where(e => e.EditorType == ObjectEditorType.Basic || e.EditorType == ObjectEditorType.Full);     // Only basic and full editors for context menu
                ContextMenuItem[] editorNodes = validEditors.Select(e => new ContextMenuItem(e.Name, OnEditorNodeClick) { Tag = e }).ToArray();

                List<ContextMenuItem> result = new List<ContextMenuItem>(items ?? new ContextMenuItem[0]);
                if (result != null) result.Add(ContextMenuItem.SeparatorItem);
                if (editorNodes != null && editorNodes.Length > 0) result.AddRange(editorNodes);
                items = result;
            }
            return items;
        }

        /// <summary>
        /// Ignores items whose tag is not editor information; the editor runs with the context
        /// taken from the parent.
        /// </summary>
        private void OnEditorNodeClick(ContextMenuItem item) {
            if (item == null || !(item.Tag is EditorInformation)) return;
            EditorInformation ei = (EditorInformation)item.Tag;
            ObjectEditorHelper.Execute(ei, Context, (IContextProvider)null, (Action<IObjectEditor>)null);
        }

        /// <summary>
        /// The base version ignores simple and always shows a non-persistent menu at the right.
        /// </summary>
        public virtual void ShowContextMenu(UIElement stickTo, bool simple, IEnumerable<ContextMenuItem> items) {
            ShowContextMenuView(stickTo, false, items);
        }

        /// <summary>
        /// Null or empty lists show nothing and return null. isContextVisible is true only when
        /// settings exist and AutoShowRightClickMenu is off. For a persistent menu with that
        /// setting on, the menu does not auto-close or auto-hide, has a close button that hides it
        /// and the title "Actions", and sits at the bottom. A non-persistent menu auto-closes, has
        /// no title, and sits at the right.
        /// </summary>
        internal ContextMenuView ShowContextMenuView(UIElement stickTo, bool persistent, IEnumerable<ContextMenuItem> items) {
            if (items == null || items.Count() == 0) return null;
            DesignerSettings settings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
            bool isContextVisible = settings != null && !settings.AutoShowRightClickMenu;

            ContextMenuView result = new ContextMenuView(items) {
                Highlighted = true, AutoCloseMenu = isContextVisible || !persistent, AutoHideMenu = isContextVisible || !persistent,
                HasCloseButton = isContextVisible ? false : persistent, Title = (!isContextVisible && persistent) ? "Actions" : string.Empty
            };
            if (persistent) {
                if (!isContextVisible) result.MenuClosedFromButton += delegate(ContextMenuView mv) { mv.Hide(); };
                result.ShowAtBottom(stickTo);
            }
            else result.ShowAtRight(stickTo);
            return result;
        }

        /// <summary>
        /// The label carries the count, for example "2 validation issues", with one sub-item per
        /// reason; it is disabled when the count is zero.
        /// </summary>
        protected ContextMenuItem GetValidationIssuesMenuItem() {
            ValidationIssue[] issues = ValidationIssues ?? new ValidationIssue[0];
            return new ContextMenuItem(
                    string.Format("{0} validation issues", issues.Length),
                    issues.Select(issue => new ContextMenuItem(issue.Reason)).ToArray()
                ) { Disabled = issues.Length == 0 };
        }

        protected void OnDeleteMenuItemClicked(ContextMenuItem item) {
            DeleteRuleStep();
        }

        protected void DeleteRuleStep() {
            RuleServiceHelper.ExecuteOnRuleEditService(delegate(RuleEditServiceClient client) {
                client.RemoveStep(SilverServices.Context, RuleSessionId, Id);
            }, "Error deleting rule step.", string.Empty);
        }

        protected void OnCopyMenuItemClicked(ContextMenuItem item) {
            RuleServiceHelper.ExecuteOnRuleEditService(delegate(RuleEditServiceClient client) {
                client.CopyRuleStep(SilverServices.Context, RuleDesigner.ClientId, RuleSessionId, Id);
            }, "Could not copy step.", string.Empty);
        }

        /// <summary>
        /// Copies before removing, within one service invocation, so the step reaches the clipboard
        /// before it is deleted.
        /// </summary>
        protected void OnCutMenuItemClicked(ContextMenuItem item) {
            RuleServiceHelper.ExecuteOnRuleEditService(delegate(RuleEditServiceClient client) {
                client.CopyRuleStep(SilverServices.Context, RuleDesigner.ClientId, RuleSessionId, Id);
                client.RemoveStep(SilverServices.Context, RuleSessionId, Id);
            }, "Could not cut step.", string.Empty);
        }

        /// <summary>
        /// A string tag, set by Paste After to the parent group's Id, overrides the target;
        /// otherwise this item's Id is used. When the service returns false, a warning is shown.
        /// </summary>
        protected void OnPasteMenuItemClicked(ContextMenuItem item) {
            RuleServiceHelper.ExecuteOnRuleEditService(delegate(RuleEditServiceClient client) {
                if (!client.PasteRuleStep(SilverServices.Context, RuleDesigner.ClientId, RuleSessionId, item.Tag is string ? (string)item.Tag : Id)) MessageDialog.Warn("Nothing to paste.");
            }, "Could not paste step.", string.Empty);
        }

        /// <summary>
        /// False whenever there is no parent, so the debug setters below throw on a detached item.
        /// </summary>
        public virtual Boolean IsInDebugMode {
            get {
                return ParentGroup != null && ParentGroup != null && ParentGroup.IsInDebugMode;          // True if any parent or self is in debug mode.
            }
        }

        public virtual ISilverContext Context {
            get { return ParentGroup == null || ParentGroup == null ? null : ParentGroup.Context; }         // Context from parent.
        }

        /// <summary>
        /// Each debug setter throws outside debug mode and raises PropertyChanged only when the
        /// value actually changes.
        /// </summary>
        public Boolean DebugSuccess {				// True if this step was executed and succeeded.
            get { return debugSuccess; }
            set {
                if (!IsInDebugMode) throw new InvalidOperationException("You can set debug properties only in debug mode.");
                if (debugSuccess == value) return;
                debugSuccess = value;
                OnPropertyChanged("DebugSuccess");
            }
        }

        public Boolean DebugFailure {				// True if this step was executed and failed.
            get { return debugFailure; }
            set {
                if (!IsInDebugMode) throw new InvalidOperationException("You can set debug properties only in debug mode.");
                if (debugFailure == value) return;
                debugFailure = value;
                OnPropertyChanged("DebugFailure");
            }
        }

        public Boolean DebugCompleted {				// True if this step was executed either successfully or failed.
            get { return debugCompleted; }
            set {
                if (!IsInDebugMode) throw new InvalidOperationException("You can set debug properties only in debug mode.");
                if (debugCompleted == value) return;
                debugCompleted = value;
                OnPropertyChanged("DebugCompleted");
            }
        }

        public Boolean DebugCurrent {				// True if this is the step that is currently being executed.
            get { return debugCurrent; }
            set {
                if (!IsInDebugMode) throw new InvalidOperationException("You can set debug properties only in debug mode.");
                if (debugCurrent == value) return;
                debugCurrent = value;
                OnPropertyChanged("DebugCurrent");
            }
        }

        public Boolean DebugCurrentPath {			// True if this step, or if it's outcomes, are the ones that are currently being executed.
            get { return debugCurrentPath; }
            set {
                if (!IsInDebugMode) throw new InvalidOperationException("You can set debug properties only in debug mode.");
                if (debugCurrentPath == value) return;
                debugCurrentPath = value;
                OnPropertyChanged("DebugCurrentPath");
            }
        }

    }
}
