/*
 * Holds WPF value converters for the matrix designer's bindings: blank strings become an unset
 * value or null, enum values become their Description text, and a layout Orientation is mapped to
 * a configurable dock side, integer, string or text alignment. Convert is one-way for the enum and
 * orientation converters, whose ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using Welnotec.Components;
using System.Windows.Media.Effects;
using System.Windows.Media;
using DecisionsFramework.Design.Report.Matrix;
using System.Windows.Ink;
using Welnotec.Controls;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using System.Windows.Controls.Primitives;
using DecisionsFramework.Design.Report.Matrix.Field;



namespace Welnotec.Designers.Reports.Matrix.Converters
{
	#region Value Converters

	/// <summary>
	/// This converter converts an input value into the 'Unset' value is it is an empty string.  This is used so
	/// that the FontFamily property isn't set unnecessarily.
	/// </summary>
	public class EmptyStringToUnsetConverter : IValueConverter
	{
		/// <summary>
		/// Any value that is not a string also ends up as UnsetValue, because "as string" gives
		/// null; whitespace-only text is treated as empty too.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return string.IsNullOrWhiteSpace(value as string) ? DependencyProperty.UnsetValue : value;
		}

		/// <summary>
		/// Passes the value back unchanged.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value;
		}
	}


    /// <summary>
    /// Converts an empty string back into a null value, otherwise leaves the string alone.
    /// </summary>
    public class EmpyStringToNullConverter : IValueConverter
    {
        /// <summary>
        /// Shows a null source as an empty string so the target always receives text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return String.Empty;
            return value;
        }

        /// <summary>
        /// Whitespace-only text such as "  " is written back as null; any other value, string or
        /// not, goes through unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string && String.IsNullOrWhiteSpace((string)value))
                return null;
            return value;
        }
    }

	/// <summary>
	/// This will return the description for the value passed in.
	/// </summary>
	public class EnumToDescriptionConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return GetDescription(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns null for null input and throws ArgumentException for a value that is not an
		/// enum. Otherwise it looks up the member named by the value and returns its
		/// DescriptionAttribute text when it has one.
		/// </summary>
		private static string GetDescription(object enumerationValue)			
		{
			if (enumerationValue == null)
				return null;

			Type type = enumerationValue.GetType();
			if (!type.IsEnum)
			{
				throw new ArgumentException("EnumerationValue must be of Enum type", "enumerationValue");
			}

			// A value with no single named member, such as a flags combination whose ToString is
			// "A, B", finds no member and falls through to the plain ToString result.
			System.Reflection.MemberInfo[] memInfo = type.GetMember(enumerationValue.ToString());
			if (memInfo != null && memInfo.Length > 0)
			{
				object[] attrs = memInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
				if (attrs != null && attrs.Length > 0)
				{
					return ((System.ComponentModel.DescriptionAttribute)attrs[0]).Description;
				}
			}
			return enumerationValue.ToString();
		}
	}

	/// <summary>
	/// Converts the Container Orientation into a dock value.
	/// </summary>
	public class OrientationToDockConverter : IValueConverter
	{
		/// <summary>
		/// Dock sides returned for each orientation; the constructor defaults are Right for
		/// horizontal and Bottom for vertical, and XAML may override them.
		/// </summary>
		public Dock HorizontalDock { get; set; }
		public Dock VerticalDock { get; set; }

		public OrientationToDockConverter()
		{
			this.HorizontalDock = Dock.Right;
			this.VerticalDock = Dock.Bottom;
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Unboxes directly, so a null or non-Orientation value throws instead of being mapped.
			return ((Orientation)value) == Orientation.Horizontal ? 
				this.HorizontalDock : this.VerticalDock;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

    /// <summary>
    /// Converts the Container Orientation into an Integer value.
    /// </summary>
    public class OrientationToIntegerConverter : IValueConverter
    {
        public int HorizontalInteger { get; set; }
        public int VerticalInteger { get; set; }

        /// <summary>
        /// Both values default to 0, so the converter returns 0 until at least one is set in XAML.
        /// </summary>
        public OrientationToIntegerConverter()
        {
            this.HorizontalInteger = 0;
            this.VerticalInteger = 0;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((Orientation)value) == Orientation.Horizontal ?
                this.HorizontalInteger : this.VerticalInteger;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
	/// <summary>
	/// Converts the Container Orientation into a string.
	/// </summary>
	public class OrientationToStringConverter : IValueConverter
	{
		public string HorizontalString { get; set; }
		public string VerticalString { get; set; }

		/// <summary>
		/// Both strings start as null, so a binding shows nothing until they are set.
		/// </summary>
		public OrientationToStringConverter()
		{
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return ((Orientation)value) == Orientation.Horizontal ?
				this.HorizontalString : this.VerticalString;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Converts the container orientation into a text alignment value.
	/// </summary>
	public class OrientationToTextAlignmentConverter : IValueConverter
	{
		public TextAlignment HorizontalAlignment { get; set; }
		public TextAlignment VerticalAlignment { get; set; }
		
		/// <summary>
		/// Defaults center text for horizontal layouts and left-align it for vertical ones.
		/// </summary>
		public OrientationToTextAlignmentConverter()
		{
			this.HorizontalAlignment = TextAlignment.Center;
			this.VerticalAlignment = TextAlignment.Left;
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return (Orientation)value ==  Orientation.Horizontal ?
				this.HorizontalAlignment : this.VerticalAlignment;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
    #endregion



}
