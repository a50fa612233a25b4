/*
 * Holds a configurable rule that picks out one action by its original category and name and can
 * replace how its button is shown: display type, sort index, label and category. Each property
 * setter returns early when the new value equals the stored one and otherwise raises
 * PropertyChanged with the property's name, so listeners hear only real changes. The IsMatch
 * overloads compare the stored original category and name against an action header, an action
 * type, or the action inside a group action, and ToString builds a readable "Category.Name" label
 * from the same two fields.
 */
#pragma warning disable 1591

namespace Welnotec.Components.Page {
    using System;
    using System.ComponentModel;
    using DecisionsFramework.Design.ConfigurationStorage.Attributes;
    using DecisionsFramework.Design.Properties;
    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.Services.Folder;

    [Writable]
    [CategoryClassification(10, new string[] { "Specify Action" })]

    [CategoryClassification(20, new string[] { "Display Information" })]
    
    public sealed class ActionButtonOverride : INotifyPropertyChanged {

        #region Configuration Properties

        // Starts as empty rather than null, so IsMatch and ToString treat an unset category as
        // blank; a null assigned later is treated as blank by both as well.
        private string originalCategory = string.Empty;
        [PropertyClassification(10, "Category", new string[] {"Specify Action"})]
        [WritableValue]
        public string OriginalCategory
        {
            get { return originalCategory; }
            set { 
                if (originalCategory == value)
                    return;

                originalCategory = value;
                OnPropertyChanged("OriginalCategory");
            }
        }

        private string originalActionName = string.Empty;
        [PropertyClassification(20, "Action name", new string[] {"Specify Action"})]
        [WritableValue]
        public string OriginalActionName
        {
            get { return originalActionName; }
            set {
                if (originalActionName == value)
                    return;

                originalActionName = value; 
                OnPropertyChanged("OriginalActionName");
            }
        }

        private bool overrideDisplayInfo = false;
        [PropertyClassification(10, "Override display info", new string[] { "Display Information" })]
        [WritableValue]
        public bool OverrideDisplayInfo
        {
            get { return overrideDisplayInfo; }
            set {
                if (overrideDisplayInfo == value)
                    return;

                overrideDisplayInfo = value;
                OnPropertyChanged("OverrideDisplayInfo");
            }
        }

        // Defaults to Primary, so a freshly created override already carries a display type before
        // OverrideDisplayInfo is turned on.
        private ActionButtonOverrideType overridedType = ActionButtonOverrideType.Primary;
        [PropertyClassification(20, "Display type", new string[] { "Display Information" })]
        [PropertyHiddenByValueAttribute("OverrideDisplayInfo", false)]
        [WritableValue]
        public ActionButtonOverrideType OverridedType
        {
            get { return overridedType; }
            set {
                if (overridedType == value)
                    return;

                overridedType = value;
                OnPropertyChanged("OverridedType"); 
            }
        }

        // Stored as given with no range check, so zero and negative values pass through unchanged.
        private int overridedSortIndex = 0;
        [PropertyClassification(25, "Sort index", new string[] { "Display Information" })]
        [PropertyHiddenByValueAttribute("OverrideDisplayInfo", false)]
        [WritableValue]
        public int OverridedSortIndex
        {
            get { return overridedSortIndex; }
            set {
                if (overridedSortIndex == value)
                    return;

                overridedSortIndex = value;
                OnPropertyChanged("OverridedSortIndex"); 
            }
        }

        private string overridedActionName = string.Empty;
        [PropertyClassification(30, "Action name", new string[] { "Display Information" })]
        [PropertyHiddenByValueAttribute("OverrideDisplayInfo", false)]
        [WritableValue]
        public string OverridedActionName
        {
            get { return overridedActionName; }
            set {
                if (overridedActionName == value)
                    return;

                overridedActionName = value; 
                OnPropertyChanged("OverridedActionName");
            }
        }

        private bool showInCategory = false;
        [PropertyClassification(40, "Show in category", new string[] { "Display Information" })]
        [PropertyHiddenByValueAttribute("OverrideDisplayInfo", false)]
        [WritableValue]
        public bool ShowInCategory
        {
            get { return showInCategory; }
            set {
                if (showInCategory == value)
                    return;

                showInCategory = value;
                OnPropertyChanged("ShowInCategory");
            }
        }

        private string overridedCategory = string.Empty;
        [PropertyClassification(50, "Category name", new string[] { "Display Information" })]
        [PropertyHiddenByValueAttribute("OverrideDisplayInfo", false)]
        [WritableValue]
        [PropertyHiddenByValueAttribute("ShowInCategory", false)]
        public string OverridedCategory
        {
            get { return overridedCategory; }
            set {
                if (overridedCategory == value)
                    return;

                overridedCategory = value;
                OnPropertyChanged("OverridedCategory"); 
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        // Checks for subscribers first because invoking an event that has no handlers throws a
        // NullReferenceException.
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region object overrides

        // The category matches when the two strings are equal by ordinal, case-sensitive
        // comparison, or when both are null, empty or whitespace; the name must be exactly equal,
        // with no blank equivalence. Example: an empty originalCategory matches a null
        // action.Category, but " " does not match "Admin", and "admin" does not match "Admin".
        internal bool IsMatch(ActionHeader action)
        {
            if (action == null)
                return false;

            return (this.originalCategory == action.Category || (string.IsNullOrWhiteSpace(this.originalCategory) && string.IsNullOrWhiteSpace(action.Category))) && this.originalActionName == action.Name;
        }

        // Applies the same category and name rule as the ActionHeader overload, so both kinds of
        // action match one override in the same way.
        internal bool IsMatch(BaseActionType action)
        {
            if (action == null)
                return false;

            return (this.originalCategory == action.Category || (string.IsNullOrWhiteSpace(this.originalCategory) && string.IsNullOrWhiteSpace(action.Category))) && this.originalActionName == action.Name;
        }

        // Example: category "Admin" with name "Delete" gives "Admin.Delete"; a blank category with
        // name "Save" gives "Save"; a blank name with a blank category gives "[no action]".
        public override string ToString()
        {
            string toString = string.IsNullOrWhiteSpace(this.originalActionName) ? "[no action]" : this.originalActionName;
            // A category made only of whitespace is left out entirely, so no leading dot or stray
            // spaces appear in the label.
            if (!string.IsNullOrWhiteSpace(this.originalCategory))
                toString = this.originalCategory + "." + toString;

            return toString;
        }
        #endregion

        #region Public methods

        // Returns false for a null group or a null inner Action before delegating, so the overload
        // picked for Action's type never receives null from this path.
        public bool IsMatch(GroupAction groupAction)
        {
            if(groupAction == null || groupAction.Action==null)
                return false;

            return this.IsMatch(groupAction.Action);
        }

        #endregion
    }
}

#pragma warning restore 1591
