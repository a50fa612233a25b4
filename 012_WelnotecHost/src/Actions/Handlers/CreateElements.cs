/*
 * Holds create handlers that register a new element of one type through the base registration
 * class, then open the matching designer with wasCreated set to "yes".
 * CreateFormWithBackgroundActionHandler works differently. It asks for a form name, then on a
 * worker thread registers a new Form under a fresh GUID and reads the chosen background's stored
 * configuration. It copies the background's designer width and height into a form payload that
 * refers to the background, and saves both. Back on the UI thread, it signals completion and opens
 * the form designer; a failure shows an error popup instead.
 */
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using Welnotec.Host.Actions.UI;
using Welnotec.Host.LocalServices;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using SL = DecisionsFramework.SL;
using Design = DecisionsFramework.Design.ConfigurationStorage;
using Welnotec.Designers.Flows;
using Welnotec.Core.Helpers;


namespace Welnotec.Host.Actions.Handlers
{
    public sealed class CreateFormActionHandler : BaseCreateElementRegistrationActionHandler<CreateFormAction>
    {
        public CreateFormActionHandler()
            : base(ElementType.Form, "")
        {
        }

        protected override void OnCreated(string elementId, string folderId)
        {
            // Every create handler in this file passes this same wasCreated flag to its designer.
            var parameters = new Dictionary<string, string>();
            parameters["wasCreated"] = "yes";
            ShowDesignersHelper.ShowFormDesigner(elementId, parameters);
        }
    }

    /// <summary>
    /// Same pattern as the form handler, for ElementType.FormBackground and its own designer.
    /// </summary>
    public sealed class CreateFormBackgroundActionHandler : BaseCreateElementRegistrationActionHandler<CreateFormBackgroundAction>
    {
        public CreateFormBackgroundActionHandler()
            : base(ElementType.FormBackground, "")
        {
        }

        protected override void OnCreated(string elementId, string folderId)
        {
            var parameters = new Dictionary<string, string>();
            parameters["wasCreated"] = "yes";
            ShowDesignersHelper.ShowFormBackgroundDesigner(elementId, parameters);
        }
    }

    public sealed class CreateFormWithBackgroundActionHandler : BaseActionHandler
    {
        public CreateFormWithBackgroundActionHandler()
        {
        }

        /// <summary>
        /// Runs on a form background: asks for the new form's name, with the folder and the
        /// background kept in the dialog's Tag for DialogClosed.
        /// </summary>
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            StringEditDialog dialog = new StringEditDialog();
            dialog.SetupDialog("Form with Background", "Form name:", string.Empty, GetTextType.Default);
            // The order is folderID then entityID. DialogClosed passes First and Second, in that
            // order, as Process's folderId and formBackgroundId.
            dialog.Tag = new Storage<string, string>(folderID, entityID);
            dialog.Closed += DialogClosed;
            OnLayoutResized(200, 200);
            dialog.Show();
        }

        private void DialogClosed(object sender, EventArgs args)
        {
            StringEditDialog dialog = sender as StringEditDialog;
            // Returns without doing anything unless the sender is the StringEditDialog,
            // DialogResult is exactly true, and Tag holds the folder and background pair. A
            // cancel, which gives false or null, stops here.
            if (null == dialog||
                true != dialog.DialogResult ||
                false == (dialog.Tag is Storage<string, string>))
                return;
            Storage<string, string> data = (Storage<string, string>)dialog.Tag;
            // Process runs on a new thread with the typed name as given; an empty answer is not
            // rejected.
            SL.SilverDispatcher.StartThread(Process, data.First, data.Second, dialog.GetAnswer());
        }

        private void Process(string folderId, string formBackgroundId, string formName)
        {
            // This one GUID becomes the registration id, the id of the saved configuration, and
            // the id later passed to the form designer.
            string elementId = System.Guid.NewGuid().ToString();

            try
            {
                // Registers a Form with empty input and outcome lists in the target folder. The
                // typed name is used as both Name and EntityName.
                var elementRegister = new ElementRegistration();
                elementRegister.ComponentRegistrationId = elementId;
                elementRegister.ElementAttribute = new[] { ElementType.Form };
                elementRegister.Name = elementRegister.EntityName = formName;
                elementRegister.InputData = new DataDescription[] { };
                elementRegister.OutcomeData = new OutcomeScenarioData[] { };
                elementRegister.EntityFolderID = folderId;

                var configurationStorageClient = new ConfigurationStorageServiceClient();
                // Reads the stored bytes of the chosen background by its id, using the current
                // service context.
                byte[] data = configurationStorageClient.GetConfigurationData(SilverServices.Context, formBackgroundId);
                var dummyBackgroundFormData = new DummyBackgroundFormData();
                // Fills only the fields that DummyBackgroundFormData declares as writable
                // (designer width and height); the stored controls are built on the UI thread.
                SL.SilverDispatcher.Send(() => Design.ObjectGraphSerializer.Deserialize(data, dummyBackgroundFormData));
                // The payload carries the background id and the copied dimensions, and is saved
                // together with the registration in one call.
                byte[] dataForm = Design.ObjectGraphSerializer.Serialize(new DummyFormWithBackground(formBackgroundId, dummyBackgroundFormData));
                configurationStorageClient.SaveWithConfigurationData(SilverServices.Context, elementRegister, dataForm);

                // ProcessCompleted runs on the UI thread with the new form's id.
                SL.SilverDispatcher.Send(ProcessCompleted, elementId);
            }
            catch (Exception error)
            {
                // The popup is built on the UI thread.
                SL.SilverDispatcher.Send(() =>
                {
                SilverErrorPopup popup = new SilverErrorPopup();
                popup.HasCloseButton = true;
                popup.Title = "Form with Background";
                popup.Description = "Error while creating Form with Background";
                // The content shows the exception message, then a newline, then the stack trace.
                popup.Content = string.Format("{0}\n{1}", error.Message, error.StackTrace);
                popup.Show();
                });
            }
        }

