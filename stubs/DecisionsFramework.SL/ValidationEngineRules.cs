// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the issues of an object's
// rules, as the form designer shows them beside each component: an [EmptyStringRule] property left empty on a
// class marked [ValidationRules], a [RequiredProperty] left empty, and the issues the object reports itself (IValidationSource).
using System;
using System.Collections.Generic;
using System.Reflection;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.validation.Rules;

namespace DecisionsFramework
{
    public static partial class ValidationEngine
    {
        /// <summary>
        /// Gathers issues in three passes, giving an empty array for a null target: empty
        /// [EmptyStringRule] strings on [ValidationRules] classes, with the rule's own message and
        /// level; [RequiredProperty] values that are null or "", at Fatal; then the object's own
        /// non-null issues.
        /// </summary>
        public static ValidationIssue[] RunRulesOnObject(object target)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (target == null)
                return issues.ToArray();

            if (Attribute.IsDefined(target.GetType(), typeof(ValidationRulesAttribute)))
                foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    EmptyStringRuleAttribute rule = (EmptyStringRuleAttribute)Attribute.GetCustomAttribute(property, typeof(EmptyStringRuleAttribute));
                    if (rule != null && property.GetIndexParameters().Length == 0 && string.IsNullOrEmpty(property.GetValue(target, null) as string))
                        issues.Add(new ValidationIssue(target, rule.Message ?? string.Format("{0} must not be empty", property.Name), null, rule.BreakLevel, property.Name));
                }

            foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                RequiredPropertyAttribute required = (RequiredPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(RequiredPropertyAttribute));
                if (required == null || property.GetIndexParameters().Length != 0)
                    continue;
                object value = property.GetValue(target, null);
                if (value == null || "".Equals(value))
                    issues.Add(new ValidationIssue(target, required.Message, null, BreakLevel.Fatal, property.Name));
            }

            IValidationSource source = target as IValidationSource;
            if (source != null)
                foreach (ValidationIssue issue in source.GetValidationIssues() ?? new ValidationIssue[0])
                    if (issue != null)
                        issues.Add(issue);
            return issues.ToArray();
        }
    }
}
