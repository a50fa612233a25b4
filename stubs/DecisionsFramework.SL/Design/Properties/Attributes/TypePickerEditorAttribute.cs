// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the attribute that puts the type
// picker (Welnotec.Editors.TypePickerEditor) on a property; the editor reads the category as configuration value "Type".
using System;
using System.Collections.Generic;

namespace DecisionsFramework.Design.Properties.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class TypePickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public TypePickerEditorAttribute(TypeCategory typeCategory)
            : base(ClientEditors.Name("TypePickerEditor"))
        {
            TypeCategory = typeCategory;
        }

        public TypeCategory TypeCategory { get; set; }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string, object> { { "Type", (int)TypeCategory } };
        }
    }
}
