// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): an input a form declares
// (its name, type id and whether it is a list) and its data description, as the form designer's data
// toolbox reads them.
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Utilities;

namespace DecisionsFramework.Design.Flow.Mapping
{
    [Writable]
    public partial class FormInputDataDescription
    {
        [WritableValue]
        public string Name { get; set; }

        /// <summary>The full name of the input's type.</summary>
        [WritableValue]
        public string TypeId { get; set; }

        [WritableValue]
        public bool IsList { get; set; }

        /// <summary>The input as data: a .NET type when TypeId names a loaded one, else a type known by name.</summary>
        public DataDescription GetDataDescription()
        {
            System.Type native = TypeUtilities.FindTypeByFullName(TypeId);
            DecisionsType type = native != null ? new DecisionsNativeType(native) : new DecisionsType { Name = TypeId };
            return new DataDescription(type, Name, IsList, true, false) { DisplayName = Name };
        }
    }
}
