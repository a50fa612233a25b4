using System;
using System.Globalization;
using System.Windows.Data;

namespace NorbeTix.UI.XamlConverters
{
	/// <summary>
	/// Shows an enum value as its name, and turns a name back into the value of the target enum
	/// type (a name the enum lacks gives null).
	/// </summary>
	public class EnumToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value == null ? null : value.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string name = value as string;
			Type enumType = Nullable.GetUnderlyingType(targetType) ?? targetType;
			if (name == null || enumType == null || !enumType.IsEnum || !Enum.IsDefined(enumType, name))
				return null;
			return Enum.Parse(enumType, name);
		}
	}
}
