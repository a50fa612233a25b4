/*
 * Shows the mapping editor for a flow step's conversion mappings. The editor builds a
 * ConversionMappingContext from the step's editor information, opens MappingEditor on it and
 * completes when the window closes. The context is fixed to its initial step: CurrentStepId always
 * returns that step, and assigning to it has no effect. It offers no output mappings. For the
 * initial step it uses the custom input mapping context and custom data descriptions, and for
 * other step ids it uses the ordinary step queries.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Flow.Service.Edit;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Properties;
using Welnotec.Designers.Common.Mapping;

namespace Welnotec.Designers.Flows.Editors
{
    public class ShowConversionMappingsEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        private FlowStepEditorInformation editorInfo = null;

        public override void Initialize(ISilverContext context, IContextProvider provider, EditorInformation information)
        {
            base.Initialize(context, provider, information);
            editorInfo = information as FlowStepEditorInformation;
            // Failing here lets Execute use editorInfo without a null check.
            if (editorInfo == null)
                throw new InvalidOperationException("Invalid editor information.");
        }

        public void Execute(ISilverContext context)
        {
            IMappingContext mappingContext = new ConversionMappingContext(editorInfo);
            string initialStepId = mappingContext.InitialStepId;
            // A step without an id produces a warning instead of an empty editor.
            if (string.IsNullOrWhiteSpace(initialStepId))
                MessageDialog.Show("Invalid or no step selected.", MessageDialogIcon.Warning);
            else
            {
                mappingContext.CurrentStepId = null;
                var mappingEditor = new MappingEditor(mappingContext, context) { WindowTitle = "Mapping Editor" };
                // OnCompleted runs whenever the mapping window closes.
                mappingEditor.Closed += (s, a) => { mappingContext.CurrentStepId = mappingContext.InitialStepId; OnCompleted(); };
                mappingEditor.Show();
            }
        }
    }

    public sealed class ConversionMappingContext : IMappingContext
    {
        private readonly FlowStepEditorInformation info;

        public ConversionMappingContext(FlowStepEditorInformation info)
        {
            if (info == null) throw new ArgumentNullException("info");
            this.info = info;
        }

        public string SessionId { get { return info.FlowSessionId; } }
        public string InitialStepId { get { return info.FlowStepId; } }
        public string InitialStepName { get { return string.Empty; } }

        /// <summary>
        /// Reads always return the initial step and the setter discards its value, so the mapping
        /// editor cannot switch to another step.
        /// </summary>
        public string CurrentStepId
        {
            get { return InitialStepId; }
            set { }
        }

        public string CurrentStepName { get { return InitialStepName; } }

        /// <summary>
        /// No output side is offered, and GetOutputMappingContext below returns an empty id.
        /// </summary>
        public bool HasOutputMappings { get { return false; } }

        public string GetOutputMappingContext(string stepId) { return string.Empty; }
        public string GetInputMappingContext(string stepId)
        {
            var flowService = new DecisionsFramework.Design.Flow.FlowEditServiceClient();
            // The initial step uses its custom input mapping context; any other step uses the
            // standard input context with an empty extra argument.
            return stepId == InitialStepId ?
                flowService.GetCustomInputMappingContextId(NorbeTix.UI.SilverServices.Context, SessionId, stepId) :
                flowService.GetInputMappingContextForStep(NorbeTix.UI.SilverServices.Context, SessionId, stepId, string.Empty);
        }

        public DecisionsFramework.Design.Flow.Mapping.DataDescription[] GetDataDescriptions(string stepId, string path, DecisionsFramework.Utilities.Data.DataDescriptionType dataType)
        {
            var flowService = new DecisionsFramework.Design.Flow.FlowEditServiceClient();
            // Three cases: the initial step always gets custom descriptions, with the path passed
            // as given; another step with a blank path gets its top-level descriptions; and
            // another step with a path gets the descriptions below that path.
            return stepId == InitialStepId ? flowService.GetCustomDataDescriptionsForStep(SilverServices.Context,
                SessionId, stepId, path, dataType) : string.IsNullOrWhiteSpace(path) ?
                flowService.GetDataDescriptionsForStep(SilverServices.Context, SessionId, stepId, dataType) :
                flowService.GetSubDataDescriptionsForStep(SilverServices.Context, SessionId, stepId, path, dataType);
        }
    }
}
