/*
 * Creates a print page template as a Page element. The base registration handler gets
 * "PrintPageTemplate" as its second argument, which is the only difference from the plain page and
 * report-page handlers. Once the element is created, the page designer opens on it with its folder
 * and wasCreated set to "yes".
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
    public sealed class CreatePrintPageTemplateActionHandler : BaseCreateElementRegistrationActionHandler<CreatePrintPageTemplateAction>
    {
        /// <summary>
        /// Same ElementType.Page as CreatePageActionHandler; only the second argument differs.
        /// </summary>
        public CreatePrintPageTemplateActionHandler()
            : base(ElementType.Page, "PrintPageTemplate")
        {
        }

        /// <summary>
        /// Opens the same page designer that plain pages use, passing the folder first and then the
        /// new element id.
        /// </summary>
        protected override void OnCreated(string elementId, string folderId)
        {
            var parameters = new Dictionary<string, string>();
            parameters["wasCreated"] = "yes";
            ShowDesignersHelper.ShowPageDesigner(folderId, elementId, parameters);
        }
    }
}
