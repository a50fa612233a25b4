/*
 * Turns a subtotal definition and an aggregated value into a pair of display strings. Label comes
 * from the definition's output name. Value is either a count worded as items, or the value
 * formatted with the definition's format string, falling back to "{0:G}" when that format is null.
 */
using System;
using DecisionsFramework.Design.Report.SubcalcFields;
using NorbeTix.UI.Controls.Charting;

namespace Welnotec.Controls.ReportDesigner
{
    public class AggregationView
    {
        public string Label { get; private set; }
        public string Value { get; private set; }

        public AggregationView(SubCalcFieldDefinition subTotal, AggregatedDataItem adi) : this(subTotal, adi, false)
        {
        }

        /// <summary>
        /// With useCount set, a null value counts as 0, and a count of zero or less leaves Value
        /// null. A count of 1 gives "1 item"; 3 gives "3 items".
        /// </summary>
        public AggregationView(SubCalcFieldDefinition subTotal, AggregatedDataItem adi, bool useCount)
        {
            if (subTotal != null)
                Label = subTotal.OutputName;

            if (adi != null)
            {
                if (useCount)
                {
                    var number = Convert.ToDecimal(adi.Value ?? 0);

                    if (number > 0)
                        Value = number == 1 ? String.Format("{0:F0} item", number) : String.Format("{0:F0} items", number);
                }
                else
                {
                    Value = String.Format(subTotal.Format ?? "{0:G}", adi.Value);
                }
            }
        }

        /// <summary>
        /// Unlike the other constructors, a null definition here leaves both Label and Value null.
        /// </summary>
        public AggregationView(SubCalcFieldDefinition subTotal, object value)
        {
            if (subTotal != null)
            {
                Label = subTotal.OutputName;
                Value = String.Format(subTotal.Format ?? "{0:G}", value);
            }
        }
    }
}
