/*
 * Opens designers, previews, data browsers and print exports, mostly by forwarding each call to
 * ShowDesignersHelper, PagePresenterFactory or a new DataBrowser. Saving a surface edited at
 * runtime moves across threads in four steps: the public entry runs on the UI thread to read the
 * surface, a background step fetches the stored configuration bytes, a UI-thread step merges the
 * live root container into them, and a last background step writes them back. Printing pairs
 * LoadContainer, which builds a preview surface inside an ExportHtmlLayer, with CleanUpContainer,
 * which closes that layer again. The registration-designer methods look up an element registration
 * off the UI thread, choose a designer by its element type and open it through the dispatcher.
 */
using System;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Design.Report.Service.Comunication;
using Welnotec.Designers.Reports.Preview;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using Welnotec.Host.Actions;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.MiniWizard;
using Welnotec.Designers.Reports.QuickAdd;
using NorbeTix.UI.Core;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Host.Views;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Design.Page.Layouts;
using System.Windows;
using NorbeTix.UI.Export;
using DecisionsFramework.Design.ConfigurationStorage;
using System.Linq;
using NorbeTix.UI.Workers;
using DecisionsFramework.Design.Page;
using Welnotec.Designers.Forms;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Report.SubcalcFields;
using Welnotec.Host.Actions.Handlers.Pages;
using NorbeTix.UI.Controls.Layers;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.Design.Report.DesignService;
using NorbeTix.UI;
using Welnotec.Core;

namespace Welnotec.Host.LocalServices
{
	sealed class DesignerService : IDesignerService
	{
		/// <summary>
		/// The class holds no instance fields, and the private constructor makes this the only
		/// instance.
		/// </summary>
		public static readonly DesignerService Instance = new DesignerService();
		
		private DesignerService() { }

		public void ShowFormDesigner(string formId)
		{
			ShowDesignersHelper.ShowFormDesigner(formId, null);
		}

		public void ShowFormBackgroundDesigner(string formBackgroundId)
		{
			ShowDesignersHelper.ShowFormBackgroundDesigner(formBackgroundId, null);
		}

		public void ShowPageDesigner(string folderId, string pageId)
		{
			ShowDesignersHelper.ShowPageDesigner(folderId, pageId, null);
		}

		public void ShowReportDesigner(string reportId)
		{
			ShowDesignersHelper.ShowReportDesigner(reportId, null);
		}

		public void ShowReportPreview(string folderId, string reportId, params DataPair[] parameters)
		{
			ShowDesignersHelper.ShowReportPreview(folderId, reportId, parameters);
		}

		public void ShowFlowDesigner(string flowId)
		{
			ShowDesignersHelper.ShowFlowDesigner(flowId, null);
		}

		public void RunFlow(string flowId, Action<FlowExecutionStateInstruction> callback)
		{
			ShowDesignersHelper.ShowRunFlow(flowId, callback, true);
		}

        public void RunFlowWithData(string flowId, DataPair[] data)
        {
            ShowDesignersHelper.ShowRunFlowWithData(flowId, data, true);
        }

		public void ShowRunFlowFromInstruction(FlowExecutionStateInstruction instruction, Action callback = null)
		{
			ShowDesignersHelper.ShowRunFlowFromInstruction(instruction, callback);
		}

		public void ShowRuleDesigner(string ruleId)
		{
			ShowDesignersHelper.ShowRuleDesigner(ruleId, null);
		}

		public void ShowTextMergeDesigner(string textMergeId)
		{
			ShowDesignersHelper.ShowTextMergeDesigner(textMergeId);
		}

		public void ShowFormPreview(string formId)
		{
			ShowDesignersHelper.ShowFormPreview(formId);
		}

		public void ShowFormPreview(byte[] formData, string registrationId, string windowTitle)
		{
			ShowDesignersHelper.ShowFormPreview(formData, registrationId, windowTitle);
		}

		public void ShowPagePreview(byte[] pageData, string registrationId, string windowTitle)
		{
			ShowDesignersHelper.ShowPagePreview(pageData, registrationId, windowTitle);
		}

		public void ShowPageData(ContentControl pageHolder, string folderId, string pageId)
		{
			ShowDesignersHelper.InitializePagePreview(pageHolder, folderId, pageId);
		}

		public void PresentPage(ContentControl holder, string folderId, SilverlightPortalPage page, params DataPair[] parameters)
		{
            PagePresenterFactory.PresentPage(holder, folderId, page, parameters);
		}

        public void PresentPage(ContentControl holder, string folderId, SilverlightPortalPage page, bool sendNotification, params DataPair[] parameters)
        {
            PagePresenterFactory.PresentPage(holder, folderId, page, sendNotification, parameters);
        }

