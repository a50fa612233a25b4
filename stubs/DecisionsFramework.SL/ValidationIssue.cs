// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a problem found when an
// object is validated, how severe it is, and the object (or value) and property it concerns; the engine
// that judges an object valid from the issues it reports and from its rule attributes.
using System;
using System.Reflection;
using DecisionsFramework.Utilities.validation.Rules;

namespace DecisionsFramework
{
    /// <summary>Marks a class whose properties carry validation rule attributes (such as [EmptyStringRule]).</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class ValidationRulesAttribute : Attribute
    {
    }

    public enum BreakLevel
    {
        Fatal,
        Break,
        High,
        Medium,
        Fix,
        Unresolvable,
        Blocker,
        Confirm,
        Low,
        NoBreak,
        NonCritical,
        Pause,
        Save,
        Unset,
        Warning,
        Error,
        AllErrors,
        Critical,
        Immediate,
        /// <summary>An issue that makes the object invalid (the breaking level).</summary>
        Invalid = Break
    }

    public partial interface IValidationSource
    {
        ValidationIssue[] GetValidationIssues();
    }

    public static partial class ValidationEngine
    {
        /// <summary>
        /// False when the object reports an issue that blocks (Fatal, Break or Blocker), or when its class is marked
        /// [ValidationRules] and a property marked [EmptyStringRule] holds an empty string.
        /// </summary>
        public static bool IsValid(object target)
        {
            if (target == null) return true;
            if (Attribute.IsDefined(target.GetType(), typeof(ValidationRulesAttribute)))
                foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (Attribute.IsDefined(property, typeof(EmptyStringRuleAttribute)) && property.GetIndexParameters().Length == 0
                        && string.IsNullOrEmpty(property.GetValue(target, null) as string))
                        return false;
            IValidationSource source = target as IValidationSource;
            if (source == null) return true;
            foreach (ValidationIssue issue in source.GetValidationIssues() ?? new ValidationIssue[0])
                if (issue != null && (issue.Level == BreakLevel.Fatal || issue.Level == BreakLevel.Break || issue.Level == BreakLevel.Blocker)) return false;
            return true;
        }
    }

    public partial class ValidationIssue
    {
        public ValidationIssue(object source, string reason, string detail = null, BreakLevel issueType = BreakLevel.Fatal, string propertyName = null)
        {
            Source = source;
            Reason = reason;
            Detail = detail;
            Level = issueType;
            PropertyName = propertyName;
        }

        /// <summary>An issue about no particular object: its reason, detail and level.</summary>
        public ValidationIssue(string reason, string detail, BreakLevel issueType)
            : this(null, reason, detail, issueType)
        {
        }

        public object Source { get; set; }
        public string Reason { get; set; }
        public string Detail { get; set; }
        public BreakLevel Level { get; set; }
        public string PropertyName { get; set; }
    }
}
