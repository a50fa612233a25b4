/*
 * Provides the WPF editor for a matrix report dimension that groups by a date field (a
 * ByDateValueDimension). The field list is restricted to DateTime and DateTime? fields by a static
 * predicate, whatever calculation is chosen. CalculationType is a nullable dependency property
 * defaulting to DayOfWeekNumber. It is snapshotted whenever editing mode changes and restored by
 * Cancel. Further properties hold the option to add an average-count-per-day column and its label,
 * plus the name and behaviour used for rows without a value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Welnotec.Components;
using Welnotec.Components.Page;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using System.Reflection;
using System.Windows.Controls.Primitives;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Matrix.Field;
#nullable disable annotations

namespace Welnotec.Designers.Reports.Matrix
{
    public class DateDimensionConfig : DimensionConfig
    {
        /// <summary>
        /// Typed as a nullable enum, so null is a valid value; the change callback registered here
        /// has an empty body.
        /// </summary>
        public static readonly DependencyProperty CalculationTypeProperty = DependencyProperty.Register("CalculationType", typeof(DateCalculationType?), typeof(DateDimensionConfig), new PropertyMetadata(DateCalculationType.DayOfWeekNumber, new PropertyChangedCallback(OnCalculationTypePropertyChanged)));
		public DateCalculationType? CalculationType
		{
			get
			{
				return (DateCalculationType?)GetValue (CalculationTypeProperty);
			}
			set
			{
				SetValue (CalculationTypeProperty, value);
			}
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
        /// Off by default; when on, AverageCountPerDay supplies the label, which defaults to "Avg
        /// Per Day".
        /// </summary>
        public static readonly DependencyProperty IncludeAverageCountPerDayProperty = DependencyProperty.Register("IncludeAverageCountPerDay", typeof(bool), typeof(DateDimensionConfig), new PropertyMetadata(false));

        public bool IncludeAverageCountPerDay
        {
            get
            {
                return (bool)GetValue(IncludeAverageCountPerDayProperty);
            }
            set
            {
                SetValue(IncludeAverageCountPerDayProperty, value);
            }
        }

        public static readonly DependencyProperty AverageCountPerDayProperty = DependencyProperty.Register("AverageCountPerDay", typeof(string), typeof(DateDimensionConfig), new PropertyMetadata("Avg Per Day"));

        public string AverageCountPerDay
        {
            get
            {
                return (string)GetValue(AverageCountPerDayProperty);
            }
            set
            {
                SetValue(AverageCountPerDayProperty, value);
            }
        }

		private static List<DateCalculationType> _calculationTypes;

		
		/// <summary>
		/// The static constructor builds the date-only filter and records the definition type this
		/// config edits.
		/// </summary>
		static DateDimensionConfig()
		{
            _dateTypeFilter = new System.Predicate<object>(delegate(object o)
            {
                ReportFieldInfo info = o as ReportFieldInfo;
                if (info != null)
                {
                    Type proxyObjectType = info.DecisionsType.ToNativeType();
                    // Only DateTime and its nullable form pass; every other native type is hidden
                    // from the field list.
                    return proxyObjectType == typeof(DateTime) || proxyObjectType == typeof(DateTime?);
                }
                // Items that are not ReportFieldInfo are let through.
                return true;
            });

			DateDimensionConfig._dimensionType = typeof(ByDateValueDimension);
		}

		public DateDimensionConfig()
		{

			this.Style = MatrixResources.DateDimensionConfig;
			this.SortMethod = SortOrder.Ascending;
		}


        protected static void OnCalculationTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The snapshot is taken whenever editing turns on or off, so Cancel returns to the value
        /// held at the last switch.
        /// </summary>
        protected override void OnIsEditingChanged(bool newValue)
        {
            base.OnIsEditingChanged(newValue);
            _previousCalcType = this.CalculationType;
        }

        public override void Cancel()
        {
            // Restores the calculation before the base class finishes cancelling.
            this.CalculationType = _previousCalcType;
            base.Cancel();
        }

		/// <summary>
		/// Lists the date calculations in declaration order, reflected once from the enum's public
		/// static fields and then served from the static cache.
		/// </summary>
		public static List<DateCalculationType> CalculationTypes
		 {
			 get
			 {
				 if (_calculationTypes == null)
				 {
					 _calculationTypes = new List<DateCalculationType>();
					 foreach (FieldInfo info in typeof(DateCalculationType).GetFields(BindingFlags.Public | BindingFlags.Static))
					 {
						 _calculationTypes.Add((DateCalculationType)Enum.Parse(typeof(DateCalculationType), info.Name, false));
					 }
				 }

				 return _calculationTypes;
			 }
		 }

		private static System.Predicate<object> _dateTypeFilter;
		/// <summary>
		/// Reads always return the date predicate; a value assigned through the setter is handed to
		/// the base class and is not read back here.
		/// </summary>
		public override Predicate<object> FieldsFilter
		{
			get
			{
				return _dateTypeFilter;
			}
			internal set
			{
				base.FieldsFilter = value;
			}
		}

		public static Type DimensionType { get { return _dimensionType; } }

		private static Type _dimensionType;
        System.Nullable<DateCalculationType> _previousCalcType;

        /// <summary>
        /// Returns a new config with constructor defaults; PopulateDimensionConfiguration copies
        /// the calculation from a definition.
        /// </summary>
        public static DateDimensionConfig GetDimensionConfig(ByDateValueDimension dimension)
        {
            return new DateDimensionConfig();
        }

        /// <summary>Shows the calculation the definition groups its date field by.</summary>
        public static void PopulateDimensionConfiguration(ByDateValueDimension dimension, DateDimensionConfig dimensionConfig)
        {
            dimensionConfig.CalculationType = dimension.CalculationType;
        }

		
	}
}
