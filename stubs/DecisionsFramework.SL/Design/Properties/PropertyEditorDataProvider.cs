// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): editor attribute that also hands its editor a dictionary of settings.
using System.Collections.Generic;

namespace DecisionsFramework.Design.Properties
{
    public abstract partial class PropertyEditorDataProviderAttribute : PropertyEditorAttribute
    {
        protected PropertyEditorDataProviderAttribute(string editorClassName)
            : base(editorClassName)
        {
        }

        public abstract Dictionary<string, object> GetEditorData(object target, MemberInformation member);
    }
}
