/*
 * Quick-add node that supplies a mini-wizard step for the given form context.
 */
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.QuickAdd
{
    public interface IQuickAddWizardStepNode
    {
        IMiniWizardStep GetStep (FormQuickAddContext context);
    }
}
