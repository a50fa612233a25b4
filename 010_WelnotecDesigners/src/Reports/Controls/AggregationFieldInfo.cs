/*
 * Wraps a report column for aggregation choices and exposes its field name, which ToString also
 * returns for display.
 */
using System;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Designers.Reports.Controls
{
	public class AggregationFieldInfo
	{
		private readonly ReportColumnInfo column;
		/// <summary>
		/// Integral types; DecimalTypes below lists the floating-point and decimal types.
		/// </summary>
		public static readonly Type[] IntTypes = new[] { typeof(byte), typeof(sbyte), typeof(int), typeof(short), typeof(ushort), typeof(long), typeof(ulong), typeof(uint) };
		public static readonly Type[] DecimalTypes = new[] { typeof(float), typeof(decimal), typeof(double) };

		public AggregationFieldInfo(ReportColumnInfo column)
		{
			this.column = column;
			// The setter is private, so the value stays true once set here.
			this.AllowExtraFunction = true;
		}

		public string FieldName
		{
			get { return column.FieldName; }
		}

		private bool allowExtraFunction;
		public bool AllowExtraFunction
		{
			get { return allowExtraFunction; }
			private set { allowExtraFunction = value; }
		}

		public override string ToString()
		{
			return FieldName;
		}
	}
}
