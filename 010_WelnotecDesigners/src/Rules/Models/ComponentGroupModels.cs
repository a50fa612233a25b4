using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using DecisionsFramework.Design.Flow.Service;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using DecisionsFramework.SL;
using NorbeTix.UI.Core;

namespace Welnotec.Designers.Rules.Models
{
    /// <summary>
    /// Represents a group of rules inside a component wherein all of the rules must return true for the group to evaluate to true.
    /// </summary>
    public sealed class AllGroupModel : RuleGroupModelBase, IContextMenuItemsLoader, IEditableRuleStep
    {
        /// <summary>
        /// Initializes the <see cref="AllGroupModel" /> class.
        /// </summary>
        /// <param name="displayData">Display data for the group.</param>
        /// <exception cref="ArgumentNullException">Null display data.</exception>
        /// <exception cref="ArgumentException">Invalid <see cref="displayData" /> passed.</exception>
        public AllGroupModel(string ruleSessionId, RuleStepDisplayData displayData)
            : this(ruleSessionId, displayData, null, null) { }

        /// <summary>
        /// Null means no override was given; IsInDebugMode and Context then fall back to the base
        /// class values.
        /// </summary>
        private bool? debugMode = null;
        private ISilverContext context = null;
        internal AllGroupModel(string ruleSessionId, RuleStepDisplayData displayData, bool? debugMode, ISilverContext context)
            : base(ruleSessionId, displayData)
        {
            // The type check runs after the base constructor, so a null displayData reaches the
            // base before this line is tried.
            if (displayData.StepType != RuleStepType.AllGroup)
                throw new ArgumentException("Invalid rule step type.", "displayData");

            this.debugMode = debugMode;
            this.context = context;
        }

