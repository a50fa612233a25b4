/*
 * Opens the form background designer for the background id stored on the current design surface.
 * The designer service comes from the running SilverApplication. OnCompleted runs after the
 * warning for an unusable surface, or after the designer has been requested.
 */
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Dialogs;
using Welnotec.Designers.Common;

namespace Welnotec.Designers.Forms.Editors
{
    public sealed class ShowFormBackgroundDesignerEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        public void Execute(ISilverContext context)
        {
            DesignSurface surface = context.RootPanel.FindChild<DesignSurface>();

            // A missing design surface, or a surface that cannot have a background or has no
            // id only gets the warning.
            if (surface == null || !surface.CanHaveFormBackground || string.IsNullOrEmpty(surface.FormBackgroundId))
            {
                MessageDialog.Show("No form background information found.", MessageDialogIcon.Warning);
            }
            else
            {
                NorbeTix.UI.LocalServices.IDesignerService designerService =
                    Core.SilverApplication.Current.DesignerService;
                // With no designer service, the method returns after the warning and before
                // OnCompleted.
                if (designerService == null)
                {
                    MessageDialog.Show("No designer service available.", MessageDialogIcon.Warning);
                    return;
                }

                designerService.ShowFormBackgroundDesigner(surface.FormBackgroundId);
            }

            this.OnCompleted();
        }
    }
}
