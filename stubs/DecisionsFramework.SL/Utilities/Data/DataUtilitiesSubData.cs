// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the sub data of a data
// description (the members of its type), and a data path resolved beneath root data, as the form designer's
// data toolbox and data picker read them.
using System.Linq;
using DecisionsFramework.Design.Flow.Mapping;

namespace DecisionsFramework.Utilities.Data
{
    public static partial class DataUtilities
    {
        /// <summary>The members of the data's type, as data descriptions of the given kind.</summary>
        public static DataDescription[] GetDataDescriptions(DataDescription data, DataDescriptionType descriptionType)
        {
            return data == null ? new DataDescription[0] : GetDataDescriptionsForType(data.Type, Readable(descriptionType));
        }

        /// <summary>Whether the data's type has members of the given kind.</summary>
        public static bool HasSubElements(DataDescription data, DataDescriptionType descriptionType)
        {
            return GetDataDescriptions(data, descriptionType).Length > 0;
        }

        /// <summary>
        /// The data beneath a dot path ("Order.Lines") that starts at one of the root entries; with
        /// subElements the members of the data the path names, else that data itself.
        /// </summary>
        public static DataDescription[] GetDataDescriptions(DataDescription[] rootData, string path, DataDescriptionType descriptionType, bool subElements)
        {
            string[] names = (path ?? string.Empty).Split(new[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
            DataDescription[] level = rootData ?? new DataDescription[0];
            DataDescription current = null;
            foreach (string name in names)
            {
                current = level.FirstOrDefault(d => d != null && d.Name == name);
                if (current == null)
                    return new DataDescription[0];
                level = GetDataDescriptions(current, descriptionType);
            }
            if (current == null)
                return level;
            return subElements ? level : new[] { current };
        }

        // Read, Output and Immediate ask for readable members, Write and Input for writable ones.
        private static DataDescriptionType Readable(DataDescriptionType descriptionType)
        {
            return descriptionType == DataDescriptionType.Write || descriptionType == DataDescriptionType.Input ? descriptionType : DataDescriptionType.Read;
        }
    }
}
