// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the plain [EnumEditor] form
// (the client's own classes use it without arguments), beside the (editorType, allowEmpty) form.
namespace DecisionsFramework.Design.Properties
{
    public partial class EnumEditorAttribute
    {
        public EnumEditorAttribute()
        {
        }
    }
}
