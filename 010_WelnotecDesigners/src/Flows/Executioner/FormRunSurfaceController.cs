using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework;
using DecisionsFramework.Design.Form;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Flows.Executioner
{
	/// <summary>
	/// Runs a flow for the user: starts it on the server (or takes over a form a flow already
	/// waits on), shows each form the flow asks for in a FormRunSurface and hands the form's
	/// result back to the flow, until the flow completes or fails. Hosts follow it through
	/// PropertyChanged (IsComplete, WasFail, CurrentFormInstruction, WindowTitle, WindowSize).
	/// </summary>
	public class FormRunSurfaceController : ContentControl, INotifyPropertyChanged
	{
		private static readonly Log log = new Log(typeof(FormRunSurfaceController));

		private BaseFormInSessionInstruction currentFormInstruction;
		private bool isComplete;
		private bool wasFail;
		private string windowTitle;
		private Size windowSize = Size.Empty;
		private Action<FlowExecutionStateInstruction> completedCallback;

		public FormRunSurfaceController()
		{
			this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
			this.VerticalContentAlignment = VerticalAlignment.Stretch;
		}

		/// <summary>True when the forms are shown in a window of their own rather than in a page.</summary>
		public bool RunsInWindow { get; set; }

		public BaseFormInSessionInstruction CurrentFormInstruction
		{
			get { return this.currentFormInstruction; }
			private set { this.currentFormInstruction = value; OnPropertyChanged("CurrentFormInstruction"); }
		}

		public bool IsComplete
		{
			get { return this.isComplete; }
			private set { this.isComplete = value; OnPropertyChanged("IsComplete"); }
		}

		/// <summary>True when the run ended with an exception instead of completing.</summary>
		public bool WasFail
		{
			get { return this.wasFail; }
			private set { this.wasFail = value; OnPropertyChanged("WasFail"); }
		}

		public string WindowTitle
		{
			get { return this.windowTitle; }
			set { this.windowTitle = value; OnPropertyChanged("WindowTitle"); }
		}

		public bool HasWindowTitle
		{
			get { return this.currentFormInstruction != null && this.currentFormInstruction.ShowTitle; }
		}

		public FormPositionType DialogPositionType
		{
			get { return this.currentFormInstruction == null ? FormPositionType.FitContent : this.currentFormInstruction.DialogPositionType; }
		}

		/// <summary>The size the shown form was designed with; hosts size their window to it.</summary>
		public Size WindowSize
		{
			get { return this.windowSize; }
			set { this.windowSize = value; OnPropertyChanged("WindowSize"); }
		}

		/// <summary>
		/// Starts the flow named by "flowId": with the inputs of the run link's "editingContext" when
		/// it has one, else for the "FolderId" and "PageName" it runs for. The callback gets the
		/// instruction that ends the run.
		/// </summary>
		public void Initialize(IDictionary<string, string> parameters, Action<FlowExecutionStateInstruction> callback)
		{
			string flowId, folderId, pageName, editingContext;
			parameters.TryGetValue("flowId", out flowId);
			parameters.TryGetValue("FolderId", out folderId);
			parameters.TryGetValue("PageName", out pageName);
			parameters.TryGetValue("editingContext", out editingContext);
			if (string.IsNullOrWhiteSpace(flowId)) throw new ArgumentException("No flow to run (flowId).", "parameters");

			this.Reset(callback);
			SilverDispatcher.StartSafeThread(() =>
			{
				FlowExecutionServiceClient client = new FlowExecutionServiceClient();
				this.OnReceiveResult(string.IsNullOrEmpty(editingContext)
					? client.StartFlow(SilverServices.Context, flowId, folderId ?? string.Empty, pageName ?? string.Empty)
					: client.StartFlowWithEditingContext(SilverServices.Context, flowId, editingContext));
			});
		}

		/// <summary>Shows the form a running flow already waits on ("formInstruction").</summary>
		public void Initialize(IDictionary<string, object> parameters, Action<FlowExecutionStateInstruction> callback)
		{
			object instruction;
			parameters.TryGetValue("formInstruction", out instruction);
			if (!(instruction is FlowExecutionStateInstruction)) throw new ArgumentException("No form instruction to show (formInstruction).", "parameters");

			this.Reset(callback);
			this.OnReceiveResult((FlowExecutionStateInstruction)instruction);
		}

		private void Reset(Action<FlowExecutionStateInstruction> callback)
		{
			// A flow started in the same window (no callback of its own) ends as the one it replaced.
			if (callback != null)
				this.completedCallback = callback;
			this.isComplete = false;
			this.wasFail = false;
		}

		/// <summary>
		/// A form instruction is shown; a completion or an exception ends the run, and the content is
		/// cleared.
		/// </summary>
		protected virtual void OnReceiveResult(FlowExecutionStateInstruction result)
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(this.OnReceiveResult, result);
				return;
			}

			BaseFormInSessionInstruction formInstruction = result as BaseFormInSessionInstruction;
			if (formInstruction != null)
			{
				this.ShowForm(formInstruction);
				return;
			}

			this.Content = null;
			ExceptionResultInstruction exception = result as ExceptionResultInstruction;
			if (exception != null)
			{
				log.LogError(null, "flow {0} failed: {1}", exception.FlowTrackingId, exception.ExceptionText);
				MessageDialog.Error(exception.ExceptionMessage);
			}
			this.WasFail = exception != null;
			this.IsComplete = true;
			if (this.completedCallback != null) this.completedCallback(result);
		}

		private void ShowForm(BaseFormInSessionInstruction instruction)
		{
			FormRunSurface surface = new FormRunSurface();
			surface.ReadCompleted += (title, size) =>
			{
				this.WindowTitle = title;
				this.WindowSize = size;
			};
			surface.FormExecutionEnded += this.OnReceiveResult;
			this.Content = surface;
			this.CurrentFormInstruction = instruction;
			OnPropertyChanged("HasWindowTitle");
			OnPropertyChanged("DialogPositionType");

			surface.RunForm(instruction, instruction.FormData.ToDictionary(), instruction.FormId);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
