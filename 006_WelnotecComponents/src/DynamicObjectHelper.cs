/*
 * Looks up named values inside a DynamicObject's Data pairs and compares two DynamicObjects by
 * type and content. Lookups match a pair by exact, case-sensitive name and take the first match.
 * The single-object lookups throw when the name is absent, while the list builder skips objects
 * that lack it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Components
{
    public static class DynamicObjectHelper
    {
        public static Object GetValue(DynamicObject dynObj, string propertyName)
        {
            DataPair dp = dynObj.Data.FirstOrDefault(d => d.Name == propertyName);

            if (dp == null)
                throw new Exception("Property '" + propertyName + "' was not found on dynamic type");

            return dp.OutputValue;
        }

        public static Tuple<DynamicObject, String> GetItem(DynamicObject dynObj, string displayField)
        {
            DataPair dp = dynObj.Data.FirstOrDefault(d => d.Name == displayField);

            if (dp == null)
                throw new Exception("Property '" + displayField + "' was not found on dynamic type");

            // `as String` yields null when the value exists but is not a string; GetItems instead
            // converts the value with ToString.
            return Tuple.Create(dynObj, dp.OutputValue as String);
        }

        public static Tuple<DynamicObject, String>[] GetItems(IEnumerable<DynamicObject> dynObjects, string displayField)
        {
            // The array is sized to the input count, so an object with no pair named displayField
            // leaves its slot unfilled and a null entry remains at the end.
            Tuple<DynamicObject, String>[] items = new Tuple<DynamicObject, String>[dynObjects.Count()];
            int itemIndex = 0;

            foreach (DynamicObject dynObj in dynObjects)
                foreach (DataPair dp in dynObj.Data)
                    if (dp.Name == displayField)
                    {
                        // A null value becomes an empty string, and the break keeps only the first
                        // matching pair of each object.
                        items[itemIndex++] = Tuple.Create(dynObj, dp.OutputValue != null ? dp.OutputValue.ToString() : String.Empty);
                        break;
                    }

            return items;
        }

        public static bool AreEqual(DynamicObject a, DynamicObject b)
        {
            if (a == null && b == null)
                return true;

            if (a == null || b == null)
                return false;

            if (a.Type == null || b.Type == null)
                return false;

            // Both the runtime class of the type and its DefinitionId must match.
            if (a.Type.GetType() != b.Type.GetType() || a.Type.DefinitionId != b.Type.DefinitionId)
                return false;

            // Null Data is treated as empty and null pairs are dropped before the counts are
            // compared.
            DataPair[] aData = (a.Data ?? new DataPair[] { }).Where(x => x != null).ToArray();
            DataPair[] bData = (b.Data ?? new DataPair[] { }).Where(x => x != null).ToArray();

            if (aData.Length != bData.Length)
                return false;

            for (int i = 0; i < aData.Length; i++)
            {
                string key = aData[i].Name;
                // Pairs are matched by name, not position, so {X=1,Y=2} and {Y=2,X=1} compare
                // equal; the matched values are then compared with Object.Equals.
                DataPair bInnerPair = bData.FirstOrDefault(x => x.Name == key);

                if (bInnerPair == null)
                    return false;

                if (!Object.Equals(aData[i].OutputValue, bInnerPair.OutputValue))
                    return false;
            }

            return true;
        }
    }
}