        /// <summary>
        /// Adds an item to the all group and adds it to children automatically.
        /// </summary>
        /// <exception cref="ArgumentNullException">Null display data.</exception>
        /// <exception cref="InvalidOperationException">When the step can't be added, displayData is passed in.</exception>
        public override IRuleItem AddItem(RuleStepDisplayData displayData, bool isLoading)
        {
            if (displayData == null)
                throw new ArgumentNullException("displayData");

            IRuleItem item = null;
            // An ALL group may hold rule steps and at most one ANY group, but never another ALL
            // group directly.
            if (displayData.StepType == RuleStepType.AllGroup)
                throw new ArgumentException("You can't add an ALL group under an ALL group.", "displayData");
            else if (displayData.StepType == RuleStepType.AnyGroup)
            {
                // Only one ANY group is allowed per ALL group, so a second one is rejected even
                // while loading.
                if (HasEitherGroup())
                    throw new ArgumentException("You can't add more than one ANY group under an ALL group.", "displayData");
                item = new AnyGroupModel(RuleSessionId, displayData);
            }
            else if (displayData.StepType == RuleStepType.Rule)
                item = new RuleStepModel(RuleSessionId, displayData);
            else
                throw new InvalidOperationException("Unknown rule step type.");

            // Passes the built model to the base overload, which places it among the children; the
            // new item is also returned to the caller.
            AddItem(item);
            return item;
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public override string Label 
        {
            get { return "ALL Rule"; }
        }

        private ActionsModel actionsModel = null;

        public override bool IsInDebugMode
        {
            get
            {
                // A debug flag given to the internal constructor wins over the inherited value,
                // even when it is false.
                return debugMode ?? base.IsInDebugMode;
            }
        }

        public override ISilverContext Context
        {
            get
            {
                return context ?? base.Context;
            }
        }
        /// <summary>
        /// Gets children items.
        /// </summary>
        /// <returns>Children items.</returns>
        protected override IEnumerable<IRuleItem> AllChildrenInternal()
        {
            // Only the actions model is reported here, not the rule steps or the ANY group held in
            // Children.
            return new IRuleItem[] { ActionsModel };
        }

        /// <summary>
        /// Checks if there's an "ANY" group inside "ALL".
        /// </summary>
        public bool HasEitherGroup()
        {
            return (EitherGroup != null);
        }

        /// <summary>
        /// Gets the first rule group with the type "ANY" set inside "ALL".
        /// </summary>
        public IRuleGroup EitherGroup
        {
            get
            {
                // Children may be null, so an empty array stands in; entries without display data
                // are skipped rather than failing.
                return ((Children ?? new IRuleItem[0]).OfType<IRuleGroup>()).FirstOrDefault(c => (c != null && c.DisplayData != null && c.DisplayData.StepType == RuleStepType.AnyGroup));
            }
        }

        public ActionsModel ActionsModel
        {
            get
            {
                // The actions model is built on first access and then reused, so every caller sees
                // the same instance.
                if (actionsModel == null)
                {
                    // create actions
                    actionsModel = new ActionsModel(this);
                }

                return actionsModel;
            }
        }

        /// <summary>
        /// Shows the component inspector context menu.
        /// </summary>
        /// <param name="stickTo">Menu is stuck to this element.</param>
        /// <param name="simple">When true, a clipboard placeholder item is added to the menu.</param>
        public override void ShowContextMenu(UIElement stickTo, bool simple, IEnumerable<ContextMenuItem> parentItems)
        {
            base.ShowContextMenu(stickTo, simple, BuildMenuItems(simple, parentItems));
        }

        internal IEnumerable<ContextMenuItem> BuildMenuItems(bool simple, IEnumerable<ContextMenuItem> parentItems)
        {
            // The parent's items come first, with a separator only when there are any, so an empty
            // parent list gives no leading separator.
            List<ContextMenuItem> menuItems = new List<ContextMenuItem>(parentItems ?? new ContextMenuItem[0]);
            if (menuItems.Count > 0)
                menuItems.Add(ContextMenuItem.SeparatorItem);

            // This entry shows only when this ALL group is the first child of an ANY group that
            // itself sits inside another ALL group.
            if (ParentGroup != null && ParentGroup.IsFirst(this) && ParentGroup.ParentGroup != null && ParentGroup.ParentGroup is AllGroupModel)
            {
                menuItems.Add(new ContextMenuItem("Add Condition Before EITHER", OnAddBeforeEither));
                menuItems.Add(ContextMenuItem.SeparatorItem);
            }

            if (simple)
            {
                // The placeholder is later replaced with the items from LoadAsync, which checks
                // the clipboard on a worker thread.
                menuItems.Add(new ContextMenuPlaceholderItem(this, "checking clipboard..."));
            }
            menuItems.Add(new ContextMenuItem("Add Condition", OnAddAndRule));
            // Hidden once an ANY group exists, matching the one-ANY-group rule enforced in
            // AddItem.
            if (!HasEitherGroup())
                menuItems.Add(new ContextMenuItem("Add 'AND IF EITHER/OR' Group", OnAddEitherRule));
            // A new OR branch is offered only from the last child, so it is added at the end of
            // the parent ANY group.
            if (ParentGroup != null && ParentGroup.IsLast(this))
                menuItems.Add(new ContextMenuItem("Add Another OR Condition", OnAddOrRule));

            return menuItems;
        }

        private void OnAddBeforeEither(ContextMenuItem menuItem)
        {
            // Repeats the menu condition, since the structure may change between showing the menu
            // and clicking.
            if (ParentGroup == null || ParentGroup.ParentGroup == null || !(ParentGroup.ParentGroup is AllGroupModel))
                return;

            RuleServiceHelper.ExecuteOnRuleEditService(client =>
            {
                // The new step goes into the outer ALL group, not this one, which places it beside
                // the ANY group.
                client.AddStep(SilverServices.Context, RuleSessionId, ParentGroup.ParentGroup.Id);

            }, "Error adding rule.", "Error adding another rule to parent group.");
        }

        private void OnAddAndRule(ContextMenuItem menuItem)
        {
            AddNewStep();
        }

        /// <summary>
        /// Adds an "ALL" rule step to this group.
        /// </summary>
        internal void AddNewStep()
        {
            RuleServiceHelper.ExecuteOnRuleEditService(client =>
            {
                client.AddStep(SilverServices.Context, RuleSessionId, Id);
                
            }, "Error adding rule.", "Error adding another rule to parent group.");
        }

        private void OnAddEitherRule(ContextMenuItem menuItem)
        {
            AddEitherOrGroup();
        }

        /// <summary>
        /// Adds an "EITHER" rule group to this "ALL" group.
        /// </summary>
        internal void AddEitherOrGroup()
        {
            RuleServiceHelper.ExecuteOnRuleEditService(client =>
            {
                client.AddAnyGroupStep(SilverServices.Context, RuleSessionId, Id);

            }, "Error adding ALL group.", "Error adding another ALL group to parent group.");
        }

        private void OnAddOrRule(ContextMenuItem menuItem)
        {
            RuleServiceHelper.ExecuteOnRuleEditService(client =>
            {
                // Thrown inside the service call so the helper reports it with the same error
                // messages as a service failure.
                if (ParentGroup == null || string.IsNullOrWhiteSpace(ParentGroup.Id))
                    throw new InvalidOperationException("No parent group found.");

                // Adds a sibling ALL group to the parent ANY group, which forms a new OR branch.
                client.AddAllGroupStep(SilverServices.Context, RuleSessionId, ParentGroup.Id);

            }, "Error adding ALL group.", "Error adding another ALL group to parent group.");
        }

        #region Silverlight

        public void LoadAsync()
        {
            // The service call below blocks, so it is moved off the UI thread; the method then
            // runs again on the worker thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(LoadAsync);
                return;
            }

            try
            {
                using (RuleEditServiceClient ruleServiceClient = new RuleEditServiceClient())
                {
                    List<ContextMenuItem> items = new List<ContextMenuItem>();

                    // add the paste if we can paste
                    if (ruleServiceClient.CanPasteRuleStep(SilverServices.Context, RuleDesigner.ClientId))
                    {
                        items.Add(new ContextMenuItem("Paste", OnPasteMenuItemClicked));
                        items.Add(ContextMenuItem.SeparatorItem);
                    }

                    // Results are sent back through the dispatcher, so handlers run on the UI
                    // thread and not on the worker thread.
                    if (ItemsLoaded != null)
                        SilverDispatcher.Send(ItemsLoaded, this, items.ToArray());
                }
            }
            catch (Exception exc)
            {
                // Any failure, including one from the client or its disposal, goes to the error
                // event instead of escaping the worker thread.
                if (ErrorLoadingItems != null)
                    SilverDispatcher.Send(ErrorLoadingItems, this, exc);
            }
        }

