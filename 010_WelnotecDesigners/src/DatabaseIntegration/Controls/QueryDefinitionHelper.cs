using System;
using System.Collections;
using System.Data;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using DecisionsFramework.Utilities;

namespace Welnotec.Designers.DatabaseIntegration.Controls
{
    /// <summary>
    /// Turns the rows of a query preview into a source the result grid can show with one column
    /// per query column, typed as the column's .NET type when that type is known.
    /// </summary>
    public static class QueryDefinitionHelper
    {
        public static IEnumerable GenerateTypedSource(ParameterDefinition[] columns, object[][] rows)
        {
            DataTable table = new DataTable();
            foreach (ParameterDefinition column in columns ?? new ParameterDefinition[0])
            {
                Type type = string.IsNullOrWhiteSpace(column.TypeName) ? null : TypeUtilities.FindTypeByFullName(column.TypeName);
                // Two columns may share a name (e.g. from a join); the later one gets a number.
                string name = column.Name;
                for (int i = 2; table.Columns.Contains(name); i++)
                    name = column.Name + i;
                table.Columns.Add(name, type ?? typeof(object));
            }
            foreach (object[] row in rows ?? new object[0][])
            {
                DataRow dataRow = table.NewRow();
                for (int i = 0; i < table.Columns.Count && row != null && i < row.Length; i++)
                    dataRow[i] = row[i] ?? DBNull.Value;
                table.Rows.Add(dataRow);
            }
            return table.DefaultView;
        }
    }
}
