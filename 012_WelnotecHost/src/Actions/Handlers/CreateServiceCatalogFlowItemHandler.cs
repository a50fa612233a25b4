/*
 * Lets a user create a flow together with a service catalog entry for it. Execute opens a dialog
 * on the UI thread, and the dialog calls back into ProcessInvoker with a folder, a name, an
 * optional template id and the catalog details. ProcessInvoker moves to a worker thread and then
 * runs these steps in order: it creates a subfolder, creates the flow inside it, registers a
 * catalog item for that flow in the original folder, copies the dialog's values onto the stored
 * item, saves it and opens the flow designer. ServiceCatalogFlowData is a separate property bag
 * that groups its fields into three labelled categories.
 */
namespace Welnotec.Host.Actions.Handlers;

using System;
using System.Windows;

using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Themes;

using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ServiceCatalog;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using Welnotec.Editors.Attributes;

public class CreateServiceCatalogFlowItemHandler : BaseActionHandler
{
    public override void Execute(AbstractUserContext userContext, BaseActionType action, String entityID, String entityTypeName, String folderID)
    {
        // entityTypeName may be empty but not null, while entityID must be non-empty; neither is
        // read after these checks, because the dialog only needs folderID.
        if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
        if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");

        // Building the dialog is UI work, so ShowDialog is dispatched with the folder id as its
        // argument.
        SilverDispatcher.Send(ShowDialog, folderID);
    }

    void ShowDialog(string folderID)
    {
        // The dialog receives ProcessInvoker as the callback that does the creation, and folderID
        // becomes the parent for everything created there.
        var dialog = new Welnotec.Host.Actions.UI.AddServiceCatalogFlowDialog(ProcessInvoker, folderID);
        dialog.WindowTitle = "Create Service Catalog Flow";
        dialog.Closed += OnDialogClosed;
        this.OnLayoutResized(420, 620);
        dialog.Show();
    }

    void OnDialogClosed(object sender, EventArgs e)
    {
        this.OnExecutionCompleted();
    }

    void ProcessInvoker(string folderId, string elementName, string templateId, ServiceCatalogItem catalogItem)
    {
        // A call that arrives on the UI thread restarts this method on a worker thread with the
        // same four arguments, so the service calls below never run on the UI thread.
        if (SilverDispatcher.IsOnUIThread)
        {
            SilverDispatcher.StartThread(ProcessInvoker, folderId, elementName, templateId, catalogItem);
        }
        else
        {
            try
            {
                // The subfolder id is a fresh GUID and its name is the element name with "[Flow]"
                // in front, so "Onboarding" gives "[Flow]Onboarding". It is a designer project
                // folder placed under folderId.
                var subFolderId = SilverServices.FolderService.CreateSubFolder(SilverServices.Context, Guid.NewGuid().ToString(), "[Flow]" + elementName, "DecisionsFramework.Design.DesignerProjectFolder", folderId);

                // A null or empty templateId creates a blank flow, and any other value copies the
                // given template. Either way the flow lives in the new subfolder and its id is
                // used by the next steps.
                var id = string.IsNullOrEmpty(templateId) ? SilverServices.ConfigSerivce.CreateFlow(SilverServices.Context, subFolderId, elementName) : SilverServices.ConfigSerivce.CreateFlowFromTemplate(SilverServices.Context, subFolderId, elementName, templateId);
                // The catalog item goes into the original folderId, not the subfolder, and is tied
                // to the new flow's id.
                var serviceItemId = SilverServices.ServiceCatalogService.CreateFlowServiceCatalogItem(SilverServices.Context, folderId, id);

                // The item is read back from the service, and only these seven fields are
                // overwritten from the dialog's catalogItem before saving; every other field keeps
                // the value the service set when it created the item.
                var serviceCatalogItem = SilverServices.ServiceCatalogService.GetByID(SilverServices.Context, serviceItemId);
                serviceCatalogItem.EntityName = catalogItem.EntityName;
                serviceCatalogItem.EntityDescription = catalogItem.EntityDescription;
                serviceCatalogItem.ServiceCost = catalogItem.ServiceCost;
                serviceCatalogItem.ChargeModel = catalogItem.ChargeModel;
                serviceCatalogItem.CanSuggestToUser = catalogItem.CanSuggestToUser;
                serviceCatalogItem.ExpectedDaysToComplete = catalogItem.ExpectedDaysToComplete;
                serviceCatalogItem.IsCostAproximate = catalogItem.IsCostAproximate;

                SilverServices.ServiceCatalogService.Save(SilverServices.Context, serviceCatalogItem);

                // This line is reached only when every service call above succeeded.
                ShowDesignersHelper.ShowFlowDesigner(id, null);
            }
            catch (Exception ex)
            {
                // Any failure in the steps above leaves earlier steps in place; the subfolder or
                // flow may already exist when this popup shows.
                // Shown on the UI thread; this runs on a worker thread.
                SilverDispatcher.Send(() =>
                {
                    var childWindow = new SilverErrorPopup();
                    childWindow.HasCloseButton = true;
                    childWindow.Title = "ServiceCatalogFlow";
                    childWindow.Description = "Error while Creating Service Catalog Flow Item";
                    childWindow.Content = string.Format("{0}\n{1}", ex.Message, ex.StackTrace);
                    childWindow.Show();
                });
            }

            // This runs after both the success path and the error path, on the UI thread.
            SilverDispatcher.Send(this.OnExecutionCompleted);
        }

    }
}

