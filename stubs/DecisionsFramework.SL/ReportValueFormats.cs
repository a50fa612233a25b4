// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): how a report column formats
// its values (date and number format strings for the current culture), the image and folder data a report
// row carries, and the user-defined data type (called members only).
using System;
using System.Globalization;

namespace DecisionsFramework.Utilities.Data
{
    /// <summary>Whether a currency or percentage column uses the culture's digits or its own.</summary>
    public enum NumberFormatOptions
    {
        CurrentCultureDefault,
        CustomFormat
    }

    public static class FormatUtilities
    {
        public static bool IsDateTime(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(DateTime) || type == typeof(DateTimeOffset);
        }

        public static bool IsNumber(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>Composite format strings ("{0:...}") for the value formats of a column.</summary>
    public static class CultureHelper
    {
        /// <summary>
        /// The culture's short date and short time pattern (DateTimeFormat names no other format the client
        /// uses).
        /// </summary>
        public static string GetDateTimeFormatString(DateTimeFormat format, CultureInfo culture)
        {
            DateTimeFormatInfo info = (culture ?? CultureInfo.CurrentCulture).DateTimeFormat;
            return "{0:" + info.ShortDatePattern + " " + info.ShortTimePattern + "}";
        }

        public static string GetNumberFormatString(NumberFormat format)
        {
            switch (format)
            {
                case NumberFormat.Currency:
                    return "{0:C}";
                case NumberFormat.Percentage:
                    return "{0:P}";
                default:
                    return "{0:N}";
            }
        }
    }
}

namespace DecisionsFramework.Design.Report
{
    /// <summary>An image cell of a report row: the address of the image.</summary>
    public class ReportImageData
    {
        public string ImageUrl { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    /// <summary>One of the folders above a folder, as its view data lists them.</summary>
    public class SubFolderData
    {
        public string FolderId { get; set; }
        public string FolderName { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.Mapping
{
    /// <summary>A data type the user defined, named by the id of its definition.</summary>
    public class DecisionsDefinedType : DecisionsType
    {
        public string DefinitionId { get; set; }
    }
}
