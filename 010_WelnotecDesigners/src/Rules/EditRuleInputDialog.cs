/*
 * Rule-specific form of the flow input dialog. It passes true, the action name, the rule id and an
 * empty string to the base constructor. It saves an edited input through the input data service,
 * using the inherited editing context, and reads the existing inputs from the stored configuration
 * registration for the id.
 */
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI;
using Welnotec.Designers.Flows;

namespace Welnotec.Designers.Rules {
    #region class EditRuleInputDialog ////////////////////////////////////////////////

    public sealed class EditRuleInputDialog : EditFlowInputDialog
    {
        #region ctor

        public EditRuleInputDialog(string actionName, string ruleId)
            : base(true, actionName, ruleId, string.Empty) { }

        #endregion

        #region overrides of EditFlowInputDialog

        protected override void AddData(string name, string flowId)
        {
            var client = new DecisionsFramework.Design.InputData.InputDataServiceClient();
            client.AddEditedRuleInputData(SilverServices.Context, flowId, name, this.editingContext);
        }

        protected override DataDescription[] GetInputs(string flowId)
        {
            var client = new DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageServiceClient();
            var registration = client.GetByID(SilverServices.Context, flowId);
            // When no registration is stored under the id, an empty array is returned instead of
            // null, so callers can always enumerate the result.
            if(registration == null)
                return new DataDescription[0];
            return registration.InputData;
        }

        #endregion
    }

    #endregion /////////////////////////////////////////////////////////////////////
}
