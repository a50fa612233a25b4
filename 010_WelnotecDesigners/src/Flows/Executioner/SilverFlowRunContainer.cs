/*
 * Embeds a running form, identified by an assignment ID read from incoming form data, inside a
 * host form and offers configurable buttons that pick outcome paths on the host surface.
 * ConsumeData takes the ID from the data key named by DataName and passes it to SetupAssignment.
 * The string overload moves off the UI thread to fetch the instruction from the form service, and
 * the instruction overload moves back onto the UI thread to build a FormRunSurfaceController in
 * the view. Watching that controller's property changes, the container selects the "Done" path
 * when the embedded run completes without failure, and disables its buttons once the embedded form
 * moves past its first instruction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.validation.Rules;
namespace Welnotec.Designers.Flows.Executioner {
	/// <summary>
	/// Possible outcomes are the configured button captions plus "Done".
	/// </summary>
	[Writable]
	[ValidationRules()]
	public sealed class SilverFlowRunContainer : SilverFormComponentBase, ISilverFormOutcomePathProvider, ISilverFormDataConsumer, IDataConsumer {
		SilverFlowRunContainerUI ui;
		/// <summary>
		/// True until the controller first reports CurrentFormInstruction, so only the initial form
		/// keeps the buttons enabled.
		/// </summary>
		bool firstFormInstruction;
		string dataName;
		string[] buttons;
		public SilverFlowRunContainer() {
			ui = null;
			firstFormInstruction = true;
			// Default buttons, used until the Buttons property is set.
			buttons = new string[]{"Skip","Close"};
			RequestedHeight = RequestedWidth = 242;
			HorizontalContentAlignment = global::System.Windows.HorizontalAlignment.Center;
			VerticalContentAlignment = global::System.Windows.VerticalAlignment.Center;
			// ui must be assigned before SetupButtons, which fills ui.stack.
			Content = ui = new SilverFlowRunContainerUI();
			SetupButtons();
		}
		#region Helpers
		public void ConsumeData(IDictionary<string,object> data) {
			string assignmentId = null;
			// With no DataName the data is ignored; a missing key or a non-string value leaves
			// assignmentId null and nothing runs.
			if(!string.IsNullOrWhiteSpace(DataName)) {
				assignmentId = data != null && data.ContainsKey(DataName) ? data[DataName] as string : null;
			}
			if(!string.IsNullOrWhiteSpace(assignmentId)) {
				SetupAssignment(assignmentId);
			}
		}
		public DataDescription[] InputData {
			get {
				List<DataDescription> results = new List<DataDescription>();
				// Declares one string input named DataName, or none while DataName is blank.
				if(!string.IsNullOrWhiteSpace(DataName)) results.Add(new DataDescription(new DecisionsNativeType(typeof(string)), DataName, false, false, true));
				return results.ToArray();
			}
		}
		protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
			base.OnPropertyChanged(sender, e);
			// Any change to Buttons rebuilds the button row.
			if(e.PropertyName == "Buttons") {
				SetupButtons();
			}
		}
		void SetupButtons() {
			string[] outcomes = buttons ?? new string[0];
			// Handlers are detached before the old buttons are cleared so they stop calling
			// OnOutcomeButtonClick.
			foreach(Button btn in ui.stack.Children.OfType<Button>()) {
				btn.Click -= OnOutcomeButtonClick;
			}
			ui.stack.Children.Clear();
			// A null Buttons array gives an empty row; each caption becomes a button whose Tag
			// holds the outcome name read on click.
			foreach(string outcome in outcomes) {
				Button btn = new Button() {
					Content = outcome,
					Tag = outcome
				};
				ThemeManager.SetStyleKey(btn, "Button");
				btn.Margin = new Thickness(5, 0, 5, 0);
				btn.ClickMode = global::System.Windows.Controls.ClickMode.Release;
				btn.Click += OnOutcomeButtonClick;
				ui.stack.Children.Add(btn);
			}
		}
		void OnOutcomeButtonClick(object sender, RoutedEventArgs e) {
			// In the designer, clicks select nothing.
			if(IsInDesignMode || !(sender is Button))
				return;
			string outcome = ((Button)sender).Tag as string;
			if(string.IsNullOrWhiteSpace(outcome))
				return;
			// Without a runtime surface provider the click does nothing.
			ISilverRuntimeFormSurface surface = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<ISilverRuntimeFormSurface>(this);
			if(surface != null)
				surface.SelectPath(outcome, true);
		}
		// Setup and execute the instruction from the given Assignment ID
		void SetupAssignment(string assignmentId) {
			if(IsInDesignMode)
				return;
			// Called from ConsumeData on the UI thread, so it reruns itself on a safe thread
			// because the service call below blocks.
			if(SilverDispatcher.IsOnUIThread) {
				SilverDispatcher.StartSafeThread(SetupAssignment, assignmentId);
				return;
			}
			FormServiceClient client = new FormServiceClient();
			// Synchronous call; its result goes to the overload below, which returns to the UI
			// thread.
			BaseFormInSessionInstruction instruction = client.GetInstructionFromAssignment(SilverServices.Context, assignmentId);
			SetupAssignment(instruction);
		}
		void SetupAssignment(BaseFormInSessionInstruction instruction) {
			// Send puts the rest on the UI thread, since the controller and ui.view are UI
			// objects.
			if(!SilverDispatcher.IsOnUIThread) {
				SilverDispatcher.Send(SetupAssignment, instruction);
				return;
			}
			FormRunSurfaceController controller = new FormRunSurfaceController();
			controller.PropertyChanged += OnControllerPropertyChanged;
			// The new controller replaces whatever the view showed before.
			ui.view.Content = controller;
			var props = new Dictionary<string, object>();
			props.Add("formInstruction", instruction);
			controller.Initialize(props, null);
		}

		void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e) {
			FormRunSurfaceController controller = ui.view.Content as FormRunSurfaceController;
			// Only a completed run with WasFail false selects "Done"; a failed run selects no
			// path.
			if(e.PropertyName == "IsComplete" && controller !=null && controller.IsComplete && !controller.WasFail) {
				ISilverRuntimeFormSurface surface = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<ISilverRuntimeFormSurface>(this);
				if(surface != null)
					surface.SelectPath("Done", true);
				return;
			}
			if(e.PropertyName == "CurrentFormInstruction") {
				// The first instruction is the assignment's own form; any later one, such as a
				// second form in the same run, disables every outcome button.
				if(firstFormInstruction)
					firstFormInstruction = false;
				else {
					foreach(Button btn in ui.stack.Children.OfType<Button>()) {
						btn.IsEnabled = false;
					}
				}
			}
		}
		#endregion
		#region Properties
		[EmptyStringRule]
		[PropertyClassification(10, "Assignment ID Data Name", new string[]{"Data"})]
		[WritableValue]
		public string DataName {
			get {
				return dataName;
			}
			set {
				ChangeProperty(ref dataName, value,"DataName");
			}
		}
		[PropertyClassification(20, "Buttons", new string[]{"Data"})]
		[WritableValue]
		public string[] Buttons {
			get {
				return buttons;
			}
			set {
				ChangeProperty(ref buttons, value, "Buttons");
			}
		}
		public string[] PossibleOutcomeNames {
			get {
				// For example, Buttons {"Skip","Close"} gives {"Skip","Close","Done"}, and null
				// Buttons gives {"Done"}.
				return (buttons ?? new string[0]).Concat(new string[]{"Done"}).ToArray();
			}
		}
		#endregion
	}
}