		public void EditTableTemplate(TableTemplate template, ReportFieldInfo[] fields, string title, System.Action<bool, TableTemplate> confirmEditorHandler)
		{
			ShowDesignersHelper.EditTableTemplate(template, fields, title, confirmEditorHandler);
		}

		/// <summary>
		/// Each BrowseData overload builds a new DataBrowser per call, so no browser state carries
		/// over between calls.
		/// </summary>
		public void BrowseData(object[] columns, System.Collections.IEnumerable data, string[] groupBy, string title)
		{
			new DataBrowser().Show(columns, data, groupBy, title);
		}
		
		public void BrowseData(ViewReportResultData viewResultData, string title)
		{
			new DataBrowser().Show(viewResultData, title);
		}

		public void BrowseData(string title, ReportColumnInfo[] columns, System.Collections.Generic.IEnumerable<ReportRow> rows, string[] groups, string[] sorts, SubCalcFieldDefinition[] subTotals)
		{
			new DataBrowser().Show(title, columns, rows, groups, sorts, subTotals);
		}

		/// <summary>
		/// LoadContainer throws on the UI thread, so this method must be called from a background
		/// thread; the tuple is ordered (pageId, folderId) because LoadContainer reads Item1 as the
		/// data id and Item2 as the folder.
		/// </summary>
		public ExportElement PringPageTemplate(IBackgroundWorker worker, PrintExportContext context, string folderId, string templatePageId)
		{
			ISilverFormComponent container = LoadContainer(worker, string.Empty, Tuple.Create(templatePageId, folderId));
			// The template's own export, or (its layout container) its printable components'; a
			// container with nothing printable gives null, and is still cleaned up below.
			ExportElement exportedContent = PrintExporter<object>.Export(container, context);
			// The container is the surface's RootContainer, which can be null; only a non-null
			// container has an export layer to close.
			if (container != null)
				CleanUpContainer(worker, container);

			return exportedContent;
		}

		public IMiniWizardStep BuildQuickAddColumnWizardSetp(string reportContextId, Action<string, bool> addColumnHandler)
		{
			return new QuickAddColumnStep(reportContextId, addColumnHandler);
		}

		public void SurfaceUpdatedAtRuntime(ISilverSurface rawSurface)
		{
			// Off the UI thread, the same call is resent through the dispatcher and this pass
			// returns, so the cast and property reads below happen only on the UI thread.
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.SafeSend(SurfaceUpdatedAtRuntime, rawSurface);
				return;
			}

			// Only form surfaces carry the registration id and root container needed below; any
			// other ISilverSurface is rejected.
			ISilverFormSurface surface = rawSurface as ISilverFormSurface;
			if(surface == null)
				throw new InvalidOperationException("Unknown surface type.");

			// Starts the background step with the registration id and root container taken from
			// the surface while still on the UI thread.
			SilverDispatcher.StartSafeThread<string, ISilverFormContainer>(SurfaceUpdatedAtRuntime, surface.ElementRegistrationId, surface.RootContainer);
		}

		/// <summary>
		/// Second step, which must run off the UI thread: it reads the element's stored
		/// configuration from configuration storage.
		/// </summary>
		private void SurfaceUpdatedAtRuntime(string registrationId, ISilverFormContainer rootContainer)
		{
			if (SilverDispatcher.IsOnUIThread)
				throw new System.InvalidOperationException("Invalid thread.");

			var proxy = new DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageServiceClient();
			byte[] data = proxy.GetConfigurationData(NorbeTix.UI.SilverServices.Context, registrationId);
			// With no stored bytes there is no surface to merge into, so a null or empty result
			// stops the chain here.
			if (data == null || data.Length == 0)
				throw new InvalidOperationException("Element registration has no configuration data.");

			// Returns to the UI thread for the merge step, which checks that it is on the UI
			// thread.
			SilverDispatcher.Send(SurfaceUpdatedAtRuntime, registrationId, data, rootContainer);
		}

		/// <summary>
		/// Third step: the stored bytes are deserialized into a new DesignSurface, its
		/// RootContainer is replaced by a clone of the live container, and the result is serialized
		/// again. The stored surface's other settings are kept, while its contents now come from
		/// the runtime edits.
		/// </summary>
		private void SurfaceUpdatedAtRuntime(string registrationId, byte[] configurationData, ISilverFormContainer rootContainer)
		{
			if (!SilverDispatcher.IsOnUIThread)
				throw new System.InvalidOperationException("Invalid thread.");

			DesignSurface surface = new DesignSurface();
			surface = ObjectGraphSerializer.Deserialize<DesignSurface>(configurationData, surface);
			// Cloning keeps the live container out of the saved graph, so later edits on screen do
			// not change the bytes being written.
			surface.RootContainer = ObjectGraphSerializer.Clone<ISilverFormContainer>(rootContainer);
			byte[] data = ObjectGraphSerializer.Serialize(surface);

			// Moves to the background for the write.
			SilverDispatcher.StartSafeThread(SurfaceUpdatedAtRuntime, registrationId, data);
		}

