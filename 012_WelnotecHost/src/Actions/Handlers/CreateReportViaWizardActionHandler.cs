/*
 * Creates a report through the base handler's registration and opens the report designer on it.
 * Only the post-creation step is customized here.
 */
namespace Welnotec.Host.Actions.Handlers
{
    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.DataTypes;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.ServiceLayer.Utilities;
    using NorbeTix.UI;
    using System.Collections.Generic;


    public class CreateReportViaWizardActionHandler : BaseCreateElementRegistrationActionHandler<CreateReportViaWizardAction>
    {
        public CreateReportViaWizardActionHandler()
            : base(ElementType.Report, ""){
        }

        /// <summary>
        /// Passes the new id and a wasCreated flag of "yes" to the report designer. folderId is
        /// ignored.
        /// </summary>
        protected override void OnCreated(string elementId, string folderId){
            var vals = new Dictionary<string, string>();
            vals["wasCreated"] = "yes";
            ShowDesignersHelper.ShowReportDesigner(elementId, vals);
        }
    }
}
