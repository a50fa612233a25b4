// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): splits a merge-field key
// ("Category.Field") into the data category and the field.
namespace DecisionsFramework.Design.Text
{
    public static partial class TextMergeVariableTreeHelper
    {
        /// <summary>False (and nulls) when the key has no "." separating a category from a field.</summary>
        public static bool TryToGetCategoryAndField(string key, out string category, out string field)
        {
            int dot = key == null ? -1 : key.IndexOf('.');
            if (dot <= 0 || dot == key.Length - 1)
            {
                category = null;
                field = null;
                return false;
            }
            category = key.Substring(0, dot);
            field = key.Substring(dot + 1);
            return true;
        }
    }
}