		/// <summary>
		/// Last step, off the UI thread: it writes the merged bytes back under the same
		/// registration id, then calls ClientEventsHandler.GetNow.
		/// </summary>
		private void SurfaceUpdatedAtRuntime(string registrationId, byte[] configurationData)
		{
			if (SilverDispatcher.IsOnUIThread)
				throw new System.InvalidOperationException("Invalid thread.");

			var proxy = new DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageServiceClient();
			proxy.SetConfigurationData(NorbeTix.UI.SilverServices.Context, registrationId, configurationData);

			ClientEventsHandler.GetNow();
		}

		/// <summary>
		/// The surface is found from the element, and the error message describes the search as one
		/// through its visual parents; when none is found an ArgumentException is thrown before any
		/// thread switching starts.
		/// </summary>
		public void SurfaceUpdatedAtRuntime(UIElement element)
		{
			ISilverSurface surface = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<ISilverSurface>(element);
			if (surface == null)
				throw new ArgumentException("Could not find a valid ISilverSurface in the visual parents list of provided element.", "element");

			this.SurfaceUpdatedAtRuntime(surface);
		}

        public void ShowPrintDialog(string folderId, string pageId)
        {
			// The controller receives LoadContainer and CleanUpContainer as callbacks, with the
			// (pageId, folderId) tuple as the data passed to them.
			var controller = new PrintExportController<Tuple<string, string>>(LoadContainer, CleanUpContainer, Tuple.Create(pageId, folderId), folderId, pageId);
			controller.ShowDialog();
        }

		private ISilverFormComponent LoadContainer(IBackgroundWorker worker, string view, Tuple<string, string> data)
		{
			if (SilverDispatcher.IsOnUIThread)
				throw new InvalidOperationException("This method can't be called on the UI thread.");

			string dataId = data.Item1;
			string folderId = data.Item2;
			PreviewSurface surface = null;
			// The lambda assigns surface, which is used right after this call, so Send must run it
			// to completion before returning; the surface and its layer are created on the UI
			// thread.
			SilverDispatcher.Send((x, y) => {

				IDictionary<string, object> parameters = new Dictionary<string, object>();
				parameters["registrationId"] = x;
				parameters["Exporting"] = true;
				parameters["folderId"] = y;
			
				surface = new PreviewSurface("page", parameters);
				// Showing the surface inside an ExportHtmlLayer lets CleanUpContainer find that
				// layer from the container later and close it.
				SilverLayer layer = new ExportHtmlLayer(surface);
				layer.Show();
			}, dataId, folderId);

			// Initialization runs on the calling worker thread, so the work passed to the worker
			// stays off the UI thread.
			surface.Initialize(worker);
			return surface.RootContainer;
		}

		private void CleanUpContainer(IBackgroundWorker worker, ISilverFormComponent container)
		{
			// Cleanup is always moved onto the UI thread, because closing the layer touches UI
			// objects.
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(CleanUpContainer, worker, container);
				return;
			}

			DependencyObject dependency = container as DependencyObject;
			// A container that is not a DependencyObject cannot be traced back to its layer, so
			// nothing is closed.
			if (dependency == null)
				return;

