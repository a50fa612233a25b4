/*
 * Holds the form rules a designer sets up: a visibility rule tied to one rule id, an outcome rule
 * group made of several rules, and a loader shared by both. Assigning a RuleId outside a read
 * makes FormRuleInputsLoader fetch the inputs that rule declares from configuration storage, off
 * the UI thread, and reuse inputs already set up when their names match. BeforeRead and
 * ReadComplete bracket the read, so restoring a stored RuleId does not reload its stored Inputs.
 * Validation reports invalid inputs through the loader, and outcome groups also warn when they
 * have no rules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.validation.Rules;

namespace NorbeTix.UI.Forms
{
	/// <summary>
	/// Form rule that shows/hides or enables/disables the controls it applies to by the result of
	/// a rule. Choosing the rule loads its inputs (inputs already set up keep their settings).
	/// </summary>
	[Writable]
	[ValidationRules]
	[CategoryClassification(0, "Rule Data")]
	public class FormVisibilityRule : IFormRule, IBeforeRead, IReadComplete, INotifyPropertyChanged, IValidationSource
	{
		/// <summary>
		/// True from BeforeRead until ReadComplete; while set, a RuleId assignment only stores the
		/// id and leaves Inputs as read from storage.
		/// </summary>
		private bool isReading = false;
		private string ruleName;
		private string ruleId;
		private FormVisibilityRuleType behavior = FormVisibilityRuleType.HideShow;
		private string[] applyToControls;
		private FormCustomRuleInput[] inputs;
		private string[] triggers;

		FormCustomRuleInput[] IFormRule.RuleInputs { get { return this.Inputs; } }

		/// <summary>
		/// The same array as Inputs.
		/// </summary>
		public FormCustomRuleInput[] RuleInputs { get { return this.Inputs; } }

		[WritableValue]
		[EmptyStringRule()]
		[PropertyClassification(new string[] { "Rule Data" }, 0)]
		public string RuleName
		{
			get { return this.ruleName; }
			set { this.ruleName = value; this.OnPropertyChanged("RuleName"); }
		}

		[WritableValue]
		[FormRulePickerEditor]
		[PropertyClassification(1, "Rule", "Rule Data")]
		[EmptyStringRule()]
		public string RuleId
		{
			get { return this.ruleId; }
			set
			{
				// Writing back an unchanged id returns here, so no notification is raised and no
				// reload discards the configured inputs.
				if (this.ruleId == value)
					return;
				this.ruleId = value;
				this.OnPropertyChanged("RuleId");
				// Load may finish later on a worker thread; its callback assigns Inputs and so
				// raises PropertyChanged("Inputs") there. A null Inputs is passed as an empty
				// array because Load searches the old inputs by name. Example: old inputs A and B,
				// rule declares B and C, result is the old B followed by a new C, and A is
				// dropped.
				if (!this.isReading)
					FormRuleInputsLoader.Load(value, this.Inputs ?? new FormCustomRuleInput[0], loaded => this.Inputs = loaded);
			}
		}

		[WritableValue]
		[PropertyClassification(new string[] { "Rule Data" }, 2)]
		public FormVisibilityRuleType Behavior
		{
			get { return this.behavior; }
			set { this.behavior = value; this.OnPropertyChanged("Behavior"); }
		}

		[WritableValue]
		[PropertyEditor("NorbeTix.UI.Forms.FormRuleControlsChecklistEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
		[PropertyClassification(new string[] { "Rule Data" }, 3)]
		public string[] ApplyToControls
		{
			get { return this.applyToControls; }
			set { this.applyToControls = value; this.OnPropertyChanged("ApplyToControls"); }
		}

		[WritableValue]
		[ArrayTypeEditor(true, true, false, true)]
		[PropertyClassification(new string[] { "Rule Data" }, 4)]
		public FormCustomRuleInput[] Inputs
		{
			get { return this.inputs; }
			set { this.inputs = value; this.OnPropertyChanged("Inputs"); }
		}

		[WritableValue]
		[PropertyEditor("NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
		[PropertyClassification(30, "Triggers", "Rule Data")]
		public string[] Triggers
		{
			get { return this.triggers; }
			set { this.triggers = value; this.OnPropertyChanged("Triggers"); }
		}

		public void BeforeRead()
		{
			this.isReading = true;
		}

		public void ReadComplete()
		{
			this.isReading = false;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		public ValidationIssue[] GetValidationIssues()
		{
			// Issues are attributed to this rule and name its Inputs property.
			return FormRuleInputsLoader.GetInputIssues(this, this.inputs);
		}

		public override string ToString()
		{
			// Falls back to a fixed label while no name is set.
			return string.IsNullOrEmpty(this.ruleName) ? "Visibility Rule" : this.ruleName;
		}
	}

	/// <summary>
	/// The rules that must all pass for the form's outcome OutcomePath to be taken; run in order,
	/// they stop at the first that fails.
	/// </summary>
	[Writable]
	[ValidationRules]
	public class FormOutcomeRuleGroup : IFormRule, INotifyPropertyChanged, IValidationSource
	{
		private string outcomePath;
		private FormOutcomeRule[] rules;
		private string[] triggers;

		[WritableValue]
		[EmptyStringRule()]
		[PropertyHidden]
		public string OutcomePath
		{
			get { return this.outcomePath; }
			set { this.outcomePath = value; this.OnPropertyChanged("OutcomePath"); }
		}

		/// <summary>
		/// OutcomePath as the outcome checklist edits it (a list of names): the last name picked wins.
		/// </summary>
		[PropertyEditor("NorbeTix.UI.Forms.FormRuleOutcomeChecklistEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
		[PropertyClassification(0, "Outcome", "Rule Data")]
		public string[] Outcome
		{
			// Wraps the single path in a one-element array. The setter goes through OutcomePath so
			// its change is notified: ["A","B"] gives "B", and an empty array gives null.
			get { return this.outcomePath == null ? null : new[] { this.outcomePath }; }
			set { this.OutcomePath = value == null ? null : value.LastOrDefault(); }
		}

		[WritableValue]
		[PropertyClassification(new string[] { "Rule Data" }, 1)]
		public FormOutcomeRule[] Rules
		{
			get { return this.rules; }
			set { this.rules = value; this.OnPropertyChanged("Rules"); }
		}

		[WritableValue]
		[PropertyEditor("NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
		[PropertyClassification(30, "Triggers", "Rule Data")]
		public string[] Triggers
		{
			get { return this.triggers; }
			set { this.triggers = value; this.OnPropertyChanged("Triggers"); }
		}

		/// <summary>
		/// The group stands for its outcome.
		/// </summary>
		string IFormRule.RuleId { get { return this.outcomePath; } }

		/// <summary>
		/// The inputs of all its rules.
		/// </summary>
		FormCustomRuleInput[] IFormRule.RuleInputs
		{
			// Null rules and null Inputs arrays count as empty; inputs are flattened in rule
			// order, so rules with 2 and 3 inputs give 5.
			get { return (this.rules ?? new FormOutcomeRule[0]).Where(r => r != null).SelectMany(r => r.Inputs ?? new FormCustomRuleInput[0]).ToArray(); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			// A null or empty Rules array is only a warning; a null outcomePath leaves the message
			// ending after the colon.
			if (this.rules == null || this.rules.Length == 0)
				issues.Add(new ValidationIssue(this, "No rules for outcome: " + this.outcomePath, null, BreakLevel.Warning, "Rules"));
			// Null entries in Rules are skipped, and each rule's invalid inputs are reported
			// against the group.
			foreach (FormOutcomeRule rule in this.rules ?? new FormOutcomeRule[0])
			{
				if (rule != null)
					issues.AddRange(FormRuleInputsLoader.GetInputIssues(this, rule.Inputs));
			}
			return issues.ToArray();
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(this.outcomePath) ? "Outcome Rules" : this.outcomePath;
		}
	}

	/// <summary>
	/// One rule of an outcome rule group with its inputs.
	/// </summary>
	[Writable]
	public class FormOutcomeRule : IBeforeRead, IReadComplete, INotifyPropertyChanged
	{
		private bool isReading = false;
		private string ruleId;
		private FormCustomRuleInput[] inputs;

		[WritableValue]
		[FormRulePickerEditor]
		[PropertyClassification(0, "Rule", "Rule Data")]
		public string RuleId
		{
			get { return this.ruleId; }
			set
			{
				// Same early return as the visibility rule: an unchanged id neither notifies nor
				// reloads inputs.
				if (this.ruleId == value)
					return;
				this.ruleId = value;
				this.OnPropertyChanged("RuleId");
				// The flag keeps deserialization from triggering a service call and from replacing
				// the stored inputs.
				if (!this.isReading)
					FormRuleInputsLoader.Load(value, this.Inputs ?? new FormCustomRuleInput[0], loaded => this.Inputs = loaded);
			}
		}

		[WritableValue]
		[ArrayTypeEditor(true, true, false, true)]
		[PropertyClassification(new string[] { "Rule Data" }, 1)]
		public FormCustomRuleInput[] Inputs
		{
			get { return this.inputs; }
			set { this.inputs = value; this.OnPropertyChanged("Inputs"); }
		}

		public void BeforeRead()
		{
			this.isReading = true;
		}

		public void ReadComplete()
		{
			this.isReading = false;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// Loads the inputs a chosen rule declares, keeping the inputs already set up (by name).
	/// </summary>
	internal static class FormRuleInputsLoader
	{
		/// <summary>
		/// Hands setInputs the rule's inputs: none for a blank id; the service is asked off the UI
		/// thread.
		/// </summary>
		internal static void Load(string ruleId, FormCustomRuleInput[] oldInputs, Action<FormCustomRuleInput[]> setInputs)
		{
			// Null, empty or whitespace ids clear the inputs at once, on the calling thread and
			// without a service call.
			if (string.IsNullOrWhiteSpace(ruleId))
			{
				setInputs(new FormCustomRuleInput[0]);
				return;
			}
			// On the UI thread it reruns itself on a background thread and returns, so the service
			// call below and the setInputs callback both run off the UI thread.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread(() => Load(ruleId, oldInputs, setInputs));
				return;
			}
			// Blocking service call; a missing registration or null InputData yields an empty
			// input list.
			ElementRegistration reg = new ConfigurationStorageServiceClient().GetByID(SilverServices.Context, ruleId);
			DataDescription[] inputData = reg == null ? null : reg.InputData;
			// Output follows the rule's declared input order. An old input is reused when its
			// InputName equals the declared name exactly (case-sensitive); with duplicates the
			// first one wins, otherwise a fresh input wraps the description. oldInputs must not be
			// null, which is why callers pass an empty array.
			setInputs((inputData ?? new DataDescription[0]).Select(dd =>
				oldInputs.FirstOrDefault(oi => oi.InputName == dd.Name) ?? new FormCustomRuleInput { InputDescription = dd }).ToArray());
		}

		internal static ValidationIssue[] GetInputIssues(object rule, FormCustomRuleInput[] inputs)
		{
			// Null inputs give no issues and null entries are skipped; each input the
			// ValidationEngine rejects becomes a Break-level issue on the Inputs property.
			return (inputs ?? new FormCustomRuleInput[0])
				.Where(i => i != null && !ValidationEngine.IsValid(i))
				.Select(i => new ValidationIssue(rule, "Input Not Valid: " + i.InputName, null, BreakLevel.Break, "Inputs"))
				.ToArray();
		}
	}
}
