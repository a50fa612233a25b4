// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the kinds of types a type picker
// offers (editor configuration value "Type"), and where an element registration picker takes its folder from.
namespace DecisionsFramework.Design.Properties.Attributes
{
    public enum TypeCategory
    {
        All,
        Class,
        EntityTypes,
        EntityTypes_Folder,
        EnumTypes,
        Folder,
        Step
    }

    public enum GetElementRegistrationFrom
    {
        ElementData
    }
}
