/*
 * Selects the root layout, with actions and outcome views, through the protected constructor.
 */
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers {
    public class RootAllRuleGraphContainer : AllRuleGraphContainer {
        public RootAllRuleGraphContainer()
            : base(true) {
        }
    }
}
