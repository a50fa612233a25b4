// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): describes a piece of data
// a flow, rule or form takes or gives (its type, name, and whether it is a list or may be null).
namespace DecisionsFramework.Design.Flow.Mapping
{
    public class DataDescription
    {
        public DataDescription()
        {
        }

        public DataDescription(DecisionsType type, string name, bool isList, bool canBeNull, bool isOptional)
        {
            Type = type;
            Name = name;
            IsList = isList;
            CanBeNull = canBeNull;
            IsOptional = isOptional;
        }

        public DecisionsType Type { get; set; }
        public string Name { get; set; }
        public bool IsList { get; set; }
        public bool CanBeNull { get; set; }
        public bool IsOptional { get; set; }
    }

    /// <summary>The type of a piece of data, as the flow engine names it.</summary>
    public class DecisionsType
    {
    }

    /// <summary>A data type that is a .NET type.</summary>
    public class DecisionsNativeType : DecisionsType
    {
        public DecisionsNativeType(System.Type type)
        {
            NativeType = type;
        }

        public System.Type NativeType { get; private set; }
    }
}
