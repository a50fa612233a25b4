using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Components
{
    /// <summary>
    /// Base of the list components (list, check box list, link list, tree, drop down). The items
    /// come from the static Items or, at run time, from the list the flow hands in under
    /// InputDataName; each is shown by its DisplayField (or its text). The default selection is
    /// static or comes in under SelectedItemDataName, and the selection goes out under that name
    /// on the outcome paths chosen as required or optional: one item when IsSingleSelect, else an
    /// array. A list held in a ListBox is filled and read here; other contents override
    /// SetItemsSource, SetSelectedItems and GetSelectedItems.
    /// </summary>
    [Writable]
    public abstract class ListBase<T> : ContentBase<T>, ISilverFormDataProducer, ISilverFormDataConsumer where T : FrameworkElement, new()
    {
        private bool staticListItems = true;
        private string[] items;
        private bool staticDefaultItem;
        private string[] defaultItems;
        private string displayField;
        private DecisionsType type = new DecisionsNativeType(typeof(string));
        private string inputDataName;
        private string selectedItemDataName;
        private bool outputOnly;
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;
        private string[] outcomePaths;
        private bool consuming;

        protected ListBase(Size defaultSize)
            : base(defaultSize)
        {
        }

        /// <summary>
        /// At run time a selection the user makes raises ValueChanged and SelectionChanged to the
        /// form, so the rules it triggers run.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (!IsInRuntimeMode)
                return;
            var selector = TypedContent as Selector;
            if (selector != null)
            {
                selector.SelectionChanged -= OnSelectionChanged;
                selector.SelectionChanged += OnSelectionChanged;
            }
            var combo = TypedContent as SilverComboBox;
            if (combo != null)
            {
                combo.SelectionChanged -= OnSelectionChanged;
                combo.SelectionChanged += OnSelectionChanged;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!consuming)
                SilverFormEvents.RaiseSilverFormEvents(this, SilverFormEvents.ValueChanged, SilverFormEvents.SelectionChanged);
        }

        /// <summary>
        /// Single (one item), Multiple or List (an array), Complex or Event.
        /// </summary>
        public abstract OutputSelectionType GetOutputType();

        /// <summary>
        /// True when one item goes out rather than an array: for Single and Event.
        /// </summary>
        [PropertyHidden]
        public bool IsSingleSelect
        {
            get
            {
                var outputType = GetOutputType();
                return outputType == OutputSelectionType.Single || outputType == OutputSelectionType.Event;
            }
        }

        #region Input settings

        [WritableValue]
        [PropertyClassification(0, "Static List Items", "Input Data")]
        public virtual bool StaticListItems
        {
            get { return staticListItems; }
            set { ChangeProperty(ref staticListItems, value, "StaticListItems", "InputData"); }
        }

        [WritableValue]
        [PropertyClassification(1, "List Items", "Input Data")]
        [PropertyHiddenByValue("StaticListItems", true, false)]
        public virtual string[] Items
        {
            get { return items ?? new string[0]; }
            set { ChangeProperty(ref items, value, "Items"); }
        }

        [WritableValue]
        [PropertyClassification(1, "Data Name", "Input Data")]
        [PropertyHiddenByValue("StaticListItems", true, true)]
        public virtual string InputDataName
        {
            get { return inputDataName; }
            set { ChangeProperty(ref inputDataName, value, "InputDataName", "InputData"); }
        }

        [WritableValue]
        [PropertyClassification(2, "Type", "Input Data")]
        [PropertyHiddenByValue("StaticListItems", true, true)]
        [DecisionsTypePickerEditor(true)]
        public virtual DecisionsType Type
        {
            get { return type; }
            set { ChangeProperty(ref type, value, "Type", "InputData", "OutcomeScenarios"); }
        }

        /// <summary>
        /// Field of each bound item shown as its text; empty shows the item's own text.
        /// </summary>
        [WritableValue]
        [PropertyClassification(3, "Display Field", "Input Data")]
        [PropertyHiddenByValue("StaticListItems", true, true)]
        public virtual string DisplayField
        {
            get { return displayField; }
            set { ChangeProperty(ref displayField, value, "DisplayField"); }
        }

        [WritableValue]
        [PropertyClassification(4, "Static Default Item", "Input Data")]
        public virtual bool StaticDefaultItem
        {
            get { return staticDefaultItem; }
            set { ChangeProperty(ref staticDefaultItem, value, "StaticDefaultItem", "InputData"); }
        }

        /// <summary>
        /// Texts of the items selected when the form opens, with Static Default Item on.
        /// </summary>
        [WritableValue]
        [PropertyClassification(5, "Default Items", "Input Data")]
        [PropertyHiddenByValue("StaticDefaultItem", false, true)]
        public string[] DefaultItems
        {
            get { return defaultItems ?? new string[0]; }
            set { ChangeProperty(ref defaultItems, value, "DefaultItems"); }
        }

        #endregion

        #region Output settings

        /// <summary>
        /// Name of the selection, both as it goes out and as the default selection comes in.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Selected Item Data Name", "Output Data")]
        public string SelectedItemDataName
        {
            get { return selectedItemDataName; }
            set { ChangeProperty(ref selectedItemDataName, value, "SelectedItemDataName", "InputData", "OutcomeScenarios"); }
        }

        [PropertyHidden]
        public override string DataName
        {
            get { return SelectedItemDataName; }
            set { SelectedItemDataName = value; }
        }

        /// <summary>
        /// With Output Only on, no default selection is taken in.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Output Only", "Output Data")]
        public virtual bool OutputOnly
        {
            get { return outputOnly; }
            set { ChangeProperty(ref outputOnly, value, "OutputOnly", "InputData"); }
        }

        [WritableValue]
        [PropertyClassification(2, "Required Outcome Scenarios", "Output Data")]
        [StringList("OutcomePaths", "no outcome paths")]
        public virtual string[] RequiredOnOutputs
        {
            get { return requiredOnOutputs; }
            set
            {
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value)) return;
                requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");
                // A path is required or optional, never both.
                var optional = (optionalOnOutputs ?? new string[0]).Except(requiredOnOutputs ?? new string[0]).ToArray();
                if (optional.Length != (optionalOnOutputs ?? new string[0]).Length) OptionalOnOutputs = optional;
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Optional Outcome Scenarios", "Output Data")]
        [StringList("OutcomePaths", "no outcome paths")]
        public virtual string[] OptionalOnOutputs
        {
            get { return optionalOnOutputs; }
            set
            {
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value)) return;
                optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                var required = (requiredOnOutputs ?? new string[0]).Except(optionalOnOutputs ?? new string[0]).ToArray();
                if (required.Length != (requiredOnOutputs ?? new string[0]).Length) RequiredOnOutputs = required;
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        /// <summary>
        /// The form's outcome paths in neither list; setting it takes the given paths out of both.
        /// </summary>
        [PropertyClassification(4, "Not Used Outcome Scenarios", "Output Data")]
        [StringList("OutcomePaths", "no outcome paths")]
        public virtual string[] NotUsedOnOutputs
        {
            get
            {
                var used = (requiredOnOutputs ?? new string[0]).Concat(optionalOnOutputs ?? new string[0]).ToArray();
                return OutcomePaths.Where(p => !used.Contains(p)).ToArray();
            }
            set
            {
                var notUsed = value ?? new string[0];
                var required = (requiredOnOutputs ?? new string[0]).Except(notUsed).ToArray();
                var optional = (optionalOnOutputs ?? new string[0]).Except(notUsed).ToArray();
                if (required.Length != (requiredOnOutputs ?? new string[0]).Length) RequiredOnOutputs = required;
                if (optional.Length != (optionalOnOutputs ?? new string[0]).Length) OptionalOnOutputs = optional;
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        /// <summary>
        /// The outbound scenario names of the hosting form, sorted, for the outcome lists' editors.
        /// </summary>
        [PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                var form = Extenders.GetProvidedStuff<ISilverForm>(this);
                if (form != null)
                    outcomePaths = form.OutboundScenarioNames;
                return (outcomePaths ?? new string[0]).OrderBy(p => p).ToArray();
            }
        }

        #endregion

        #region Data

        public virtual DataDescription[] InputData
        {
            get
            {
                var result = new List<DataDescription>();
                if (Type == null)
                    return result.ToArray();
                if (!StaticListItems && !string.IsNullOrWhiteSpace(InputDataName))
                    result.Add(new DataDescription(Type, InputDataName, true, false, false));
                if (!OutputOnly && !StaticDefaultItem && !string.IsNullOrWhiteSpace(SelectedItemDataName))
                    result.Add(new DataDescription(Type, SelectedItemDataName, !IsSingleSelect, true, true));
                return result.ToArray();
            }
        }

        public virtual OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                if (Type == null || string.IsNullOrWhiteSpace(SelectedItemDataName))
                    return new OutcomeScenarioData[0];
                // On a required path the selection can't be empty; on an optional one it can.
                var required = RequiredOnOutputs ?? new string[0];
                var optional = (OptionalOnOutputs ?? new string[0]).Except(required);
                return required.Select(path => new OutcomeScenarioData(path, new[] { new DataDescription(Type, SelectedItemDataName, !IsSingleSelect, false, false) }))
                    .Concat(optional.Select(path => new OutcomeScenarioData(path, new[] { new DataDescription(Type, SelectedItemDataName, !IsSingleSelect, true, true) })))
                    .ToArray();
            }
        }

        /// <summary>
        /// Fills the list from the static items or the bound list, then selects the default items.
        /// </summary>
        public virtual void ConsumeData(IDictionary<string, object> data)
        {
            consuming = true;
            try { FillFrom(data); }
            finally { consuming = false; }
        }

        private void FillFrom(IDictionary<string, object> data)
        {
            Tuple<string, object>[] source;
            object value;
            if (StaticListItems)
                source = Items.Select(s => Tuple.Create(s, (object)s)).ToArray();
            else if (!string.IsNullOrWhiteSpace(InputDataName) && data != null && data.TryGetValue(InputDataName, out value) && value != null)
                source = ToList(value).Select(item => Tuple.Create(GetDisplayText(item), item)).ToArray();
            else
                source = new Tuple<string, object>[0];
            SetItemsSource(source);

            if (StaticDefaultItem)
                SetSelectedItems(source.Where(s => DefaultItems.Contains(s.Item1)).ToArray());
            else if (!OutputOnly && !string.IsNullOrWhiteSpace(SelectedItemDataName) && data != null && data.TryGetValue(SelectedItemDataName, out value) && value != null)
                SetSelectedItems(ToList(value).Select(item => Tuple.Create(GetDisplayText(item), item)).ToArray());
        }

        /// <summary>
        /// The selection on a chosen outcome path: the first selected item when IsSingleSelect,
        /// else an array of the selected items typed as the first one; null with no selection.
        /// </summary>
        public virtual Dictionary<string, object> ProduceData(string outcomePath)
        {
            var result = new Dictionary<string, object>();
            if (string.IsNullOrWhiteSpace(SelectedItemDataName))
                return result;
            if (!(RequiredOnOutputs ?? new string[0]).Contains(outcomePath) && !(OptionalOnOutputs ?? new string[0]).Contains(outcomePath))
                return result;

            object[] selected = GetSelectedItems() ?? new object[0];
            if (selected.Length == 0)
                result[SelectedItemDataName] = null;
            else if (IsSingleSelect)
                result[SelectedItemDataName] = selected[0];
            else
            {
                Array array = Array.CreateInstance(selected[0].GetType(), selected.Length);
                Array.Copy(selected, array, selected.Length);
                result[SelectedItemDataName] = array;
            }
            return result;
        }

        /// <summary>
        /// Shows the items (Item1 is the text, Item2 the item handed on).
        /// </summary>
        public virtual void SetItemsSource(Tuple<string, object>[] source)
        {
            var list = TypedContent as ListBox;
            if (list == null)
                return;
            list.DisplayMemberPath = "Item1";
            list.ItemsSource = source ?? new Tuple<string, object>[0];
        }

        /// <summary>
        /// Selects the shown items whose text matches; with IsSingleSelect only the first match.
        /// </summary>
        public virtual void SetSelectedItems(Tuple<string, object>[] items)
        {
            var list = TypedContent as ListBox;
            if (list == null)
                return;
            var shown = (list.ItemsSource as IEnumerable<Tuple<string, object>>) ?? new Tuple<string, object>[0];
            var matches = shown.Where(s => (items ?? new Tuple<string, object>[0]).Any(i => i.Item1 == s.Item1)).ToArray();
            if (IsSingleSelect || list.SelectionMode == SelectionMode.Single)
            {
                list.SelectedItem = matches.FirstOrDefault();
                return;
            }
            list.SelectedItems.Clear();
            foreach (var match in matches)
                list.SelectedItems.Add(match);
        }

        /// <summary>
        /// The items handed on for the current selection.
        /// </summary>
        protected virtual object[] GetSelectedItems()
        {
            var list = TypedContent as ListBox;
            if (list == null)
                return new object[0];
            return list.SelectedItems.OfType<Tuple<string, object>>().Select(s => s.Item2).ToArray();
        }

        private static IEnumerable<object> ToList(object value)
        {
            if (value is string || !(value is IEnumerable))
                return new[] { value };
            return ((IEnumerable)value).Cast<object>().Where(item => item != null);
        }

        private string GetDisplayText(object item)
        {
            if (item == null)
                return string.Empty;
            if (!string.IsNullOrWhiteSpace(DisplayField) && !(item is string))
            {
                object shown = DataUtilities.GetValue(item, DisplayField);
                return shown == null ? string.Empty : shown.ToString();
            }
            return item.ToString();
        }

        #endregion

        #region Validation

        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            if (!StaticListItems && string.IsNullOrWhiteSpace(InputDataName))
                issues.Add(new ValidationIssue(this, "Data Name cannot be empty", null, BreakLevel.Fatal, "InputDataName"));
            ValidateOutcomePaths(issues);
            return issues.ToArray();
        }

        /// <summary>
        /// The selection needs a name and at least one outcome path to go out on.
        /// </summary>
        protected virtual void ValidateOutcomePaths(List<ValidationIssue> reasons)
        {
            if (ArrayUtilities.IsEmpty(RequiredOnOutputs) && ArrayUtilities.IsEmpty(OptionalOnOutputs))
                reasons.Add(new ValidationIssue(this, "You have to select at least one path as Required or Optional.", null, BreakLevel.Fatal, "NotUsedOnOutputs"));
            else if (string.IsNullOrWhiteSpace(SelectedItemDataName))
                reasons.Add(new ValidationIssue(this, "Selected Item Data Name cannot be empty", null, BreakLevel.Fatal, "SelectedItemDataName"));
        }

        #endregion
    }
}
