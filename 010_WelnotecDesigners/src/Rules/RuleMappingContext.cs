using System;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Utilities.Data;
using DecisionsFramework.Design.Flow.Service;
using NorbeTix.UI;
using Welnotec.Designers.Common.Mapping;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules
{
    /// <summary>
    /// Mapping context over a live RuleDesigner: it follows the designer's selected rule step, and
    /// maps a step's anchor through the rule edit service. Rules have no output mappings.
    /// </summary>
    public sealed class RuleMappingContext : IMappingContext
    {
        private RuleDesigner designer;
        private string initialStepId;
        private string initialStepName;

        public RuleMappingContext(RuleDesigner designer)
        {
            if (designer == null)
                throw new ArgumentNullException("designer");
            this.designer = designer;
            // The initial id and name are taken at construction; later selection changes do not
            // alter them.
            this.initialStepId = this.CurrentStepId;
            this.initialStepName = this.CurrentStepName;
        }

        public string SessionId
        {
            get { return this.designer.RuleSessionId; }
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
            get { return this.designer.CurrentRuleStep == null ? null : this.designer.CurrentRuleStep.Id; }
            set { this.designer.SetCurrentRuleStep(value); }
        }

        public string CurrentStepName
        {
            get
            {
                var step = this.designer.CurrentRuleStep as RuleModelBase;
                // Falls back to "n/a" when no step is selected or it has no label.
                return step != null && !string.IsNullOrWhiteSpace(step.Label) ? step.Label : "n/a";
            }
        }

        public string GetInputMappingContext(string stepId)
        {
            // The service client calls here are synchronous, so callers have to run off the UI
            // thread or these methods throw.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("You can't call this method on an UI thread.");
            var svc = new RuleEditServiceClient();
            return svc.GetAnchorMappingContextForStep(SilverServices.Context, this.SessionId, stepId);
        }

        public bool HasOutputMappings
        {
            get { return false; }
        }

        public string GetOutputMappingContext(string stepId)
        {
            throw new NotSupportedException("Rules have no output mappings.");
        }

        /// <summary>
        /// A rule's data is the same for all its steps, so the step and data type do not narrow
        /// it.
        /// </summary>
        public DataDescription[] GetDataDescriptions(string stepId, string path, DataDescriptionType dataType)
        {
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("You can't call this method on an UI thread.");
            var svc = new RuleEditServiceClient();
            return string.IsNullOrWhiteSpace(path)
                ? svc.GetDataDescriptions(SilverServices.Context, this.SessionId)
                : svc.GetSubDataDescriptions(SilverServices.Context, this.SessionId, path);
        }
    }
}
