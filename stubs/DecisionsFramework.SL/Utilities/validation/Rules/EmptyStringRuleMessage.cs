// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the EmptyStringRule
// attribute with only a message (the matrix designer's property sheets use it); it breaks at Fatal.
namespace DecisionsFramework.Utilities.validation.Rules
{
    public partial class EmptyStringRuleAttribute
    {
        public EmptyStringRuleAttribute(string message)
            : this(message, BreakLevel.Fatal)
        {
        }
    }
}
