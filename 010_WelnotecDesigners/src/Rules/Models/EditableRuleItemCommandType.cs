/*
 * Command kinds for editable rule items; CloseLayer is 1, so zero names no member.
 */
namespace Welnotec.Designers.Rules.Models
{
    public enum EditableRuleItemCommandType
    {
        CloseLayer = 1
    }
}
