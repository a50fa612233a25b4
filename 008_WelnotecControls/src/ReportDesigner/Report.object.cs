/*
 * Accumulates per-field totals over a sequence of report rows: Evaluate reads each named field
 * from every item into a GroupData per field, and GetGroupData later returns that field's entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using NorbeTix.UI.Controls.DataGrid;


namespace Welnotec.Controls.ReportDesigner
{
    class ReportTotals
    {
        private bool _HasData;

        Dictionary<String, GroupData> totals = new Dictionary<string, GroupData>();

        internal void Evaluate(String[] fields, IEnumerable source)
        {
            // Reset first, so an early return for missing fields or an empty source leaves HasData
            // false.
            HasData = false;
            if (fields == null || fields.Length == 0) return;

            object val;

            foreach (object item in source)
            {
                foreach (var field in fields)
                {
                    if (String.IsNullOrWhiteSpace(field)) continue;

                    val = item.GetValue(field);

                    // A field's first value creates its GroupData and later values aggregate into
                    // it; entries stay across Evaluate calls because the dictionary is never
                    // cleared.
                    if (!totals.ContainsKey(field))
                        totals.Add(field, new GroupData(val));
                    else
                        totals[field].AggregateValue(val);
                }
                if (!HasData) HasData = true;
            }
        }

        internal GroupData GetGroupData(String field)
        {
            // A blank or never-seen field gives null, so callers must check the result.
            if (String.IsNullOrWhiteSpace(field)) return null;

            if (totals.ContainsKey(field))
            {
                return totals[field];
            }
            else
            {
                return null;
            }
        }

        public bool HasData
        {
            get { return _HasData; }
            private set
            {
                _HasData = value;
            }
        }
    }
}
