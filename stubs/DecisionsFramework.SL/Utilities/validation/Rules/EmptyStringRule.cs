// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the rule that a string
// property must not be empty (checked by ValidationEngine on classes marked [ValidationRules]).
using System;

namespace DecisionsFramework.Utilities.validation.Rules
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class EmptyStringRuleAttribute : Attribute
    {
    }
}
