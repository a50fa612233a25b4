/*
 * Holds the validation rule for one numbered CSV column: whether empty cells are allowed, a
 * default for empty cells, and the expected value type. Static helpers check a single cell value
 * against such settings, and each check runs on its own: IsConvertible tests the type,
 * PassesNullChecks tests emptiness, and RequiresValueForNull says whether a default should replace
 * the value.
 */
using System;
using DecisionsFramework.Design.Properties;

namespace CSVModifier.HelperClass
{
    public class ColumnValidator
    {
        /// <summary>
        /// Summarises the rule as text: for Column 3, nulls not allowed, Integer and default "0" it
        /// yields "3 - Not Null, Integer, 0", and it drops the default part when the default is
        /// null or whitespace.
        /// </summary>
        public override string ToString()
        {
            return this.Column + " - " + (this.NullsAllowed ? string.Empty : "Not ") + "Null, " + TypeExpected +
                (string.IsNullOrWhiteSpace(DefaultValueIfNull) ? "" : (", " + DefaultValueIfNull));
        }


        [PropertyClassification(1, "Nulls Allowed", new string[] { "Validation" })]
        public bool NullsAllowed
        {
            get; set;
        }


        [PropertyClassification(2, "Default Value", new string[] { "Validation" })]
        public string DefaultValueIfNull { get; set; }

        [PropertyClassification(3, "Expected Type", new string[] { "Validation" })]
        public ValidationType TypeExpected { get; set; }

        [PropertyClassification(0, "Column Number", new string[] { "Validation" })]
        public int Column { get; set; }

         /// <summary>
         /// String accepts any value. The other types use the TryParse overloads that follow the
         /// current culture, and an enum value not listed here returns false.
         /// </summary>
         public static bool IsConvertible(ValidationType typeExpected, string value)
         {
             switch(typeExpected)
             {
                 case ValidationType.String:
                     {
                         return true;
                     }
                 case ValidationType.Boolean:
                     {
                         bool b;
                         return bool.TryParse(value, out b);
                         
                     }
                 case ValidationType.Real:
                     {
                         float f;
                         return float.TryParse(value, out f);
                     }
                 case ValidationType.Integer:
                     {
                         int i;
                         return int.TryParse(value, out i);
                     }
                 case ValidationType.Date:
                     {
                         return DateTime.TryParse(value, out DateTime date);
                     }
                 default:
                     {
                         return false;
                     }
             }
         }

        /// <summary>
        /// A null nullsAllowed passes. Only an exact empty string counts as missing, so whitespace
        /// or a null value passes.
        /// </summary>
        public static bool PassesNullChecks(bool? nullsAllowed, string value)
        {
            if (nullsAllowed == false && value == string.Empty)
                return false;
            else
                return true;
        }

        /// <summary>
        /// True when the value is exactly empty and the default is anything other than the empty
        /// string, including a null default.
        /// </summary>
        public static bool RequiresValueForNull(string defaultValue, string value)
        {
            if (value == string.Empty && defaultValue != string.Empty)
                return true;
            return false;

        }


    }

    
}
