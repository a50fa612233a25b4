// Stand-in for the outside framework's user-defined data type entities (DecisionsFramework.Design.DataStructure).
namespace DecisionsFramework.Design.DataStructure
{
    /// <summary>A data structure defined by users at run time.</summary>
    public class DefinedDataStructure
    {
        public string Name { get; set; }
    }

    /// <summary>An enumeration defined by users at run time.</summary>
    public class EnumDataType
    {
        public string Name { get; set; }
    }

    /// <summary>A .NET type registered as a data type.</summary>
    public class NativeDataType
    {
        public string Name { get; set; }
    }
}