        private void ProcessCompleted(string formId)
        {
            // Completion is signalled before the designer opens, and only on this success path.
            OnExecutionCompleted();
            var parameters = new Dictionary<string, string>();
            parameters["wasCreated"] = "yes";
            ShowDesignersHelper.ShowFormDesigner(formId, parameters);
        }

        /// <summary>
        /// Form payload that is serialized with ObjectGraphSerializer. Its WritableValue members
        /// are the background id and the two designer dimensions.
        /// </summary>
        [Writable]
        public sealed class DummyFormWithBackground
        {
            public DummyFormWithBackground(string formBackgroundId, DummyBackgroundFormData data)
            {
                FormBackgroundId = formBackgroundId;
                // A null data argument leaves both dimensions at 0.
                if (null != data)
                {
                    this.designerWidth = data.designerWidth;
                    this.designerHeight = data.designerHeight; 
                }
            }

            [WritableValue]
            public string FormBackgroundId { get; set; }

            [WritableValue]
            public double designerWidth { get; set; }

            [WritableValue]
            public double designerHeight { get; set; }
        }

        /// <summary>
        /// Target for deserializing a background's stored bytes. Only the designer width and height
        /// are declared here, so only those two values are taken from it.
        /// </summary>
        [Writable]
        public sealed class DummyBackgroundFormData
        {
            [WritableValue]
            public double designerWidth { get; set; }

            [WritableValue]
            public double designerHeight { get; set; }
        }
    }

    /// <summary>
    /// Registers a Flow and opens the flow designer on it.
    /// </summary>
    public sealed class CreateFlowActionHandler : BaseCreateElementRegistrationActionHandler<CreateFlowAction>
    {
        public CreateFlowActionHandler()
            : base(ElementType.Flow, "")
        {
        }

        protected override void OnCreated(string elementId, string folderId)
        {
            var parameters = new Dictionary<string, string>();
            parameters["wasCreated"] = "yes";
            ShowDesignersHelper.ShowFlowDesigner(elementId, parameters);
        }
    }

    /// <summary>
    /// Registers a Rule and opens the rule designer on it.
    /// </summary>
    public sealed class CreateRuleActionHandler : BaseCreateElementRegistrationActionHandler<CreateRuleAction>
    {
        public CreateRuleActionHandler()
            : base(ElementType.Rule, "")
        {
        }

        protected override void OnCreated(string elementId, string folderId)
        {
            var parameters = new Dictionary<string, string>();
            parameters["wasCreated"] = "yes";
            ShowDesignersHelper.ShowRuleDesigner(elementId, parameters);
        }
    }

    /// <summary>
    /// Registers a Page with an empty second argument, unlike the print-template and report-page
    /// handlers; the page designer also takes the folder.
    /// </summary>
    public sealed class CreatePageActionHandler : BaseCreateElementRegistrationActionHandler<CreatePageAction>
    {
        public CreatePageActionHandler()
            : base(ElementType.Page, "")
        {
        }

        protected override void OnCreated(string elementId, string folderId)
        {
            var parameters = new Dictionary<string, string>();
            parameters["wasCreated"] = "yes";
            ShowDesignersHelper.ShowPageDesigner(folderId, elementId, parameters);
        }
    }

    /// <summary>
    /// Registers an EndForm and opens the end-form designer on it.
    /// </summary>
    public sealed class CreateEndFormActionHandler : BaseCreateElementRegistrationActionHandler<CreateEndFormAction>
    {
        public CreateEndFormActionHandler()
            : base(ElementType.EndForm, "")
        {
        }

        protected override void OnCreated(string elementId, string folderId)
        {
            var parameters = new Dictionary<string, string>();
            parameters["wasCreated"] = "yes";
            ShowDesignersHelper.ShowEndFormDesigner(elementId, parameters);
        }
    }
}
