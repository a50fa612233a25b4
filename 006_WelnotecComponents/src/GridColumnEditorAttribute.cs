/*
 * Attribute that attaches a grid-column editor to a property or field and hands it the data it
 * needs. The editor is named by its assembly-qualified type name. GetEditorData enables adding,
 * deleting, editing and reordering, disables sorting, and reads the values of two properties,
 * named at construction, from the target object.
 */
using System;
using System.Collections.Generic;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.Data;
using DecisionsFramework.Design.Properties.Attributes;

namespace Welnotec.Components
{
    [AttributeUsage(AttributeTargets.Property|AttributeTargets.Field)]
    class GridColumnEditorAttribute : PropertyEditorDataProviderAttribute
    {
        string fieldsPropertyName,fieldTypesPropertyName;
        public GridColumnEditorAttribute(string fieldsPropertyName,string fieldTypesPropertyName)
            : base("Welnotec.Components.Editors.GridColumnEditor,Welnotec.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")
        {
            this.fieldsPropertyName=fieldsPropertyName;
            this.fieldTypesPropertyName = fieldTypesPropertyName;
        }


        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            values["DisableAdd"] = false;
            values["DisableDelete"] = false;
            values["DisableEdit"] = false;
            values["DisableMoveUpDown"] = false;
            values["SortOrder"] = ArraySortOrder.DoesNotAllowSorting;
            // The property names are resolved against the target each time editor data is
            // requested, so the editor receives the current field lists.
            values["fields"] = DataUtilities.GetValue(target, fieldsPropertyName);
            values["types"] =DataUtilities.GetValue(target,fieldTypesPropertyName);
            return values;

        }
    }
}
