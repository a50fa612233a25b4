// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): enums of the property grid editors.
namespace DecisionsFramework.Design.Properties
{
    public enum SelectStringEditorType
    {
        Dropdown,
        Explicit_Refresh,
        AdhocDropDown,
        Combobox,
        Designer,
        Dictionary,
        DropDown,
        DropDownList,
        DropdownList,
        Editable,
        FormatString,
        ListOnly,
        RadioDropDown,
        UserEntry,
        Plain,
        ListBoxFullSize,
        ComboColorBox
    }

    public enum ObjectEditorType
    {
        EditButton,
        Basic,
        Full,
        ActionEditor,
        EvaluateEditor,
        InstanceAction,
        MenuAction
    }
}
