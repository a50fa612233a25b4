/*
 * Presents another IMappingContext under a step id fixed by the caller, while every other member
 * is forwarded to the wrapped context.
 */
using NorbeTix.UI;
using System;
using System.Windows;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Data;
using Welnotec.Designers.Flows;

namespace Welnotec.Designers.Common.Mapping.Editors
{
    /// <summary>
    /// Descibes a mapping context that does not actually rely on current editor state :)
    /// This uses static values from constructor. Never traverses up/down in steps.
    /// </summary>
    public class TempMappingContext : IMappingContext
    {
        #region ctor
        /// <summary>
        /// This is the wrapped context. The constructor rejects null, so the members below forward
        /// without checks.
        /// </summary>
        private IMappingContext context = null;
        public TempMappingContext(IMappingContext context, string stepId)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            this.context = context;
            this.InitialStepId = stepId;
            // The name is copied from the wrapped context's initial step, not looked up for
            // stepId, so it can describe a different step than InitialStepId.
            this.InitialStepName = context.InitialStepName;
        }
        #endregion

        #region IMappingContext
        public string SessionId
        {
            get { return this.context.SessionId; }
        }

        /// <summary>
        /// This can be null or blank, which ShowMappingEditor reports as no step selected.
        /// </summary>
        public string InitialStepId { get; private set; }

        public string InitialStepName { get; private set; }

        /// <summary>
        /// Both reads and writes go to the wrapped context, so clearing or restoring the current
        /// step here changes that context's state.
        /// </summary>
        public string CurrentStepId
        {
            get { return this.context.CurrentStepId; }
            set { this.context.CurrentStepId = value; }
        }

        public string CurrentStepName
        {
            get { return this.context.CurrentStepName; }
        }

        public string GetInputMappingContext(string stepId)
        {
            return this.context.GetInputMappingContext(stepId);
        }

        public bool HasOutputMappings
        {
            get { return this.context.HasOutputMappings; }
        }

        public string GetOutputMappingContext(string stepId)
        {
            return this.context.GetOutputMappingContext(stepId);
        }

        public DataDescription[] GetDataDescriptions(string stepId, string path, DataDescriptionType dataType)
        {
            return this.context.GetDataDescriptions(stepId, path, dataType);
        }
        #endregion
    }
}
