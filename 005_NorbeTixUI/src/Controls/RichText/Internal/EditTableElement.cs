/*
 * Holds the row and column counts for a table, with DecisionsFramework attributes classifying each
 * property.
 */
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.Data;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    [DataMemberAccessorIgnoreParent]
    public class EditTableElement
    {
        [PropertyClassification(0, "Rows", "Table")]
        public int Rows { get; set; }

        [PropertyClassification(0, "Columns", "Table")]
        public int Columns { get; set; }
    }
}
