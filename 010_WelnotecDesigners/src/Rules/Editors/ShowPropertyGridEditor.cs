/*
 * Opens a property window for a rule step from a context that must provide an IMappingContext.
 * Without an initial step id it shows a warning. Otherwise it clears the current step and shows a
 * ContextEditor with OK and Cancel, built by a RuleStepContextBuilder for the session and initial
 * step.
 */
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Providers;
using Welnotec.Designers.Common.Mapping;
using System;
namespace Welnotec.Designers.Rules.Editors
{
    public class ShowPropertyGridEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        public void Execute(ISilverContext context)
        {
            if (context == null || !(context is IProvider<IMappingContext>))
                throw new ArgumentException("Received context was null or not valid.", "context");

            IMappingContext imc = ((context as IProvider<IMappingContext>).GetProvidedStuff());
            if (string.IsNullOrWhiteSpace(imc.InitialStepId))
            {
                MessageDialog.Show("Invalid or no step selected.", MessageDialogIcon.Warning);
            }
            else
            {
                imc.CurrentStepId = null; // always start at the top
                var editor = new ContextEditor();
                editor.ShowOkCancelButtons = true;
                editor.DisplayObjectEditors = false;
                editor.SetContextBuilder(new RuleStepContextBuilder(imc.SessionId, imc.InitialStepId, false));
                editor.ShowInWindow("Edit Rule Step Properties");
            }
            // OnCompleted is called in both branches, after the warning as well as after the
            // window is shown.
            OnCompleted();
        }
    }
}
