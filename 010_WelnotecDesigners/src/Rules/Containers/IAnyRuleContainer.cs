/*
 * Container for an any-group of rules, initialized with its model.
 */
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers
{
    public interface IAnyRuleContainer
    {
        AnyGroupModel Model { get; }

        void Initialize(AnyGroupModel model);
    }
}
