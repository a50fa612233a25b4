/*
 * Provides the WPF editor for a matrix report dimension that groups by a field's values (a
 * ByValueDimension). It sets ascending sort and its style when created, and when a definition is
 * attached it selects the field whose name matches the definition's field name. It also keeps the
 * settings for how rows without a value are named and handled, and exposes the dimension type it
 * edits.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Welnotec.Components;
using Welnotec.Components.Page;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using System.Windows.Controls.Primitives;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Matrix.Field;
#nullable disable annotations

namespace Welnotec.Designers.Reports.Matrix
{
    public class DataDimensionConfig : DimensionConfig
    {

		protected override void AfterDimensionIsSet()
		{
			// Selects the first field whose FieldName equals the definition's; SelectedField
			// becomes null if none matches.
			if (this.dimensionDefinition != null)
			{
				ByValueDimension localDimension = (ByValueDimension)this.dimensionDefinition;

				if (localDimension != null)
					this.SelectedField = Fields.FirstOrDefault(f => f.FieldName == localDimension.FieldName);
			}
		}


		/// <summary>
		/// Records the definition type this config edits, read back through DimensionType.
		/// </summary>
		static DataDimensionConfig()
		{
			DataDimensionConfig.dimensionType = typeof(ByValueDimension);
		}

		public DataDimensionConfig()
		{

		  this.Style = MatrixResources.DataDimensionConfig;
		  this.SortMethod = SortOrder.Ascending;
		}

		private string nullFieldName;

		public string NullFieldName
		{
			get { return nullFieldName; }
			set { nullFieldName = value; }
		}

		private UnspecifiedValueBehavior nullFieldBehavior;

		public UnspecifiedValueBehavior NullFieldBehavior
		{
			get { return nullFieldBehavior; }
			set { nullFieldBehavior = value; }
		}

        /// <summary>
        /// Returns a new config carrying only the constructor defaults.
        /// </summary>
        public static DataDimensionConfig GetDimensionConfig(ByValueDimension dimension)
        {

            return new DataDimensionConfig();
        }

        public static Type DimensionType { get { return dimensionType; } }

		private static Type dimensionType;
    }
}
