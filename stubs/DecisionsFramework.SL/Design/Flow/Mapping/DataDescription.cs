// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): describes a piece of data
// a flow, rule or form takes or gives (its type, name, and whether it is a list or may be null). Its text is
// its name (a form rule input shows it and is matched by it).
namespace DecisionsFramework.Design.Flow.Mapping
{
    public partial class DataDescription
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
        public string DisplayName { get; set; }
        /// <summary>Kept out of the fields offered for text merge.</summary>
        public bool IsHiddenForMerge { get; set; }
        /// <summary>Position among the fields of the same level.</summary>
        public int SortIndex { get; set; }
        public bool IsList { get; set; }
        public bool CanBeNull { get; set; }
        public bool IsOptional { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The type of a piece of data, as the flow engine names it.</summary>
    public partial class DecisionsType
    {
        /// <summary>The .NET type behind this type, or null for a type defined only in the platform.</summary>
        public virtual System.Type GetNativeType()
        {
            return null;
        }
    }

    /// <summary>A data type that is a .NET type.</summary>
    public partial class DecisionsNativeType : DecisionsType
    {
        public DecisionsNativeType(System.Type type)
        {
            NativeType = type;
        }

        /// <summary>For reading a saved type back (see TypeName).</summary>
        private DecisionsNativeType()
        {
        }

        public System.Type NativeType { get; private set; }

        /// <summary>The type's assembly-qualified name: what a saved form keeps of it.</summary>
        public string TypeName
        {
            get { return NativeType == null ? null : NativeType.AssemblyQualifiedName; }
            set { NativeType = value == null ? null : DecisionsFramework.Utilities.TypeUtilities.FindTypeByFullName(value); }
        }

        public override System.Type GetNativeType()
        {
            return NativeType;
        }
    }
}
