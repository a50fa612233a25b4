/*
 * Base for form components that take a list of items in and hand the selected items out along
 * chosen outcome paths. InputData declares, for array DT only, the list input under DataName and
 * the selected-items input under SelectedItemsDataName. ConsumeData reads those same keys, storing
 * the list with SetValue and passing the selection to the subclass's SetSelectedValues.
 * OutcomeScenarios and both ProduceData overloads attach the GetValue result under
 * SelectedItemsDataName to each path listed in RequiredOnOutputs or OptionalOnOutputs. The
 * StaticListItems and StaticDefaultItem flags switch off the data-driven inputs, and
 * GetValidationIssues reports missing names, inconsistent sizes and unselected paths as fatal.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using DecisionsFramework.Design.Flow.Mapping;
using System.Linq;
using System.Collections;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Utilities;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Components
{
    [Writable]
    public abstract class ListDataContentBase<CT, DT> : DataContentBase<CT, DT> where CT : FrameworkElement, new()
    {
        /// <summary>
        /// When true, the list is not fed from flow data: InputData omits the DataName input,
        /// ConsumeData skips both DataName and DefaultValue, and validation no longer requires
        /// DataName.
        /// </summary>
        private bool staticListItems;

        /// <summary>
        /// When true, InputData omits the selected-items input; ConsumeData still applies a
        /// selection if the key is present in the data.
        /// </summary>
        private bool staticDefaultItem;

        private DT items;

        [PropertyHidden]
        //Static Input doesn't play well with lists and shouldn't be an option.
        public override bool StaticInput
        {
            get
            {
                return base.StaticInput;
            }
            set
            {
                base.StaticInput = value;
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Static List Items", new string[] { "List Data" })]
        public bool StaticListItems
        {
            get
            {
                return staticListItems;
            }
            set
            {
                staticListItems = value;
                OnPropertyChanged("StaticListItems");
            }
        }

        [WritableValue]
        [PropertyClassification(7, "Static Default Item", new string[] { "List Data"})]
        public virtual bool StaticDefaultItem
        {
            get
            {
                return staticDefaultItem;
            }
            set
            {
                staticDefaultItem = value;
                base.OnPropertyChanged("StaticDefaultItem");
            }
        }

        [WritableValue]
        public virtual DT Items
        {
            get
            {
                return items;
            }
            // Stored without raising a property change.
            set
            {
                items = value;
            }
        }

        /// <summary>
        /// Re-declared only to attach the list-data category, the data picker editor and the
        /// hide-by-StaticListItems rule; the value itself lives in the base property.
        /// </summary>
        [WritableValue]
        [PropertyClassification(6, "List Items Data Name", new string[] { "List Data" })]
        [PropertyHiddenByValue("StaticListItems", true, true)]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public new string DataName
        {
            get
            {
                return base.DataName;
            }
            set
            {
                base.DataName = value;
            }
        }

        private string selectedItemsDataName;
        [WritableValue]
        [PropertyClassification(9, "Selected Items Data Name", new string[] { "List Data" })]
        public string SelectedItemsDataName
        {
            get
            {
                // With no explicit name, falls back to "selected " plus DataName, e.g. DataName
                // "Colors" gives "selected Colors", so the getter never returns null or empty.
                if (string.IsNullOrEmpty(selectedItemsDataName))
                    return "selected " + DataName;

                return selectedItemsDataName;
            }
            set
            {
                selectedItemsDataName = value;
                OnPropertyChanged("SelectedItemsDataName");
            }
        }

        /// <summary>
        /// Receives the selection read by ConsumeData; this may be default(DT) when the key held a
        /// null or an unconvertible value.
        /// </summary>
        protected abstract void SetSelectedValues(DT value);

        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptions = new List<DataDescription>();

                // A non-array DT declares no inputs and an empty array is returned;
                // ListSingleOutputDataContentBase overrides this to handle that case.
                if (typeof(DT).IsArray)
                {
                    Type elementType = typeof(DT).GetElementType();

                    if (!StaticListItems && !string.IsNullOrEmpty(DataName))
                    {
                        dataDescriptions.Add(new DataDescription(elementType, DataName, true, false, true));
                    }


                    if (!StaticDefaultItem && !OutputOnly && !string.IsNullOrEmpty(SelectedItemsDataName))
                    {
                        dataDescriptions.Add(new DataDescription(elementType, SelectedItemsDataName, true, false, true));
                    }
                }

                return dataDescriptions.ToArray();
            }
        }

        public override void ConsumeData(IDictionary<string, object> data)
        {
            // Flow data under DataName wins; otherwise a non-null DefaultValue is applied; with
            // StaticListItems set, neither touches the current value.
            if (!string.IsNullOrEmpty(DataName) && data.ContainsKey(DataName) && !StaticListItems)
            {
                SetValue((DT)data[DataName]);
            }
            else
            {
                if (DefaultValue != null && !StaticListItems)
                {
                    SetValue(DefaultValue);
                }
            }

            if (!string.IsNullOrEmpty(SelectedItemsDataName) && data.ContainsKey(SelectedItemsDataName))
            {
                var val = data[SelectedItemsDataName];
                // Starts as default(DT), so SetSelectedValues is still called, with null for an
                // array DT, when the value cannot be used.
                DT selectedValue = default(DT);

                if (val is DT)
                {
                    selectedValue = (DT)val;
                }
                else
                {
                    // A single element is wrapped into a one-item array: with DT string[] and a
                    // value "Red", the selection becomes a string[] holding "Red".
                    if(typeof(DT).IsArray && val != null)
                    {
                        Type elementType = typeof(DT).GetElementType();
                        if(elementType.IsAssignableFrom(val.GetType()))
                        {
                            Array arr = Array.CreateInstance(elementType, 1);
                            arr.SetValue(val, 0);

                            // Guards the cast: for a DT such as int[,], the created int[] is not
                            // assignable and the selection stays default.
                            if(typeof(DT).IsAssignableFrom(arr.GetType()))
                                selectedValue = (DT)(object)arr;
                        }
                    }
                }

                SetSelectedValues(selectedValue);
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // One scenario per name in RequiredOnOutputs, then per name in OptionalOnOutputs;
                // a path listed in both yields two scenarios.
                var _selectedItemsDataName = SelectedItemsDataName;
                var relevantDataNames = new List<string>();
                if (RequiredOnOutputs != null && RequiredOnOutputs.Any())
                    relevantDataNames.AddRange(RequiredOnOutputs);

                if (OptionalOnOutputs != null && OptionalOnOutputs.Any())
                    relevantDataNames.AddRange(OptionalOnOutputs);

                var pathNames = relevantDataNames.ToArray();

                // No selected-items name or no chosen path means no scenarios at all.
                if (string.IsNullOrEmpty(_selectedItemsDataName) || pathNames.Length == 0)
                    return new OutcomeScenarioData[0];

                // Each scenario declares one output named SelectedItemsDataName, typed by the
                // element type and flagged as a list when DT is an array.
                var returnType = typeof(DT);
                bool isList = false;
                if (typeof(DT).IsArray)
                {
                    returnType = typeof(DT).GetElementType();
                    isList = true;                    
                }

                var ret = pathNames.Select(path =>
                {
                    return new OutcomeScenarioData(path,
                        new DataDescription[] { 
                        new DataDescription(returnType, _selectedItemsDataName, isList, false, false)
                    });
                })
                .ToArray();

                return ret;
            }
        }

        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            var ret = new Dictionary<string, object>();

            // Array.IndexOf matches paths exactly and case-sensitively; paths in neither output
            // list get an empty dictionary.
            if (
                    (RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1) ||
                    (OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1)
                )
            {
                // A null value is left out entirely rather than added as null.
                if (GetValue() != null && !string.IsNullOrEmpty(SelectedItemsDataName))
                {
                    ret.Add(SelectedItemsDataName, GetValue());
                }
            }

            return ret;
        }

        public override Dictionary<string, Dictionary<string, object>> ProduceData(string[] outcomePaths)
        {
            var ret = new Dictionary<string, Dictionary<string, object>>();

            if (!string.IsNullOrWhiteSpace(SelectedItemsDataName))
            {
                DT selectedItems = GetValue();
                string[] relevantPaths = (outcomePaths ?? new string[0])
                    .Where(p =>
                    (RequiredOnOutputs ?? new string[0]).Contains(p) ||
                    (OptionalOnOutputs ?? new string[0]).Contains(p)
                    ) // If not required or optional, then is ignored.
                    .ToArray();

                // Iterates in the caller's order; a repeated path simply rewrites its entry, and a
                // null array yields an empty result.
                foreach (var path in outcomePaths ?? new string[0])
                {
                    if (!relevantPaths.Contains(path))
                    {
                        continue;
                    }

                    ret[path] = new Dictionary<string, object>();
                    // Unlike the single-path overload, a null GetValue result is still added for
                    // each relevant path.
                    ret[path][SelectedItemsDataName] = selectedItems;
                }
            }

            return ret;
        }

        public ListDataContentBase(Size defaultSize) : base(defaultSize)
        {
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // All issues are Fatal, and every check runs, so several can be reported at once.
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (string.IsNullOrEmpty(DataName) && (!StaticListItems))
            {
                issues.Add(new ValidationIssue(DataName, "List Items Data Name cannot be empty", null, BreakLevel.Fatal, "DataName"));
            }

            if (string.IsNullOrEmpty(SelectedItemsDataName))
            {
                issues.Add(new ValidationIssue(SelectedItemsDataName, "Selected Items Data Name cannot be empty", null, BreakLevel.Fatal, "SelectedItemsDataName"));
            }

            if (SetMaxSize)
            {
                // NaN counts as unset, so enabling SetMaxSize without a maximum is reported; e.g.
                // Width 200 with Maximum Width 150 is rejected.
                if (double.IsNaN(RequestedMaxWidth) || RequestedMaxWidth < RequestedWidth)
                {
                    issues.Add(new ValidationIssue(RequestedMaxWidth, "Maximum Width should be greater than Width", null, BreakLevel.Fatal, "RequestedMaxWidth"));
                }

                if (double.IsNaN(RequestedMaxHeight) || RequestedMaxHeight < RequestedHeight)
                {
                    issues.Add(new ValidationIssue(RequestedMaxHeight, "Maximum Height should be greater than Height", null, BreakLevel.Fatal, "RequestedMaxHeight"));
                }
            }

            if (SetMinSize)
            {
                // Same pattern for the minimum: a Minimum Width of 250 against a Width of 200 is
                // rejected.
                if (double.IsNaN(RequestedMinWidth) || RequestedMinWidth > RequestedWidth)
                {
                    issues.Add(new ValidationIssue(RequestedMinWidth, "Maximum Width should be less than Width", null, BreakLevel.Fatal, "RequestedMinWidth"));
                }

                if (double.IsNaN(RequestedMinHeight) || RequestedMinHeight > RequestedHeight)
                {
                    issues.Add(new ValidationIssue(RequestedMinHeight, "Maximum Height should be less than Height", null, BreakLevel.Fatal, "RequestedMinHeight"));
                }
            }

            // Path checks apply only when OutcomePaths is set; an empty set flags both output
            // lists, otherwise at least one path must be chosen as Required or Optional.
            if (OutcomePaths != null)
            {
                if (ArrayUtilities.IsEmpty(OutcomePaths))
                {
                    issues.Add(new ValidationIssue(OutcomePaths, "No OutCome Paths to Select", null, BreakLevel.Fatal, "RequiredOnOutputs"));
                    issues.Add(new ValidationIssue(OutcomePaths, "No OutCome Paths to Select", null, BreakLevel.Fatal, "OptionalOnOutputs"));
                }
                else
                {
                    if (ArrayUtilities.IsEmpty(RequiredOnOutputs) && ArrayUtilities.IsEmpty(OptionalOnOutputs))
                    {
                        issues.Add(new ValidationIssue(RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Fatal, "NotUsedOnOutputs"));
                    }
                }
            }

            return issues.ToArray();
        }
    }
}