        public event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;
        public event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;

        public UIElement CreateHeaderView()
        {
            return null;
        }

        public void DisposeHeaderView(UIElement view)
        {
        }

        public IEditableRuleItem EditableItem
        {
            get { return null; }
        }

        public EditableRuleItemCommand[] Commands
        {
            get
            {
                List<EditableRuleItemCommand> commands = new List<EditableRuleItemCommand>();

                commands.Add(new EditableRuleItemCommand("Add New Rule Step", System.Windows.HorizontalAlignment.Center, VerticalAlignment.Top, OnAddNewStepCommand, null));

                // As with the context menu, the Either/Or command is left out once an ANY group
                // exists.
                if (!HasEitherGroup())
                    commands.Add(new EditableRuleItemCommand("Add Either/Or Group", System.Windows.HorizontalAlignment.Center, VerticalAlignment.Top, OnAddEitherOrGroupCommand, null));

                return commands.ToArray();
            }
        }

        private void OnAddNewStepCommand()
        {
            AddNewStep();
        }

        private void OnAddEitherOrGroupCommand()
        {
            AddEitherOrGroup();
        }

        #endregion
    }

    /// <summary>
    /// Represents a group of rules inside a component wherein any one of the containing rules can evaluate to true (or).
    /// </summary>
    public sealed class AnyGroupModel : RuleGroupModelBase
    {
        /// <summary>
        /// Initializes the <see cref="AnyGroupModel" /> class.
        /// </summary>
        /// <param name="displayData">Display data for the group.</param>
        /// <exception cref="ArgumentNullException">Null display data.</exception>
        /// <exception cref="ArgumentException">Invalid <see cref="displayData" /> passed.</exception>
        public AnyGroupModel(string ruleSessionId, RuleStepDisplayData displayData)
            : base(ruleSessionId, displayData)
        {
            if (displayData.StepType != RuleStepType.AnyGroup)
                throw new ArgumentException("Invalid rule step type.", "displayData");
        }

