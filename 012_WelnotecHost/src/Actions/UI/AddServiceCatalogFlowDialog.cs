/*
 * A resizable dialog that edits a ServiceCatalogFlowData object in a property grid and, when the
 * user confirms, turns it into a ServiceCatalogItem and hands it to the caller's callback. The
 * constructor wires the grid's context to the data object and listens for edit completion, and
 * nothing happens on cancel. The callback receives the folder id given at construction, the flow
 * name, the flow template id and the new catalog item.
 */
namespace Welnotec.Host.Actions.UI
{
	using System;
	using NorbeTix.UI.Controls;
	using PropertyGrid = NorbeTix.UI.Controls.PropertyGrid;
	using DecisionsFramework.Design.Properties;
    using DecisionsFramework.ServiceLayer.Services.ServiceCatalog;
    using Welnotec.Host.Actions.Handlers;



	public class AddServiceCatalogFlowDialog : SilverChildWindow , IPersistPopupSize
	{
		private readonly PropertyGrid.ContextEditor editor;

		private string folderId;

	    private Action<string, string, string, ServiceCatalogItem> processAction;


	    ServiceCatalogFlowData flowData;
	    public AddServiceCatalogFlowDialog(Action<string, string , string, ServiceCatalogItem> processAction, string folderID )
		{


			// Only the folder id is checked; a null or empty one throws before any editor is
			// built.
			if (string.IsNullOrEmpty(folderID))
				throw new ArgumentNullException("folderId");

		    this.folderId = folderID;
            this.processAction = processAction;

		    this.flowData = new ServiceCatalogFlowData();

            ReflectionContextProvider context = new ReflectionContextProvider(this.flowData);
            context.AfterEditComplete += contextProvider_AfterEditComplete;


		    this.editor = new PropertyGrid.ContextEditor() { ShowOkCancelButtons = true, Context = context };


		    this.Content = this.editor;
			this.CanResize = true;
		}

	    void contextProvider_AfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
	    {
	        if (args.Result == EditCompleteType.OK)
	        {
	            // A missing template id is passed on as an empty string rather than null.
	            var flowtemplateId = this.flowData.FlowTemplateId ?? string.Empty;

                var serviceitem = new ServiceCatalogItem();
                // The catalog description is the user's trimmed text followed by a fixed sentence
                // naming the flow; for example "Onboarding " and name "Hire" give "Onboarding This
                // is a catalog item for the flow:Hire".
                if (!string.IsNullOrEmpty(this.flowData.ServiceCatalogDescription))
                    serviceitem.EntityDescription = this.flowData.ServiceCatalogDescription.Trim() + " This is a catalog item for the flow:" + this.flowData.ServiceCatalogItemName;
                else
                {
                    serviceitem.EntityDescription = "This is a catalog item for the flow:" + this.flowData.ServiceCatalogItemName;
                }
                    


                serviceitem.EntityName = this.flowData.ServiceCatalogItemName;
                serviceitem.ServiceCost = this.flowData.ServiceCost;
                serviceitem.ChargeModel = this.flowData.ChargeModel;
                serviceitem.CanSuggestToUser = this.flowData.CanSuggestToUser;
                serviceitem.ExpectedDaysToComplete = this.flowData.ExpectedDaysToComplete;
                serviceitem.IsCostAproximate = this.flowData.IsCostAproximate;

                this.processAction(this.folderId, this.flowData.FlowName, flowtemplateId, serviceitem);
	        }
	    }

	    public string WindowId
	    {
	        // Fixed id under which the window's size is persisted, the same for every instance.
	        get { return "AddServiceCatalogFlowDialog"; }
	    }
	}
}
