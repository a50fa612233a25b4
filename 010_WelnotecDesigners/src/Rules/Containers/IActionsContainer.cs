using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers
{
    /// <summary>
    /// A UIElement that contains actions with True and False types
    /// </summary>
    public interface IActionsContainer
    {
        /// <summary>
        /// Actions run when the rule evaluates to true.
        /// </summary>
        ActionsModel[] TrueActionsModel { get; set; }
        
        /// <summary>
        /// Actions run when the rule evaluates to false.
        /// </summary>
        ActionsModel[] FalseActionsModel { get; set; }

        /// <summary>
        /// Sets both the true and the false action lists in one call.
        /// </summary>
        void Initialize(ActionsModel[] trueActions, ActionsModel[] falseActions);
    }
}