/// <summary>
/// Declares three categories, numbered 0 to 2, which the properties below name in their
/// classifications along with a label and a position number.
/// </summary>
[ValidationRules]
[CategoryClassification(0, new[] { "Service Catalog Item Information" })]
[CategoryClassification(1, new[] { "Flow Information" })]
[CategoryClassification(2, new[] { "Service Information" })]

public class ServiceCatalogFlowData
{
    // The defaults are zero cost, not approximate, fixed-cost charging, -1 days to complete and
    // not suggested to users.
    double serviceCost = 0.0;
    bool isCostAproximate = false;
    ChargeModel chargeModel = ChargeModel.FixedCost;
    int expectedDaysToComplete = -1;

    bool canSuggestToUser = false;

    string serviceCatalogItemName = null;
    string serviceCatalogDescription;
    string flowName;
    string flowTemplateID;


    // This name and the flow name are the two required properties, and each has its own message.
    [PropertyClassification(new[] { "Service Catalog Item Information" }, "Name", 0)]
    [RequiredProperty("Catalog Item Name is required")]
    public string ServiceCatalogItemName
    {
        get { return this.serviceCatalogItemName; }
        set { this.serviceCatalogItemName = value; }
    }

    [PropertyClassification(new[] { "Service Catalog Item Information" }, "Description", 1)]
    [RichTextInputEditor]
    public string ServiceCatalogDescription
    {
        get { return this.serviceCatalogDescription; }
        set { this.serviceCatalogDescription = value; }
    }

    [PropertyClassification(new[] { "Service Catalog Item Information" }, "Can Suggest To User", 2)]
    public bool CanSuggestToUser
    {
        get { return this.canSuggestToUser; }
        set { this.canSuggestToUser = value; }
    }

    [PropertyClassification(new[] { "Service Information" }, "Service Cost", 0)]
    public Double ServiceCost
    {
        get { return this.serviceCost; }
        set { this.serviceCost = value; }
    }

    [PropertyClassification(new[] { "Service Information" }, "Is Cost Approximate ", 1)]
    public bool IsCostAproximate
    {
        get { return this.isCostAproximate; }
        set { this.isCostAproximate = value; }
    }

    [PropertyClassification(new[] { "Service Information" }, "Charge Model", 2)]
    public ChargeModel ChargeModel
    {
        get { return this.chargeModel; }
        set { this.chargeModel = value; }
    }

    [PropertyClassification(new[] { "Service Information" }, "Days to Complete", 3)]
    public Int32 ExpectedDaysToComplete
    {
        get { return this.expectedDaysToComplete; }
        set { this.expectedDaysToComplete = value; }
    }

    [PropertyClassification(new[] { "Flow Information" }, "Template", 1)]
    [ElementRegistrationPickerEditor(ElementType.Flow, ElementType.ServicesFlow)]
    public string FlowTemplateId
    {
        get { return this.flowTemplateID; }
        set { this.flowTemplateID = value; }
    }

    // The flow name has position 0 and the template has position 1 in their group, even though the
    // template property is declared first.
    [PropertyClassification(new[] { "Flow Information" }, "Name", 0)]
    [RequiredProperty("Flow Name is required")]
    public string FlowName
    {
        get { return this.flowName; }
        set{this.flowName = value;}
    }


}
