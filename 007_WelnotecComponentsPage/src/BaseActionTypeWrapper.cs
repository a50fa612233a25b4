/*
 * Wraps either an ActionHeader or a GroupAction, with an optional ActionButtonOverride, and
 * exposes one set of display values for a button. When an override with OverrideDisplayInfo set is
 * present, its values win. Otherwise the values come from the group action when there is one, and
 * from the plain action when there is not. The public constructors take only one of the two action
 * kinds.
 */
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Welnotec.Components.Page {
    public sealed class BaseActionTypeWrapper {
        public ActionHeader Action { get; private set; }
        public GroupAction GroupAction { get; private set; }
        public ActionButtonOverride Override { get; private set; }

        public BaseActionTypeWrapper(ActionHeader action) : this(action, null, null) {
        }

        public BaseActionTypeWrapper(GroupAction groupAction) : this(null, groupAction, null) {
        }

        public BaseActionTypeWrapper(ActionHeader action, ActionButtonOverride @override) : this(action, null, @override) {
        }

        public BaseActionTypeWrapper(GroupAction groupAction, ActionButtonOverride @override) : this(null, groupAction, @override) {
        }

        /// <summary>
        /// Each public constructor passes null for one of the two actions, so exactly one of Action
        /// and GroupAction is set. If that one is null, an ArgumentNullException named "action" is
        /// thrown, even for the group-action constructors.
        /// </summary>
        private BaseActionTypeWrapper(ActionHeader action, GroupAction groupAction, ActionButtonOverride @override) {
            if (action == null && groupAction == null)
                throw new System.ArgumentNullException("action");
            Action = action;
            GroupAction = groupAction;
            Override = @override;
        }

	    public string Category
	    {
            get
            {
                // An active override with ShowInCategory false returns an empty category. For a
                // group, the category comes from the group's inner Action.
                return (Override != null && Override.OverrideDisplayInfo) ? (Override.ShowInCategory ? Override.OverridedCategory : string.Empty) : ((GroupAction != null) ? GroupAction.Action.Category : Action.Category);
            }
	    }

	    public string Label
	    {
            get
            {
                // For a group, the label is the group's own Name, not the name of its inner
                // Action.
                return (Override != null && Override.OverrideDisplayInfo) ? Override.OverridedActionName : ((GroupAction != null) ? GroupAction.Name : Action.Name);
            }
	    }
        
	    public int SortIndex
	    {
            get
            {
                // An active override's sort index replaces the action's Order; otherwise the Order
                // of the group's inner Action or of the plain action is used.
                return (Override != null && Override.OverrideDisplayInfo) ? Override.OverridedSortIndex : ((GroupAction != null) ? GroupAction.Action.Order : Action.Order);
            }
	    }
        
	    public ActionDisplayType DisplayType
	    {
            get
            {
                // KeepOriginal keeps the action's own style; Primary makes a primary button, and any
                // other override type a secondary one showing both image and label.
                return (Override == null || !Override.OverrideDisplayInfo || Override.OverridedType == ActionButtonOverrideType.KeepOriginal) ? ((GroupAction != null) ? GroupAction.Action.DisplayType : Action.DisplayType) : ((Override.OverridedType == ActionButtonOverrideType.Primary) ? ActionDisplayType.Primary : ActionDisplayType.ImageAndLabel);
            }
	    }
    }
}
