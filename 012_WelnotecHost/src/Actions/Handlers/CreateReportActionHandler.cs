/*
 * Creates a report element through the base registration handler with ElementType.Report and an
 * empty second argument. Once it is created, the report designer opens on the new element with
 * wasCreated set to "yes", the flag every create handler passes.
 */
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Navigation;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI.Dialogs;
using Welnotec.Host.Actions.UI;
using System.Windows.Controls;
using static NorbeTix.UI.SilverServices;
using NorbeTix.UI.Controls;
using DecisionsFramework.Utilities;
using SL = DecisionsFramework.SL;
using Design = DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using System.Collections.Generic;
using Welnotec.Host.LocalServices;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer.Utilities.Export;
using System.Windows;

namespace Welnotec.Host.Actions.Handlers
{
    public class CreateReportActionHandler : BaseCreateElementRegistrationActionHandler<CreateReportAction>
    {
        /// <summary>
        /// Unlike the page-based handlers, this one uses its own element type rather than
        /// ElementType.Page with a distinguishing second argument.
        /// </summary>
        public CreateReportActionHandler()
            : base(ElementType.Report, "")
        {
        }

        /// <summary>
        /// The report designer takes only the element id and the parameters; the folder id is not
        /// used.
        /// </summary>
        protected override void OnCreated(string elementId, string folderId)
        {
            var parameters = new Dictionary<string, string>();
            parameters["wasCreated"] = "yes";
            ShowDesignersHelper.ShowReportDesigner(elementId, parameters);
        }

    }
}
