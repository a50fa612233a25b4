using System.Linq;
using System.Windows.Controls.Primitives;
using DecisionsFramework.ServiceLayer.Actions.Common;

namespace Welnotec.Host.Actions.UI.UserSelection
{
    /// <summary>
    /// Selects the current answer among a selector's ActionSelectionItem choices.
    /// </summary>
    internal static class ActionSelectionItemHelper
    {
        /// <summary>
        /// The current selection may name an item's Id or its display text; the first match is
        /// selected. With no match the selection is left as it is.
        /// </summary>
        internal static void SetSelectedItem(Selector selector, string currentSelection)
        {
            ActionSelectionItem selected = selector.Items.OfType<ActionSelectionItem>()
                .FirstOrDefault(a => a.Id == currentSelection || a.DisplayText == currentSelection);
            if (selected != null)
                selector.SelectedItem = selected;
        }
    }
}