			ExportHtmlLayer layer = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<ExportHtmlLayer>(dependency);
			if (layer != null)
				layer.Close();
		}

		public void ShowRegistrationDesigner(string registrationId, string folderId)
		{
			// On the UI thread, the method restarts itself on a background thread so the
			// configuration-storage lookup below runs off the UI thread.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread(ShowRegistrationDesigner, registrationId, folderId);
				return;
			}

			ConfigurationStorageServiceClient proxy = new ConfigurationStorageServiceClient();
			ElementRegistration registration = proxy.GetByID(SilverServices.Context, registrationId);
			if (registration == null)
				throw new InvalidOperationException("Element registration not found!");

			Action<string> callback = null;
			
			// The first match in this order decides the designer, and a null ElementAttribute is
			// treated as empty. For example, a registration marked both Page and Form opens the
			// page designer with the given folderId. Form and EndForm share the form designer, and
			// TruthTable and Rule share the rule designer.
			if((registration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.Page))
				callback = x => ShowPageDesigner(folderId, x);
			else if((registration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.Form))
				callback = ShowFormDesigner;
			else if ((registration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.EndForm))
				callback = ShowFormDesigner;
			else if((registration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.Flow))
				callback = ShowFlowDesigner;
			else if((registration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.TruthTable))
				callback = ShowRuleDesigner;
			else if((registration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.Rule))
				callback = ShowRuleDesigner;
			else if((registration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.ReportDefinition))
				callback = ShowReportDesigner;
			else if((registration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.TextMerge))
				callback = ShowTextMergeDesigner;

			// The chosen designer is opened on the UI thread with the registration's own id.
			SilverDispatcher.Send(callback, registrationId);
		}

		/// <summary>
		/// Creates a copy of a registered element from its template and opens the new copy's
		/// designer. Unlike ShowRegistrationDesigner, there is no TextMerge branch, and a
		/// registration matching none of the types throws.
		/// </summary>
		public void ShowCopiedRegistrationDesigner(string sourceRegistrationId, string destinationFolderId, Func<string, string> nameGenerator)
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread(ShowCopiedRegistrationDesigner, sourceRegistrationId, destinationFolderId, nameGenerator);
				return;
			}

			ConfigurationStorageServiceClient proxy = new ConfigurationStorageServiceClient();
			ElementRegistration registration = proxy.GetByID(SilverServices.Context, sourceRegistrationId);
			if (registration == null)
				throw new InvalidOperationException("Element registration not found!");

			// The creation and open delegates are chosen together, so each element type gets both
			// its own Create…FromTemplate call and its matching designer.
			Func<DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext, string, string, string, string> createCallback = null;
			Action<string> callback = null;
			
			if(registration.ElementAttribute.Contains(ElementType.Page))
			{
				createCallback = proxy.CreatePageFromTemplate;
				callback = x => ShowPageDesigner(destinationFolderId, x);
			}
			else if(registration.ElementAttribute.Contains(ElementType.Form))
			{
				createCallback = proxy.CreateFormFromTemplate;
				callback = ShowFormDesigner;
			}
			else if (registration.ElementAttribute.Contains(ElementType.EndForm))
			{
				createCallback = proxy.CreateEndFormFromTemplate;
				callback = ShowFormDesigner;
			}
			else if(registration.ElementAttribute.Contains(ElementType.Flow))
			{
				createCallback = proxy.CreateFlowFromTemplate;
				callback = ShowFlowDesigner;
			}
			else if(registration.ElementAttribute.Contains(ElementType.TruthTable))
			{
				createCallback = proxy.CreateTruthTableFromTemplate;
				callback = ShowRuleDesigner;
			}
			else if(registration.ElementAttribute.Contains(ElementType.Rule))
			{
				createCallback = proxy.CreateRuleFromTemplate;
				callback = ShowRuleDesigner;
			}
			else if(registration.ElementAttribute.Contains(ElementType.ReportDefinition))
			{
				createCallback = proxy.CreateReportFromTemplate;
				callback = ShowReportDesigner;
			}

			if (createCallback == null || callback == null)
				throw new InvalidOperationException("Unknown element registration type.");

			// A blank or whitespace destination folder falls back to the source's EntityFolderID.
			// The name comes from nameGenerator applied to the source EntityName, or is a new GUID
			// string when no generator is given. For example, destinationFolderId "  " with a null
			// generator puts the copy in the source folder under a GUID name.
			string newId = createCallback(SilverServices.Context, string.IsNullOrWhiteSpace(destinationFolderId) ? registration.EntityFolderID : destinationFolderId, 
				nameGenerator == null ? Guid.NewGuid().ToString() : nameGenerator(registration.EntityName), registration.ComponentRegistrationId);
			// The designer opens on the id returned by the create call, not on the source id.
			SilverDispatcher.Send(callback, newId);
		}

		/// <summary>
		/// Follows App, then FrontendController, then Content.ContentView, then its Content as a
		/// SilverFormSurfaceBase; if any link is missing or has a different type, null is returned
		/// instead of an exception being thrown.
		/// </summary>
		public ISilverFormContainer GetCurrentPageRoot()
		{
			App app = SilverApplication.Current as App;
			if (app != null)
			{
				FrontendController frontend = app.FrontendController as FrontendController;
				if (frontend != null)
				{
					ContentView view = frontend.Content == null
						? null
						: frontend.Content.ContentView;
					if (view != null)
					{
						SilverFormSurfaceBase surface = view.Content as SilverFormSurfaceBase;
						if (surface != null)
						{
							return surface.RootContainer;
						}
					}
				}
			}
			return null;
		}
    }
}
