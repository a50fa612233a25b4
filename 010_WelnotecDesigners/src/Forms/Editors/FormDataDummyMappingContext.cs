/*
 * Serves read-only data descriptions of a form's data to a mapping picker, built from the form's
 * custom input data and the outputs of its data flows. Only GetDataDescriptions and InitialStepId
 * answer; every other IMappingContext member throws NotSupportedException. The root list is built
 * on the first call and kept, so later calls reuse it and do not see changes made to the arrays
 * after that.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using Welnotec.Designers.Common.Mapping;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Designers.Forms.Editors
{
    public sealed class FormDataDummyMappingContext : IMappingContext
    {
        #region State

        private FormInputDataDescription[] inputData;
        private FormDataFlow[] formDataFlows;
        private DataDescription[] rootData = null;
        private FormInputDataDescription[] formInputDataDescription;

        #endregion

        #region Constructor

        public FormDataDummyMappingContext(FormInputDataDescription[] inputData, FormDataFlow[] formDataFlows)
        {
            // Null arrays become empty arrays, so a context can be built for a form with no input
            // data or no flows.
            this.inputData = inputData ?? (new FormInputDataDescription[0]);
            this.formDataFlows = formDataFlows ?? (new FormDataFlow[0]);
        }

        #endregion
        #region [API] IMappingContext

        public string InitialStepId { get { return String.Empty; } }

        public string SessionId { get { throw new NotSupportedException(); } }

        public string InitialStepName { get { throw new NotSupportedException(); } }

        public string CurrentStepId { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public string CurrentStepName { get { throw new NotSupportedException(); } }

        public string GetInputMappingContext(string stepId) { throw new NotSupportedException(); }

        public bool HasOutputMappings { get { throw new NotSupportedException(); } }

        public string GetOutputMappingContext(string stepId) { throw new NotSupportedException(); }

        public DataDescription[] GetDataDescriptions(string stepId, string path, DataDescriptionType dataType)
        {
            // Only reading is supported: a WRITE request throws, and any other type is answered
            // from the same root list in READ mode.
            if (dataType == DataDescriptionType.WRITE) throw new NotSupportedException();

            // Built once: an input entry counts only when it is non-null with a non-blank TypeId,
            // and a flow output only when it is non-null, not ignored and has a non-blank
            // FormDataName; null descriptions are dropped. For example, inputs A (TypeId x) and B
            // (blank TypeId), plus one flow with outputs total and an ignored one, give a root
            // list of A's description and total's.
            if (this.rootData == null)
            {
                var initial = from i in ((this.inputData ?? new FormInputDataDescription[0]))
                              where i != null && !string.IsNullOrWhiteSpace(i.TypeId)
                              select i.GetDataDescription();

                List<DataDescription> additional = new List<DataDescription>(
                                                initial.Where(d => d != null));

                foreach (FormDataFlow flow in this.formDataFlows ?? new FormDataFlow[0])
                {
                    if (flow == null || flow.FlowOutputs == null || flow.FlowOutputs.Length == 0)
                    { continue; }

                    foreach (FormDataFlowOutput flowOutput in flow.FlowOutputs)
                    {
                        if (flowOutput == null || flowOutput.Ignore || string.IsNullOrWhiteSpace(flowOutput.FormDataName))
                        { continue; }

                        DataDescription description = flowOutput.GetDataDescription();

                        if (description != null)
                        {
                            additional.Add(description);
                        }
                    }
                }

                this.rootData = additional.ToArray();

                // Each root records whether it has readable sub-elements, computed once here while
                // the list is built.
                foreach (DataDescription description in this.rootData)
                {
                    description.HasReadableSubElements =
                        DataUtilities.HasSubElements(description, DataDescriptionType.READ);
                }
            }

            if (this.rootData == null || this.rootData.Length == 0)
                return new DataDescription[0];
            // A blank path asks for the root level. Any other path is resolved against the cached
            // roots by DataUtilities in READ mode.
            if (string.IsNullOrWhiteSpace(path))
                return this.rootData;

            return DataUtilities.GetDataDescriptions(this.rootData, path, DataDescriptionType.READ, true);
        }
        #endregion
    }
}
