/*
 * Attribute that attaches a row-link text editor to a property or field, naming it by its
 * assembly-qualified type name plus a second identifier. GetEditorData passes the editor the
 * current value of the named fields property on the target, along with the formatting flag, which
 * defaults to false.
 */
using System;
using System.Collections.Generic;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.Data;


namespace Welnotec.Components
{
    [AttributeUsage(AttributeTargets.Property|AttributeTargets.Field)]
    class RowLinkTextEditorAttribute : PropertyEditorDataProviderAttribute
    {
        string fieldsPropertyName;
        bool allowFormatting;
        public RowLinkTextEditorAttribute(string fieldsPropertyName,bool allowFormatting=false)
            : base("Welnotec.Components.Editors.RowLinkTextEditor,Welnotec.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "RowLinkTextEditor")
        {
            this.fieldsPropertyName = fieldsPropertyName;
            this.allowFormatting = allowFormatting;
        }


        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            // Read from the target on each request, not at construction.
            values["fields"] = DataUtilities.GetValue(target, fieldsPropertyName);
            values["allowFormatting"] = allowFormatting;
            return values;
        }
    }
}
