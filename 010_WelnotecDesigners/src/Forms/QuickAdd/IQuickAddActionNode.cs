/*
 * Quick-add node that performs an action and then invokes a success callback.
 */
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.QuickAdd
{
    public interface IQuickAddActionNode
    {
        void PerformAction (FormQuickAddContext context, System.Action successCalldback);
    }
}
