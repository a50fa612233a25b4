/*
 * Exposes a flow designer's step, and mapping data for it from the flow edit service, through
 * IMappingContext. A non-blank override id pins the context to that step. When pinned, the current
 * id ignores the designer selection and writes to it are dropped. The initial id and name are
 * captured once in the constructor. The data methods must run off the UI thread.
 */
using Welnotec.Designers.Flows;
using System.Windows;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using System;
using NorbeTix.UI;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Data;
using System.Windows.Browser;

namespace Welnotec.Designers.Common.Mapping
{
    public sealed class FlowMappingContext : IMappingContext
    {
        #region ctor
        private FlowDesigner designer;
        private string initialStepId;
        private string initialStepName;
        /// <summary>
        /// Blank or null means the context follows the designer's selection.
        /// </summary>
        private string overrideStepId = null;
        public FlowMappingContext(FlowDesigner designer, string overrideStepId = null)
        {
            if (designer == null)
            {
                throw new ArgumentNullException("designer");
            }
            this.designer = designer;
            // The override must be stored before the next two lines, because CurrentStepId and
            // CurrentStepName read it. The captured values do not follow later selection changes.
            this.overrideStepId = overrideStepId;
            this.initialStepId = this.CurrentStepId;
            this.initialStepName = this.CurrentStepName;
        }
        #endregion

        #region IMappingContext
        public string SessionId
        {
            get { return this.designer.FlowSessionId; }
        }

        public string InitialStepId
        {
            get { return this.initialStepId; }
        }

        public string InitialStepName
        {
            get { return this.initialStepName; }
        }

        public string CurrentStepId
        {
            get
            {
                // Example: with override "B" and designer selection "A" this returns "B"; with a
                // null override it returns "A".
                return !string.IsNullOrWhiteSpace(this.overrideStepId) ? this.overrideStepId : this.designer.SelectedFlowStepId;
            }
            set
            {
                if (!string.IsNullOrWhiteSpace(this.overrideStepId))
                {
                    return;
                }
                // A null value, as ShowMappingEditor sets while its window is open, is passed to
                // the designer as is.
                this.designer.SetAdornedComponent(value);
            }
        }

        public string CurrentStepName
        {
            get
            {
                FlowComponent comp = this.designer.GetFlowStepById(this.CurrentStepId);
                // Falls back to "n/a" when the step is not found or has no display name.
                return comp != null && comp.DisplayData != null && !string.IsNullOrWhiteSpace(comp.DisplayData.StepName) ? comp.DisplayData.StepName : "n/a";
            }
        }

        public string GetInputMappingContext(string stepId)
        {
            // Each data method returns the service reply as its result, and this guard keeps such
            // calls off the UI thread. A new client is created per call.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                throw new InvalidOperationException("You can't call this method on an UI thread.");
            }
            var svc = new FlowEditServiceClient();
            return svc.GetInputMappingContextForStep(SilverServices.Context, this.SessionId, stepId, null);
        }

        public bool HasOutputMappings
        {
            // Reports output mappings for every step, without asking the designer or service.
            get { return true; }
        }

        public string GetOutputMappingContext(string stepId)
        {
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                throw new InvalidOperationException("You can't call this method on an UI thread.");
            }
            var svc = new FlowEditServiceClient();
            return svc.GetOutputMappingContextForStep(SilverServices.Context, this.SessionId, stepId);
        }

        public DataDescription[] GetDataDescriptions(string stepId, string path, DataDescriptionType dataType)
        {
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                throw new InvalidOperationException("You can't call this method on an UI thread.");
            }
            var svc = new FlowEditServiceClient();
            // A blank path asks for the step's top-level descriptions; any other path asks for the
            // descriptions beneath that path.
            return string.IsNullOrWhiteSpace(path) 
                ? svc.GetDataDescriptionsForStep(SilverServices.Context, this.SessionId, stepId, dataType) 
                : svc.GetSubDataDescriptionsForStep(SilverServices.Context, this.SessionId, stepId, path, dataType);
        }
        #endregion
    }
}
