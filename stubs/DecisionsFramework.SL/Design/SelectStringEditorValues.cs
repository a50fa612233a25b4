// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the list a select-string
// editor offers: by default the string values of the target's SourcePropertyName property; attributes
// that compute their list (as the form designer's default tab editor does) override GetValues.
using System.Collections;
using System.Linq;

namespace DecisionsFramework.Design.Properties
{
    public partial class SelectStringEditorAttribute
    {
        /// <summary>The values offered for the member of the target.</summary>
        public string[] GetSelectableValues(object target, MemberInformation member)
        {
            return GetValues(target, member) ?? new string[0];
        }

        protected virtual string[] GetValues(object target, MemberInformation member)
        {
            if (target == null || string.IsNullOrEmpty(SourcePropertyName))
                return new string[0];
            System.Reflection.PropertyInfo source = target.GetType().GetProperty(SourcePropertyName);
            IEnumerable values = source == null ? null : source.GetValue(target, null) as IEnumerable;
            return values == null ? new string[0] : values.Cast<object>().Where(v => v != null).Select(v => v.ToString()).ToArray();
        }
    }

    public partial class EditorInformation
    {
        public string Description { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.Mapping
{
    public partial class FormInputDataDescription
    {
        /// <summary>The outcomes of the form that hand this input on.</summary>
        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        public string[] OutputScenarios { get; set; }
    }
}
