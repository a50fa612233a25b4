/*
 * View of one rule item, initialized with its model, exposing an element as its selection target.
 */
using System.Windows;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers
{
    public interface IRuleItemView
    {
        IRuleItem Model { get; }

        void Initialize(IRuleItem model);

        UIElement SelectionTarget { get; }
    }
}
