/*
 * Variant of the list base that hands out only one selected item. It declares the list and
 * selection inputs for both array and non-array DT, typed by the element type when DT is an array.
 * Its outputs carry a single value, which GetSingleValue takes from the first element of GetValue.
 * ConsumeData, validation and the flags come unchanged from ListDataContentBase.
 */
using DecisionsFramework.Design.Flow.Mapping;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Components
{
    public abstract class ListSingleOutputDataContentBase<CT, DT> : ListDataContentBase<CT, DT> where CT : FrameworkElement, new()
    {
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptions = new List<DataDescription>();

                // For DT string[] both inputs are typed string; for a non-array DT, DT itself is
                // used.
                Type dataType = typeof(DT);
                if (typeof(DT).IsArray)
                {
                    dataType = typeof(DT).GetElementType();
                }

                if (!StaticListItems && !string.IsNullOrEmpty(DataName))
                {
                    dataDescriptions.Add(new DataDescription(dataType, DataName, true, false, true));
                }


                // The selection input passes false as the third argument where the list input
                // passes true, unlike the base class, which passes true for both.
                if (!StaticDefaultItem && !OutputOnly && !string.IsNullOrEmpty(SelectedItemsDataName))
                {
                    dataDescriptions.Add(new DataDescription(dataType, SelectedItemsDataName, false, false, true));
                }

                // Returns null rather than an empty array when nothing is declared.
                if (dataDescriptions.Count > 0)
                    return dataDescriptions.ToArray();
                else
                    return null;
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var _selectedItemsDataName = SelectedItemsDataName;
                var relevantDataNames = new List<string>();
                if (RequiredOnOutputs != null && RequiredOnOutputs.Any())
                    relevantDataNames.AddRange(RequiredOnOutputs);

                if (OptionalOnOutputs != null && OptionalOnOutputs.Any())
                    relevantDataNames.AddRange(OptionalOnOutputs);

                var pathNames = relevantDataNames.ToArray();

                if (string.IsNullOrEmpty(_selectedItemsDataName) || pathNames.Length == 0)
                    return new OutcomeScenarioData[0];

                // Outputs are declared as one element-typed value with the flag false, where the
                // base class declares a list.
                var returnType = typeof(DT);
                if (typeof(DT).IsArray)
                    returnType = typeof(DT).GetElementType();

                // One scenario per required path, then per optional path, as in the base class.
                var ret = pathNames.Select(path =>
                {
                    return new OutcomeScenarioData(path,
                        new DataDescription[] {
                        new DataDescription(returnType, _selectedItemsDataName, false, false, false)
                    });
                })
                .ToArray();

                return ret;
            }
        }

        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            var ret = new Dictionary<string, object>();

            if (
                    (RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1) ||
                    (OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1)
                )
            {
                // GetSingleValue is evaluated twice; a null first element, or an empty list, adds
                // nothing.
                if (GetSingleValue() != null && !string.IsNullOrEmpty(SelectedItemsDataName))
                {
                    ret.Add(SelectedItemsDataName, GetSingleValue());
                }
            }

            return ret;
        }

        public override Dictionary<string, Dictionary<string, object>> ProduceData(string[] outcomePaths)
        {
            var ret = new Dictionary<string, Dictionary<string, object>>();

            if (!string.IsNullOrWhiteSpace(SelectedItemsDataName))
            {
                // Computed once and shared by every relevant path; a null value is still added.
                object selectedItems = GetSingleValue();
                string[] relevantPaths = (outcomePaths ?? new string[0])
                    .Where(p =>
                    (RequiredOnOutputs ?? new string[0]).Contains(p) ||
                    (OptionalOnOutputs ?? new string[0]).Contains(p)
                    ) // If not required or optional, then is ignored.
                    .ToArray();

                foreach (var path in outcomePaths ?? new string[0])
                {
                    if (!relevantPaths.Contains(path))
                    {
                        continue;
                    }

                    ret[path] = new Dictionary<string, object>();
                    ret[path][SelectedItemsDataName] = selectedItems;
                }
            }

            return ret;
        }

        protected object GetSingleValue()
        {
            // Strings are excluded because a string is itself an IEnumerable of chars and would
            // yield its first character. For a value of { "a", "b" } the result is "a"; an empty
            // collection or a non-enumerable value gives null.
            var coll = GetValue() as IEnumerable;
            if (coll == null || coll is string)
                return null;

            return coll.OfType<object>().FirstOrDefault();
        }

        public ListSingleOutputDataContentBase(Size defaultSize) : base(defaultSize)
        {
        }
    }
}
