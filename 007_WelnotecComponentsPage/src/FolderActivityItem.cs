/*
 * Wraps one report row as a line of the folder activity or resources list. Each constructor reads
 * the values stored under the configured field names through GetString, which uses GetValue, and
 * keeps the row itself in Row. The first constructor builds activity lines with a date, author and
 * details; the second builds resource lines with an entity. ToString builds the text the list
 * shows, preferring Entity over Details.
 */
namespace Welnotec.Components.Page
{
    using System;
    using System.Linq;
    using DecisionsFramework.Design.Report.Service.Comunication;
    using DecisionsFramework.ServiceLayer.Services.ContextData;

    /// <summary>
    /// One line of the folder activity and resources lists: the values a report row holds under the
    /// field names the part is configured with. A field that is not set or not in the row reads as null.
    /// </summary>
    public class FolderActivityItem
    {
        public FolderActivityItem(ReportRow row, string idFieldName, string shortTypeNameFieldName, string dateFieldName, string authorFieldName, string detailsFieldName)
        {
            Row = row;
            Id = GetString(row, idFieldName);
            ShortTypeName = GetString(row, shortTypeNameFieldName);
            object date = GetValue(row, dateFieldName);
            // A DateTime value is taken as is. Any other non-null value is parsed from its text,
            // and when parsing fails Date stays null, so the text "n/a" leaves Date without a
            // value.
            if (date is DateTime) Date = (DateTime)date;
            else if (date != null) { DateTime parsed; if (DateTime.TryParse(date.ToString(), out parsed)) Date = parsed; }
            Author = GetString(row, authorFieldName);
            Details = GetString(row, detailsFieldName);
        }

        public FolderActivityItem(ReportRow row, string idFieldName, string shortTypeNameFieldName, string entityFieldName)
        {
            Row = row;
            Id = GetString(row, idFieldName);
            ShortTypeName = GetString(row, shortTypeNameFieldName);
            Entity = GetString(row, entityFieldName);
        }

        public ReportRow Row { get; private set; }
        public string Id { get; private set; }
        public string ShortTypeName { get; private set; }
        public DateTime? Date { get; private set; }
        public string Author { get; private set; }
        public string Details { get; private set; }
        public string Entity { get; private set; }

        /// <summary>The list shows the item as "[type] entity/details - author, date".</summary>
        public override string ToString()
        {
            // Entity is null for items built by the first constructor, so those show Details;
            // ShortTypeName "Doc" with Details "Edited" gives "[Doc] Edited".
            string text = string.Format("[{0}] {1}", ShortTypeName, Entity ?? Details);
            // The author and date part is added only when at least one of them is present; with
            // author "A" and no date the text becomes "[Doc] Edited - A".
            if (!string.IsNullOrEmpty(Author) || Date.HasValue)
                text += string.Format(" - {0}{1}", Author, Date.HasValue ? ", " + Date.Value.ToString("g") : string.Empty);
            return text;
        }

        private static object GetValue(ReportRow row, string fieldName)
        {
            if (row == null || row.Data == null || string.IsNullOrEmpty(fieldName)) return null;
            // The first pair whose name matches exactly, case-sensitively, wins, and any later
            // pair with the same name is ignored.
            DataPair pair = row.Data.FirstOrDefault(p => p.Name == fieldName);
            return pair != null ? pair.OutputValue : null;
        }

        private static string GetString(ReportRow row, string fieldName)
        {
            object value = GetValue(row, fieldName);
            // The value's ToString text is returned, so numbers and dates come back in that form
            // rather than typed.
            return value != null ? value.ToString() : null;
        }
    }
}
