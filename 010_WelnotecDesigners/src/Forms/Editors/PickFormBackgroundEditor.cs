/*
 * Lets the user give a form design surface a background, either by creating a new form background
 * element or by picking an existing one. Initialize rejects editor information that is not an
 * ElementRegistrationEditorInformation whose RegistrationType parses as an ElementType. Execute
 * finds the design surface, keeps it in a field and opens a CreateOrPickElementDialog in the
 * designer's folder, with CreateFormBackground and PickForm as its callbacks. Both callbacks
 * refuse to run on the UI thread and send surface changes back to it with SilverDispatcher.Send.
 * Their failures are logged, shown in an error popup and reported as false.
 */
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Providers;
using Welnotec.Controls;
using Welnotec.Designers.Common;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using System;

namespace Welnotec.Designers.Forms.Editors
{
    public sealed class PickFormBackgroundEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        #region State

        private ElementRegistrationEditorInformation editorInformation;
        private SilverFormSurfaceBase surface;
        private DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType elementType;

        #endregion

        #region IObjectEditor

        public override void Initialize(ISilverContext context, IContextProvider provider, EditorInformation information)
        {
            base.Initialize(context, provider, information);

            this.editorInformation = information as ElementRegistrationEditorInformation;
            // Enum.TryParse matches names case-sensitively here, so a name that differs only in
            // case also makes the editor throw.
            if (this.editorInformation == null || !Enum.TryParse(this.editorInformation.RegistrationType, out this.elementType))
                throw new InvalidOperationException("Invalid editor information received.");
        }
        public void Execute(ISilverContext context)
        {
            // The found DesignSurface is used as a SilverFormSurfaceBase. When the root panel
            // holds none, only the warning is shown and OnCompleted is not called.
            SilverFormSurfaceBase surface = context.RootPanel.FindChild<DesignSurface>();
            if (surface == null)
            {
                MessageDialog.Show("Invalid component selected.", MessageDialogIcon.Warning);
            }
            else
            {
                CreateOrPickElementDialog dialog = new CreateOrPickElementDialog(
                                                        context.DesignerInformation.FolderId,
                                                        DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType.FormBackground,
                                                        this.CreateFormBackground,
                                                        this.PickForm)
                {
                    WindowTitle = "Create or Pick Form Background"
                };

                // Stored before the dialog is shown, because the callbacks read the surface from
                // this field.
                this.surface = surface;

                dialog.Closed += delegate(object s, EventArgs a)
                {
                    this.OnCompleted();
                };
                dialog.Show();
            }
        }

        #endregion
        #region Functions

        private bool CreateFormBackground(string contextId)
        {
            // Callers must invoke this off the UI thread. Only the surface update and the opening
            // of the designer are sent to the UI thread through SilverDispatcher.
            if (SilverDispatcher.IsOnUIThread)
            {
                throw new InvalidOperationException("This method cannot be called on ui thread.");
            }

            try
            {
                // The new registration id becomes the surface's FormBackgroundId and is also
                // passed to OpenDesigner, so a created background is both assigned and opened in
                // its designer.
                string registrationId = NorbeTix.UI.SilverServices.ConfigSerivce.CreateElementRegistrationFromContext(NorbeTix.UI.SilverServices.Context, contextId);

                if (this.surface != null)
                {
                    Action<string> set = (id) =>
                                        {
                                            this.surface.FormBackgroundId = id;
                                        };

                    SilverDispatcher.Send(set, registrationId);
                }

                SilverDispatcher.Send(this.OpenDesigner, registrationId);

                return true;
            }
            catch (Exception exc)
            {
                exc.LogWarning();
                SilverErrorPopup.ShowExeption("Create Form Background", exc);

                return false;
            }
        }
        private bool PickForm(string registrationId)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                throw new InvalidOperationException("This method cannot be called on ui thread.");
            }

            try
            {
                // An empty id is turned into an exception so that it takes the same log, popup and
                // false path as any other failure.
                if (string.IsNullOrEmpty(registrationId))
                    throw new InvalidOperationException("No form background specified.");

                if (this.surface != null)
                {
                    Action set = () =>
                    {
                        this.surface.FormBackgroundId = registrationId;
                    };

                    SilverDispatcher.Send(set);
                }
                return true;
            }
            catch (Exception exc)
            {
                exc.LogWarning();
                SilverErrorPopup.ShowExeption("Pick Form Background", exc);
                return false;
            }
        }
        private void OpenDesigner(string registrationId)
        {
            LocalServicesHelper.DesignerService.ShowFormBackgroundDesigner(registrationId);
        }

        #endregion
    }
}
