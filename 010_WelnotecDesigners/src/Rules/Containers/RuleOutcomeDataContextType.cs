/*
 * Rule outcome branch, true or false, that a data context represents.
 */
namespace Welnotec.Designers.Rules.Containers
{
    public enum RuleOutcomeDataContextType
    {
        True,
        False
    }
}
