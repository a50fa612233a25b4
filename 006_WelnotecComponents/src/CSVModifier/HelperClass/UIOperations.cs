/*
 * Builds DataGrid template columns whose cells show and edit one entry of a row's StringItems
 * list. Each column's DataTemplate is assembled as a XAML string and turned into an object with
 * XamlReader.Load. The display template holds a TextBlock, and the editing template holds a
 * TextBox bound TwoWay to the same list index. The two public factories differ in their header:
 * one uses the given column name, the other the column index.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CSVModifier.HelperClass
{
    public class UIOperations
    {
        /// <summary>
        /// For index 2 and "StringItem" the binding reads {Binding StringItems[2].StringItem,
        /// Mode=TwoWay}. The doubled braces are how string.Format emits literal braces, and TwoWay
        /// writes edits back to the item.
        /// </summary>
        private static string CreateColumnEditTemplate(int index, string propertyName)
        {
            var templateString = new StringBuilder();
            templateString.Append("<DataTemplate ");
            // The default presentation namespace lets the parser resolve DataTemplate and TextBox
            // without prefixes.
            templateString.Append("xmlns='http://schemas.microsoft.com/winfx/");
            templateString.Append("2006/xaml/presentation' ");
            templateString.Append("xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>");
            templateString.Append(string.Format("<TextBox Height='25' Text='{{Binding StringItems[{0}].{1}, Mode=TwoWay}}'/>",
                                    index, propertyName));
            templateString.Append("</DataTemplate>");
            return templateString.ToString();
        }

        public static string CreateColumnTemplate(int index, string propertyName)
        {
            var templateString = new StringBuilder();
            templateString.Append("<DataTemplate ");
            templateString.Append("xmlns='http://schemas.microsoft.com/winfx/");
            templateString.Append("2006/xaml/presentation' ");
            templateString.Append("xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>");
            // Same binding path as the editing template but one-way, so the cell only displays the
            // value until editing starts.
            templateString.Append(string.Format("<TextBlock Text='{{Binding StringItems[{0}].{1}}}' Height='25' />",
                                    index, propertyName));
            templateString.Append("</DataTemplate>");
            return templateString.ToString();
        }

        /// <summary>
        /// Both templates bind to StringItems[i].StringItem, and colName only sets the header text.
        /// </summary>
        public static DataGridTemplateColumn CreateTemplateColumnWithHeaders(int i, string colName)
        {
            var column = new DataGridTemplateColumn();
            column.Header = string.Format("{0}", colName);
            column.CellTemplate = (DataTemplate)XamlReader
                .Load(CreateColumnTemplate(i, "StringItem"));
            column.CellEditingTemplate = (DataTemplate)XamlReader
                .Load(CreateColumnEditTemplate(i, "StringItem"));
            return column;
        }

        private static string CreateHeaderTemplate(string colName, int index)
        {
            var templateString = new StringBuilder();
            templateString.Append("<DataTemplate ");
            templateString.Append("xmlns='http://schemas.microsoft.com/winfx/");
            templateString.Append("2006/xaml/presentation' ");
            templateString.Append("xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>");
            // colName is written as is inside a single-quoted attribute, so it has to be valid
            // attribute text for the load to succeed.
            templateString.Append("<TextBlock Text='" + colName + "' />");
            templateString.Append("</DataTemplate>");
            return templateString.ToString();
        }
        /// <summary>
        /// The header is the number i; the display template binds StringItems[i].propName, while
        /// the editing template binds StringItems[i].StringItem.
        /// </summary>
        public static DataGridTemplateColumn CreateTemplateColumnNoHeaders(int i, string propName)
        {
            var column = new DataGridTemplateColumn();
            column.Header = string.Format("{0}", i);
            column.CellTemplate = (DataTemplate)XamlReader.Load(CreateColumnTemplate(i, propName));
            column.CellEditingTemplate = (DataTemplate)XamlReader.Load(CreateColumnEditTemplate(i, "StringItem"));
            return column;
        }
    }
}
