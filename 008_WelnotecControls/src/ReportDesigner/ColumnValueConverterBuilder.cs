/*
 * Chooses a binding converter for a report column by resolving the column's full type name to a
 * type. Only the framework's Date type gets a converter. A missing name, an unresolvable name or
 * any other type yields null, which leaves the binding without a converter.
 */
using System.Windows.Data;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Utilities;

namespace Welnotec.Controls.ReportDesigner
{
    public class ColumnValueConverterBuilder
    {
        public static IValueConverter GetColumnConverter(ReportColumnInfo columnInfo)
        {
            if (columnInfo != null && columnInfo.FullTypeName != null)
            {
                var type = TypeUtilities.FindTypeByFullName(columnInfo.FullTypeName);
                if (type != null)
                {
                    if (type == typeof(Date))
                        return new DateValueConverter();
                }
            }
            return null;
        }

    }
}
