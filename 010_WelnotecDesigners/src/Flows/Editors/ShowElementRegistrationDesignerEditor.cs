/*
 * Object editor that opens the designer of the element registered on a flow step. Execute requires
 * editor information, a registration id and a registration type that parses to ElementType, and
 * throws a BusinessRuleException if any is missing or invalid. When the context is a FlowDesigner,
 * Execute first submits that designer's context provider. It then opens the element designer for
 * the step with no extra parameters and signals completion.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Flow.Service.Edit;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Design.Properties;
using Welnotec.Controls;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Providers;
using NorbeTix.UI;
using DecisionsFramework.Design.Flow;

namespace Welnotec.Designers.Flows.Editors
{
    public sealed class ShowElementRegistrationDesignerEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        private ElementRegistrationEditorInformation editorInformation;

        public override void Initialize(ISilverContext context, IContextProvider provider, EditorInformation information)
        {
            base.Initialize(context, provider, information);
            this.editorInformation = information as ElementRegistrationEditorInformation;
        }

        public void Execute(ISilverContext context)
        {
            if (editorInformation == null)
            {
                throw new DecisionsFramework.BusinessRuleException("Invalid Editor Information");
            }

            if (string.IsNullOrEmpty(editorInformation.RegistrationId))
            {
                throw new DecisionsFramework.BusinessRuleException("Missing Element Registration");
            }

            ElementType elementType;
            // The parse is case-sensitive, and the error message includes the string that failed
            // to parse.
            if (!Enum.TryParse<ElementType>(editorInformation.RegistrationType, out elementType))
            {
                throw new DecisionsFramework.BusinessRuleException(string.Format("Cannot find provided registration type: {0}", editorInformation.RegistrationType));
            }


            // Only a FlowDesigner context has its context provider submitted, and only when the
            // provider exists; any other context skips this step.
            if (context is FlowDesigner)
            {
                var contextProvider = ((FlowDesigner)context).GetContextProvider();
                if (contextProvider != null)
                    contextProvider.Submit();
            }

            ElementRegistrationEditHelper.OpenDesigner(elementType, editorInformation.FlowSessionId, editorInformation.FlowStepId,
                editorInformation.RegistrationId, new KeyValuePair<string, string>[] { });
            // Completion is signalled only after every check has passed; any exception above skips
            // it.
            OnCompleted();
        }
    }
}
