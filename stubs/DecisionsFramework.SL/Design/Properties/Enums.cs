// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): enums of the property grid editors.
namespace DecisionsFramework.Design.Properties
{
    public enum SelectStringEditorType
    {
        Dropdown,
        Explicit_Refresh
    }

    public enum ObjectEditorType
    {
        EditButton
    }
}
