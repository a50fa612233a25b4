/*
 * Container for an all-group of rules, initialized with its model and handling a click on a menu
 * button.
 */
using System.Windows.Controls.Primitives;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers
{
    public interface IAllRuleContainer
    {
        AllGroupModel Model { get; }

        void Initialize(AllGroupModel model);

        void ShowMenuButtonClicked(ButtonBase button);
    }
}
