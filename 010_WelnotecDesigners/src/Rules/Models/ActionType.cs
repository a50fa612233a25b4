/*
 * Whether a rule action belongs to the true or the false branch.
 */
namespace Welnotec.Designers.Rules.Models
{
    public enum ActionType
    {
        TrueAction,
        FalseAction
    }
}
