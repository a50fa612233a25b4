// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): property grid and validation
// attributes the form components of part 006 carry, and the element-link contract. Attributes keep their
// arguments for the property grid and the validation that read them.
using System;

namespace DecisionsFramework.Design.Properties.Attributes
{
    /// <summary>Edits a string[] property by picking from the list another property of the object supplies.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class StringListAttribute : Attribute
    {
        public StringListAttribute(string sourcePropertyName)
            : this(sourcePropertyName, null)
        {
        }

        public StringListAttribute(string sourcePropertyName, string emptyListText)
        {
            SourcePropertyName = sourcePropertyName;
            EmptyListText = emptyListText;
        }

        public string SourcePropertyName { get; set; }
        public string EmptyListText { get; set; }
    }
}

namespace DecisionsFramework.Design.Properties
{
    /// <summary>The property must have a value; Message is shown when it has none.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class RequiredPropertyAttribute : Attribute
    {
        public RequiredPropertyAttribute(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }

    /// <summary>The string property names an outcome path of the form.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class OutcomePathNameValidationAttribute : Attribute
    {
    }

    public enum ComparisonType
    {
        Equal
    }

    /// <summary>Hides the property when another property compares to Value as Comparison says.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyHiddenByValueComparableAttribute : Attribute
    {
        public PropertyHiddenByValueComparableAttribute(string propertyName, object value, ComparisonType comparison)
        {
            PropertyName = propertyName;
            Value = value;
            Comparison = comparison;
        }

        public string PropertyName { get; set; }
        public object Value { get; set; }
        public ComparisonType Comparison { get; set; }
    }
}

namespace DecisionsFramework.Utilities.validation.Rules
{
    /// <summary>The property must not be null.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class NullRuleAttribute : Attribute
    {
    }

    /// <summary>The number must not be below Minimum.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class NumberAboveRuleAttribute : Attribute
    {
        public NumberAboveRuleAttribute(double minimum)
        {
            Minimum = minimum;
        }

        public double Minimum { get; set; }
    }

    /// <summary>The number must not be above Maximum.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class NumberBelowRuleAttribute : Attribute
    {
        public NumberBelowRuleAttribute(double maximum)
        {
            Maximum = maximum;
        }

        public double Maximum { get; set; }
    }
}

namespace DecisionsFramework.Design
{
    /// <summary>One link from an element to another entity (a flow, image, chat...) in the given role.</summary>
    public class ElementUsageData
    {
        public string ToEntityId { get; set; }
        public string Role { get; set; }
    }

    /// <summary>An element that names the entities it links to, so they are exported and checked with it.</summary>
    public interface IElementLinkProvider
    {
        ElementUsageData[] GetElementUsages();
    }
}