        /// <summary>
        /// Adds an item to the group and adds it to children automatically.
        /// </summary>
        /// <exception cref="ArgumentNullException">Null display data.</exception>
        /// <exception cref="InvalidOperationException">When the step can't be added, displayData is passed in.</exception>
        public override IRuleItem AddItem(RuleStepDisplayData displayData, bool isLoading)
        {
            if (displayData == null)
                throw new ArgumentNullException("displayData");

            IRuleItem item = null;
            // An ANY group holds only ALL groups; each ALL group is one OR branch.
            if (displayData.StepType == RuleStepType.AnyGroup)
                throw new ArgumentException("You can't add an ANY group under an ANY group.", "displayData");
            else if (displayData.StepType == RuleStepType.Rule)
                throw new ArgumentException("You can't add rule steps under an ANY group.", "displayData");
            else if (displayData.StepType == RuleStepType.AllGroup)
            {
                item = new AllGroupModel(RuleSessionId, displayData);
            }
            // otherwise fail
            else
                throw new InvalidOperationException("Unknown rule step type.");

            AddItem(item);
            return item;
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public override string Label
        {
            get { return "ANY Rule"; }
        }

        /// <summary>
        /// Shows the component inspector context menu.
        /// </summary>
        /// <param name="stickTo">Menu is stuck to this element.</param>
        /// <param name="simple">Determines if all of the actions should be on the context menu.</param>
        public override void ShowContextMenu(UIElement stickTo, bool simple, IEnumerable<ContextMenuItem> parentItems)
        {
            List<ContextMenuItem> menuItems = new List<ContextMenuItem>(parentItems ?? new ContextMenuItem[0]);
            if (menuItems.Count > 0)
                menuItems.Add(ContextMenuItem.SeparatorItem);

            // This item has no click handler.
            menuItems.Add(new ContextMenuItem("Add OR Group"));

            base.ShowContextMenu(stickTo, simple, menuItems);
        }

        /// <summary>
        /// Updates the children order.
        /// </summary>
        /// <param name="newRowIds">A list of ids that is representative of the new children order.</param>
        /// <exception cref="InvalidOperationException">The number of new row IDs passed in differ from children.  Or if the rule ids don't match.</exception>
        internal void UpdateChildrenOrder(string[] newRowIds)
        {
            if (newRowIds == null)
                newRowIds = new string[0];

            // The new order must cover exactly the current children; a count mismatch is caught
            // here before any sorting.
            if (newRowIds.Length != children.Count)
                throw new InvalidOperationException("Cannot reorder based on a different number of children.");

            // Every child id must appear in the list; together with the count check, this rules
            // out missing ids.
            if (children.Any(i => !newRowIds.Contains(i.Id)))
                throw new InvalidOperationException("Cannot reorder based on a different sent of children.");

            // The comparer places each child by its position in newRowIds. Example: ids [c, a, b]
            // sort children a, b, c into c, a, b.
            children.Sort(new RuleItemIdComparer(newRowIds));
        }

        internal void AddAllGroup()
        {
            // The service call blocks, so it is moved off the UI thread the same way LoadAsync is.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(AddAllGroup);
                return;
            }

            RuleEditServiceClient ruleServiceClient = new RuleEditServiceClient();
            ruleServiceClient.AddAllGroupStep(SilverServices.Context, RuleSessionId, Id);
            // Pulls the resulting client events at once, so the change shows without waiting for
            // the next poll.
            ClientEventsHandler.GetNow();
        }

        private sealed class RuleItemIdComparer : IComparer<IRuleItem>
        {
            private List<string> newRowIds = null;

            public RuleItemIdComparer(string[] newRowIds)
            {
                this.newRowIds = new List<string>(newRowIds ?? new string[0]);
            }

            public int Compare(IRuleItem x, IRuleItem y)
            {
                // An id that is not in the list gives -1 and sorts first; UpdateChildrenOrder
                // checks for this before sorting.
                int xIndex = newRowIds.IndexOf(x.Id);
                int yIndex = newRowIds.IndexOf(y.Id);

                return xIndex.CompareTo(yIndex);
            }
        }
    }
}
