// Stand-in for the outside framework's object store (DecisionsFramework.Data.ORMapper): rows are kept
// in memory, one list per entity type; field names ("server_id") match properties ("ServerId").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DecisionsFramework.Data.ORMapper
{
    /// <summary>
    /// Each where condition tests an in-memory row by reading the property whose name equals the
    /// field name with underscores removed, ignoring case, and throws ArgumentException when there
    /// is none. ORM&lt;T&gt; keeps one static list per T, shared by every instance. Store skips an
    /// entity the list already contains. Fetch hides rows whose bool Deleted is true unless
    /// includeDeleted is set. RunQueryForCount counts the rows matching all where sets and ignores
    /// the table name and fields.
    /// </summary>
    public enum QueryMatchType
    {
        Equals,
        NotEqual
    }

    public abstract class WhereCondition
    {
        public abstract bool Matches(object row);

        internal static object FieldValue(object row, string fieldName)
        {
            string name = fieldName.Replace("_", "");
            PropertyInfo property = row.GetType().GetProperties()
                .FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (property == null)
                throw new ArgumentException("field '" + fieldName + "' is not a member of " + row.GetType().FullName);
            return property.GetValue(row, null);
        }
    }

    public class FieldWhereCondition : WhereCondition
    {
        public FieldWhereCondition(string fieldName, QueryMatchType matchType, object value)
        {
            FieldName = fieldName;
            MatchType = matchType;
            Value = value;
        }

        public string FieldName { get; private set; }
        public QueryMatchType MatchType { get; private set; }
        public object Value { get; private set; }

        public override bool Matches(object row)
        {
            bool equal = Equals(FieldValue(row, FieldName), Value);
            return MatchType == QueryMatchType.Equals ? equal : !equal;
        }
    }

    public class FieldInListCondition : WhereCondition
    {
        public FieldInListCondition(string fieldName)
        {
            FieldName = fieldName;
            Values = new List<object>();
        }

        public string FieldName { get; private set; }
        public List<object> Values { get; private set; }

        public override bool Matches(object row)
        {
            return Values.Contains(FieldValue(row, FieldName));
        }
    }

    public abstract class AbstractWhereSet : WhereCondition
    {
    }

    public class AndWhereSet : AbstractWhereSet
    {
        private readonly WhereCondition[] conditions;

        public AndWhereSet(params WhereCondition[] conditions)
        {
            this.conditions = conditions ?? new WhereCondition[0];
        }

        public override bool Matches(object row)
        {
            return conditions.All(c => c.Matches(row));
        }
    }

    public static class LogicalDeleteHelper
    {
        /// <summary>The condition that keeps rows not marked deleted.</summary>
        public static AbstractWhereSet GetDeletedWhere(string tableAlias)
        {
            return new AndWhereSet(new FieldWhereCondition("deleted", QueryMatchType.Equals, false));
        }
    }

    public class SimpleSelectStatement
    {
        public SimpleSelectStatement(string tableName, AbstractWhereSet[] whereSets, List<string> fields)
        {
            TableName = tableName;
            WhereSets = whereSets ?? new AbstractWhereSet[0];
            Fields = fields ?? new List<string>();
        }

        public string TableName { get; private set; }
        public AbstractWhereSet[] WhereSets { get; private set; }
        public List<string> Fields { get; private set; }
    }

    public class ORM<T> where T : class
    {
        private static readonly List<T> rows = new List<T>();

        public void Store(T entity)
        {
            lock (rows)
            {
                if (!rows.Contains(entity))
                    rows.Add(entity);
            }
        }

        /// <summary>The rows matching every condition; rows marked Deleted only when includeDeleted.</summary>
        public T[] Fetch(WhereCondition[] conditions, bool includeDeleted)
        {
            PropertyInfo deleted = typeof(T).GetProperty("Deleted", typeof(bool));
            lock (rows)
            {
                return rows.Where(r => (includeDeleted || deleted == null || !(bool)deleted.GetValue(r, null))
                    && (conditions ?? new WhereCondition[0]).All(c => c.Matches(r))).ToArray();
            }
        }

        public long RunQueryForCount(SimpleSelectStatement statement)
        {
            lock (rows)
                return rows.LongCount(r => statement.WhereSets.All(w => w.Matches(r)));
        }
    }

    /// <summary>The stored header of an entity: its type name and when it last changed.</summary>
    public class EntityHeaderData
    {
        public string EntityId { get; set; }
        public string EntityTypeName { get; set; }
        public DateTime ModifiedDate { get; set; }
        public bool Deleted { get; set; }
    }
}
