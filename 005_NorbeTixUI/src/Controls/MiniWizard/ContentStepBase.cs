using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.MiniWizard
{
	/// <summary>
	/// A mini wizard step that is its own UI (its Content): the wizard shows NextStepButtons,
	/// enabled while IsValid, and calls Submit with the pressed one. The step then goes on with
	/// InvokeMoveNext (the next step) or ends the wizard with InvokeCompleted.
	/// </summary>
	public abstract class ContentStepBase : ContentControl, IMiniWizardStep, INotifyPropertyChanged
	{
		private string[] nextStepButtons = new string[0];
		private bool isValid;

		protected ContentStepBase()
		{
			HorizontalContentAlignment = HorizontalAlignment.Stretch;
			VerticalContentAlignment = VerticalAlignment.Stretch;
		}

		public event Action<IMiniWizardStep> MoveNext;

		public event Action Completed;

		public event PropertyChangedEventHandler PropertyChanged;

		public string[] NextStepButtons
		{
			get { return nextStepButtons; }
			protected set
			{
				nextStepButtons = value ?? new string[0];
				OnPropertyChanged("NextStepButtons");
			}
		}

		public bool IsValid
		{
			get { return isValid; }
			protected set
			{
				if (isValid == value)
					return;
				isValid = value;
				OnPropertyChanged("IsValid");
			}
		}

		public const string NextButtonName = "Next";
		public const string AdvancedButtonName = "Advanced";
		public const string FinishButtonName = "Finish";

		private bool hasNextStep;
		private bool hasAdvancedButton;

		/// <summary>
		/// Setting HasNextStep or HasAdvancedButton rebuilds NextStepButtons: Advanced (if any)
		/// first, then Next when a step follows, else Finish.
		/// </summary>
		public bool HasNextStep
		{
			get { return hasNextStep; }
			set { hasNextStep = value; UpdateNextButtons(); }
		}

		public bool HasAdvancedButton
		{
			get { return hasAdvancedButton; }
			set { hasAdvancedButton = value; UpdateNextButtons(); }
		}

		private void UpdateNextButtons()
		{
			NextStepButtons = hasAdvancedButton
				? new[] { AdvancedButtonName, hasNextStep ? NextButtonName : FinishButtonName }
				: new[] { hasNextStep ? NextButtonName : FinishButtonName };
		}

		public abstract void Submit(string button);

		/// <summary>
		/// The wizard was cancelled on this step: the step is reset.
		/// </summary>
		public virtual void Cancel()
		{
			Reset();
		}

		/// <summary>
		/// Brings the step back to its first state (selection and inputs cleared).
		/// </summary>
		protected virtual void Reset()
		{
		}

		public virtual UIElement CreateUI()
		{
			return this;
		}

		/// <summary>
		/// Goes on with the next step.
		/// </summary>
		protected void InvokeMoveNext(IMiniWizardStep nextStep)
		{
			Action<IMiniWizardStep> handler = MoveNext;
			if (handler != null)
				handler(nextStep);
		}

		/// <summary>
		/// Ends the wizard (after the step submitted with the button).
		/// </summary>
		protected void InvokeCompleted(string button)
		{
			Action handler = Completed;
			if (handler != null)
				handler();
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
