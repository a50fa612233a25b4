using System;
using System.Collections.Generic;
using NorbeTix.UI.Dialogs;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Workers;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using Welnotec.Designers.Common;
using Welnotec.Designers.Flows;
using Welnotec.Designers.Flows.Executioner;
using Welnotec.Designers.Forms;
using Welnotec.Designers.Forms.Containers;
using Welnotec.Components.Page.ReportViewer;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Designers.Reports;
using Welnotec.Designers.Reports.Controls;
using Welnotec.Designers.Reports.Preview;
using Welnotec.Designers.Reports.Templates;
using Welnotec.Designers.Rules;

namespace Welnotec.Host.Actions
{
	/// <summary>
	/// Opens the Welnotec.Designers designers (flow, form, end form, form background, page, rule, report
	/// and text merge), their previews and the run-flow windows. A designer is built on the UI
	/// thread, its Initialize runs on a BackgroundWorker, and its DesignerWindow is shown once that
	/// finishes (as ElementRegistrationEditHelper does).
	/// </summary>
	public static class ShowDesignersHelper
	{
		private const string RegistrationIdKey = "registrationId";
		private const string FolderIdKey = "folderId";

		/// <summary>Raised on the UI thread with the registration id when a designer window closes.</summary>
		internal static event Action<string> DesignerClosed;

		#region Designers

		public static void ShowFormDesigner(string formId, IDictionary<string, string> parameters = null)
		{
			ShowDesigner(p => new FormDesigner("form", p), formId, null, parameters);
		}

		public static void ShowFormBackgroundDesigner(string formBackgroundId, IDictionary<string, string> parameters = null)
		{
			ShowDesigner(p => new FormDesigner("formBackground", p), formBackgroundId, null, parameters);
		}

		public static void ShowEndFormDesigner(string endFormId, IDictionary<string, string> parameters = null)
		{
			ShowDesigner(p => new FormDesigner("endform", p), endFormId, null, parameters);
		}

		public static void ShowPageDesigner(string folderId, string pageId, IDictionary<string, string> parameters)
		{
			ShowDesigner(p => new FormDesigner("page", p), pageId, folderId, parameters);
		}

		public static void ShowFlowDesigner(string flowId, IDictionary<string, string> parameters = null)
		{
			ShowDesigner(p => new FlowDesigner(p), flowId, null, parameters);
		}

		public static void ShowRuleDesigner(string ruleId, IDictionary<string, string> parameters)
		{
			ShowDesigner(p => new RuleDesigner(p), ruleId, null, parameters);
		}

		public static void ShowReportDesigner(string reportId, IDictionary<string, string> parameters)
		{
			ShowDesigner(p => new ReportDesigner(p), reportId, null, parameters);
		}

		public static void ShowTextMergeDesigner(string textMergeId)
		{
			ShowTextMergeDesigner(null, textMergeId);
		}

		public static void ShowTextMergeDesigner(string folderId, string textMergeId)
		{
			ShowDesigner(p => new Welnotec.Designers.TextMerge.TextMergeDesigner(p), textMergeId, folderId, null);
		}

		/// <summary>
		/// The registration id (and the folder id when given) are added to the caller's parameters;
		/// the designer is created on the UI thread and shown after its Initialize has run.
		/// </summary>
		private static void ShowDesigner(Func<IDictionary<string, string>, DesignerContext> createDesigner, string registrationId, string folderId, IDictionary<string, string> parameters)
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(() => ShowDesigner(createDesigner, registrationId, folderId, parameters));
				return;
			}

			if (String.IsNullOrEmpty(registrationId))
			{
				MessageDialog.Show("Invalid element definition.", MessageDialogIcon.Warning);
				return;
			}

			Dictionary<string, string> designerParameters = parameters == null
				? new Dictionary<string, string>()
				: new Dictionary<string, string>(parameters);
			designerParameters[RegistrationIdKey] = registrationId;
			if (!String.IsNullOrEmpty(folderId))
				designerParameters[FolderIdKey] = folderId;

