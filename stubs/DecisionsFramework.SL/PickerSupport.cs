// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): small types the picker,
// array and dialog controls of part 008 use (called members only).
using System;

namespace DecisionsFramework
{
    /// <summary>An error that tells the user a business rule stops the operation.</summary>
    public class BusinessRuleException : Exception
    {
        public BusinessRuleException(string message) : base(message)
        {
        }
    }
}

namespace DecisionsFramework.Utilities
{
    /// <summary>Enum values shown as their names, e.g. in combo boxes, and parsed back.</summary>
    public static class EnumUtility
    {
        public static string[] GetNames(Type enumType)
        {
            return Enum.GetNames(enumType);
        }

        /// <summary>The member's [Description] when it has one, else its name.</summary>
        public static string GetName(Type enumType, object value)
        {
            string name = Enum.GetName(enumType, value);
            var field = name == null ? null : enumType.GetField(name);
            var description = field == null ? null : (System.ComponentModel.DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute));
            return description != null ? description.Description : name;
        }

        public static T GetValue<T>(string name)
        {
            return (T)Enum.Parse(typeof(T), name, false);
        }

        /// <summary>The member of enum T with the same name as the given value of another enum.</summary>
        public static T Translate<T>(Enum value)
        {
            return (T)Enum.Parse(typeof(T), value.ToString(), false);
        }
    }
}

namespace DecisionsFramework.Design.Properties
{
    /// <summary>How the entries of an array editor are ordered.</summary>
    public enum ArraySortOrder
    {
        None,
        SortAscending,
        SortDescending,
        NoSorting = None,
        DoesNotAllowSorting = None,
        ByNameDesc = SortDescending,
        Ascending = SortAscending,
        Up = SortAscending
    }
}

namespace DecisionsFramework.ServiceLayer.Actions
{
    /// <summary>
    /// Names the header whose actions the server returns for an entity picker node; only its full
    /// name is sent.
    /// </summary>
    public sealed class ActionsForEntityPickerHeader
    {
    }
}

namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    /// <summary>The kind of text box a get-text action asks with.</summary>
    public enum GetTextType
    {
        Default,
        Multiline
    }
}
