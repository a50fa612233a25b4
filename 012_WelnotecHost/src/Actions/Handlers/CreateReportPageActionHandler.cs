/*
 * Creates a report page as a Page element. The base registration handler gets "ReportPage" as its
 * second argument, the same way the print-template handler uses "PrintPageTemplate". Once the
 * element is created, the shared page designer opens on it with its folder and wasCreated set to
 * "yes".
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
    public class CreateReportPageActionHandler : BaseCreateElementRegistrationActionHandler<CreateReportPageAction>
    {
        /// <summary>
        /// ElementType.Page is shared with the plain page and print-template handlers; only the
        /// second argument tells them apart.
        /// </summary>
        public CreateReportPageActionHandler()
            : base(ElementType.Page, "ReportPage")
        {
        }

        /// <summary>
        /// Opens the page designer, which takes the folder before the new element id, as the other
        /// page-based handlers do.
        /// </summary>
        protected override void OnCreated(string elementId, string folderId)
        {
            var parameters = new Dictionary<string, string>();
            parameters["wasCreated"] = "yes";
            ShowDesignersHelper.ShowPageDesigner(folderId, elementId, parameters);
        }
    }
}