			DesignerContext context = createDesigner(designerParameters);
			DesignerWindow window = new DesignerWindow(context);
			window.AfterClose += (s, e) =>
			{
				if (DesignerClosed != null)
					DesignerClosed(registrationId);
			};
			RunThenShow(context.Initialize, window.Show);
		}

		#endregion

		#region Previews

		/// <summary>The form's saved data is read as its designer reads it (the page loader takes pages and controls only).</summary>
		public static void ShowFormPreview(string formId)
		{
			byte[] data = null;
			RunThenShow(w => data = LoadElementData(formId), () => ShowFormPreview(new FormPreviewSurface(data, formId)));
		}

		public static void ShowFormPreview(byte[] formData, string registrationId, string windowTitle)
		{
			FormPreviewWindow window = ShowFormPreview(new FormPreviewSurface(formData, registrationId));
			window.Title = windowTitle;
		}

		public static void ShowEndFormPreview(string endFormId)
		{
			byte[] data = null;
			RunThenShow(w => data = LoadElementData(endFormId), () => ShowPreview(new PreviewSurface("endform", data, endFormId), null));
		}

		private static byte[] LoadElementData(string registrationId)
		{
			ConfigurationStorageServiceClient client = new ConfigurationStorageServiceClient();
			return client.GetConfigurationData(SilverServices.Context, client.GetByID(SilverServices.Context, registrationId).ComponentRegistrationId);
		}

		public static void ShowPagePreview(string folderId, string pageId)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters[RegistrationIdKey] = pageId;
			parameters[FolderIdKey] = folderId;
			ShowPreview(new PreviewSurface("page", parameters), null);
		}

		public static void ShowPagePreview(byte[] pageData, string registrationId, string windowTitle)
		{
			ShowPreview(new PreviewSurface("page", pageData, registrationId), windowTitle);
		}

		/// <summary>
		/// The report is previewed on a page of the folder, with the parameters as page data: the
		/// page holds one report viewer, configured with the report's id.
		/// </summary>
		public static void ShowReportPreview(string folderId, string reportId, DataPair[] parameters)
		{
			Dictionary<string, object> surfaceParameters = new Dictionary<string, object>();
			foreach (DataPair pair in parameters ?? new DataPair[0])
				surfaceParameters[pair.Name] = pair.OutputValue;
			surfaceParameters[FolderIdKey] = folderId;

			ReportPreviewSurface surface = new ReportPreviewSurface("page", surfaceParameters, reportId);
			ReportPreviewWindow window = new ReportPreviewWindow(surface);
			RunThenShow(surface.Initialize, () =>
			{
				SilverGrid page = new SilverGrid();
				ReportViewerPart viewer = new ReportViewerPart();
				((IConfigurableComponent)viewer).Configure(surface, new Dictionary<string, object> { { "ReportId", reportId } });
				page.AddChild(viewer, viewer, 0, 0, 1, 1);
				surface.RootContainer = page;
				foreach (ISilverFormComponent component in surface.GetComponents())
					component.Initialize();
				window.Title = surface.ReportName;
				window.Show();
			});
		}

		/// <summary>Shows the page in the holder; the page's data is loaded on a worker.</summary>
		public static void InitializePagePreview(ContentControl pageHolder, string folderId, string pageId)
		{
			if (pageHolder == null) throw new ArgumentNullException("pageHolder");

			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters[RegistrationIdKey] = pageId;
			parameters[FolderIdKey] = folderId;
			PreviewSurface surface = new PreviewSurface("page", parameters);
			// An embedded page loads without a progress window over the application.
			RunThenShow(surface.Initialize, () => pageHolder.Content = surface, false);
		}

		private static FormPreviewWindow ShowFormPreview(FormPreviewSurface surface)
		{
			FormPreviewWindow window = new FormPreviewWindow(surface);
			RunThenShow(surface.Initialize, window.Show);
			return window;
		}

		private static void ShowPreview(PreviewSurface surface, string windowTitle)
		{
			SilverWindow window = new SilverWindow(surface);
			window.Title = windowTitle;
			window.CanClose = true;
			window.CanResize = true;
			window.CanMaximize = true;
			RunThenShow(surface.Initialize, window.Show);
		}

		#endregion

		#region Report table template

		/// <summary>
		/// Edits a copy of the template against the given report fields; the handler gets true and
		/// the edited template on OK, false and the unchanged template otherwise.
		/// </summary>
		public static void EditTableTemplate(TableTemplate template, ReportFieldInfo[] fields, string title, Action<bool, TableTemplate> confirmEditorHandler)
		{
			DesignReportContext context = new DesignReportContext();
			context.AvailableFields = fields;

			var dialog = new EditTableTemplateDialog();
			dialog.WindowTitle = title;
			dialog.TableTemplate = template;
			dialog.DataLoader = new ReportFieldsCalcMergeDataLoader(context);
			dialog.ImagesDataLoader = new ReportImagesDataLoader(context);
			dialog.Closed += (s, a) =>
			{
				bool confirmed = dialog.DialogResult ?? false;
				if (confirmEditorHandler != null)
					confirmEditorHandler(confirmed, confirmed ? dialog.TableTemplate : template);
			};
			dialog.Show();
		}

		#endregion

		#region Running flows

		/// <summary>
		/// Starts the flow. With testForInputs the user is asked for the flow's inputs first (the
		/// flow input dialog) when the flow has any; the callback gets the instruction that ends
		/// the run.
		/// </summary>
		public static void ShowRunFlow(string flowId, Action<FlowExecutionStateInstruction> callback, bool testForInputs)
		{
			if (!testForInputs)
			{
				StartFlow(c => c.StartFlow(SilverServices.Context, flowId, String.Empty, String.Empty), callback);
				return;
			}

			FlowInputsHelper.GatherFlowInputs(false, "Run", flowId, (succeed, editingContext) =>
			{
				if (!succeed)
					return;
				if (editingContext == null)
					StartFlow(c => c.StartFlow(SilverServices.Context, flowId, String.Empty, String.Empty), callback);
				else
					StartFlow(c => c.StartFlowWithEditingContext(SilverServices.Context, flowId, editingContext), callback);
			});
		}

		/// <summary>Runs the flow asking the user for its inputs.</summary>
		public static void ShowRunFlowFromInput(string flowId)
		{
			ShowRunFlow(flowId, null, true);
		}

		/// <summary>Starts the flow with the data given as its named inputs.</summary>
		public static void ShowRunFlowWithData(string flowId, DataPair[] data, bool testForInputs)
		{
			ShowRunFlowWithInputs(flowId, data, testForInputs, false, c => c.StartFlowWithData(SilverServices.Context, flowId, data));
		}

		/// <summary>Starts the flow with the data given as its inputs in order.</summary>
		public static void ShowRunFlowWithPositionalData(string flowId, DataPair[] data, bool testForInputs)
		{
			ShowRunFlowWithInputs(flowId, data, testForInputs, true, c => c.StartFlowWithPositionalData(SilverServices.Context, flowId, data));
		}

		/// <summary>Shows the form a running flow waits on, and follows the flow from there.</summary>
		public static void ShowRunFlowFromInstruction(FlowExecutionStateInstruction instruction, Action callback)
		{
			ShowRunFlowWindow(instruction, callback == null ? (Action<FlowExecutionStateInstruction>)null : x => callback());
		}

		public static void ShowRunFlowWithForm(FlowExecutionStateInstruction instruction, Action callback)
		{
			ShowRunFlowFromInstruction(instruction, callback);
		}

		/// <summary>
		/// With testForInputs, a flow whose inputs are not all in the data asks the user for them
		/// (the input dialog then supplies all of the flow's inputs); otherwise the data is passed.
		/// Positional data gives the inputs in order, so there only their number counts.
		/// </summary>
		private static void ShowRunFlowWithInputs(string flowId, DataPair[] data, bool testForInputs, bool positional, Func<FlowExecutionServiceClient, FlowExecutionStateInstruction> start)
		{
			if (!testForInputs)
			{
				StartFlow(start, null);
				return;
			}

			SilverDispatcher.StartSafeThread(() =>
			{
				DataDescription[] inputs = new FlowExecutionServiceClient().GetFlowInputs(SilverServices.Context, flowId) ?? new DataDescription[0];
				string[] given = (data ?? new DataPair[0]).Select(x => x.Name).ToArray();
				if (positional ? inputs.Length <= given.Length : inputs.All(x => given.Contains(x.Name)))
					StartFlow(start, null);
				else
					ShowRunFlow(flowId, null, true);
			});
		}

		/// <summary>The flow is started on a worker thread, and its first instruction is shown.</summary>
		private static void StartFlow(Func<FlowExecutionServiceClient, FlowExecutionStateInstruction> start, Action<FlowExecutionStateInstruction> callback)
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread(() => StartFlow(start, callback));
				return;
			}

			FlowExecutionStateInstruction instruction = start(new FlowExecutionServiceClient());
			ShowRunFlowWindow(instruction, callback);
		}

		/// <summary>
		/// A FormRunSurfaceController shows each form of the run in a window, which closes when
		/// the flow ends. A run that ends at once shows no window.
		/// </summary>
		private static void ShowRunFlowWindow(FlowExecutionStateInstruction instruction, Action<FlowExecutionStateInstruction> callback)
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(() => ShowRunFlowWindow(instruction, callback));
				return;
			}

			FormRunSurfaceController controller = new FormRunSurfaceController();
			controller.RunsInWindow = true;
			SilverWindow window = new SilverWindow(controller);
			window.CanClose = true;
			window.CanResize = true;
			window.CanMaximize = true;
			controller.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == "WindowTitle")
					window.Title = controller.WindowTitle;
				else if (e.PropertyName == "WindowSize" && controller.WindowSize != Size.Empty)
				{
					// The form is sized, not the window's layer; as in the form preview, a zero or
					// infinite size sizes that axis to the form's content.
					Size size = controller.WindowSize;
					controller.Width = (!double.IsInfinity(size.Width) && size.Width != 0) ? size.Width : double.NaN;
					controller.Height = (!double.IsInfinity(size.Height) && size.Height != 0) ? size.Height : double.NaN;
				}
				else if (e.PropertyName == "IsComplete" && controller.IsComplete && window.IsShown)
					window.Close();
			};

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["formInstruction"] = instruction;
			controller.Initialize(parameters, callback);
			if (!controller.IsComplete)
				window.Show();
		}

		#endregion

		/// <summary>
		/// Runs the work on a BackgroundWorker, then the UI part on the UI thread. A shown worker's
		/// window shows the progress, and an error until the user closes it.
		/// </summary>
		private static void RunThenShow(Action<IBackgroundWorker> work, Action show, bool showWorker = true)
		{
			BackgroundWorker worker = new BackgroundWorker { CanCloseWhenCrashed = true };
			worker.Completed += (s, a) =>
			{
				SilverDispatcher.Send(() =>
				{
					try { show(); }
					finally { worker.Close(); }
				});
			};
			if (showWorker)
				worker.Show();
			else
				worker.Crashed += (s, a) => worker.Show();
			worker.Start(work);
		}
	}
}
