/*
 * Provides a base for quick-add wizard steps in which the step is also the content control it
 * displays. Setting HasNextStep or HasAdvancedButton rebuilds NextStepButtons, and each property
 * setter goes through ChangeProperty, which raises PropertyChanged only when the value actually
 * changes. Subclasses implement Submit and report the outcome through InvokeMoveNext or
 * InvokeCompleted, which raise the MoveNext and Completed events. The context stored by Initialize
 * is what subclasses read. CreateUI detaches the control from any earlier parent before returning
 * it, so the same instance can be shown again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Welnotec.Designers.Flows.QuickAdd
{
	public abstract class ContentStepBase : ContentControl, IQuickAddStep, INotifyPropertyChanged
	{
		public const string NextButtonName = "Next";
		public const string AdvancedButtonName = "Advanced";
		public const string FinishButtonName = "Finish";

		protected FlowQuickAddContext context;

		/// <summary>
		/// Stays null until HasNextStep or HasAdvancedButton is first set, because only
		/// UpdateNextButtons assigns it.
		/// </summary>
		private string[] nextStepButtons = null;
		private bool isValid = false;
		private bool hasAdvancedButton = false;
		private bool hasNextStep = false;

		public ContentStepBase()
		{
			this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
			this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
			this.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
		}

		public void Initialize(FlowQuickAddContext context)
		{
			this.context = context;
		}

		public bool HasNextStep
		{
			get { return this.hasNextStep;}
			set
			{
				// UpdateNextButtons runs even when ChangeProperty returns early on an unchanged
				// value.
				this.ChangeProperty(ref this.hasNextStep, value, "HasNextStep");
				UpdateNextButtons();
			}
		}

		public bool HasAdvancedButton
		{
			get { return this.hasAdvancedButton;}
			set
			{
				this.ChangeProperty(ref this.hasAdvancedButton, value, "HasAdvancedButton");
				UpdateNextButtons();
			}
		}

		/// <summary>
		/// Advanced always comes first, and the last entry is either Finish or Next. For example,
		/// HasAdvancedButton true and HasNextStep false give ["Advanced", "Finish"], while both
		/// false give ["Finish"].
		/// </summary>
		private void UpdateNextButtons()
		{
			var buttons = new List<string>();
			if (this.hasAdvancedButton)
				buttons.Add(AdvancedButtonName);
			if (!this.hasNextStep)
				buttons.Add(FinishButtonName);
			else
				buttons.Add(NextButtonName);

			// Each call builds a new array, and ChangeProperty compares arrays by reference, so
			// every call raises a NextStepButtons change even when the contents are the same.
			this.NextStepButtons = buttons.ToArray();
		}

		#region IQuickAddStep Members

		public string[] NextStepButtons
		{
			get { return this.nextStepButtons;}
			set{this.ChangeProperty(ref this.nextStepButtons, value, "NextStepButtons");}
		}

		public bool CanCancel { get { return true; } }

		public bool IsValid
		{
			get { return this.isValid;}
			set { this.ChangeProperty(ref this.isValid, value, "IsValid"); }
		}

		public virtual void Cancel()
		{
			
		}

		public virtual void CameBack()
		{
			
		}

		public event Action<IQuickAddStep> MoveNext;

		public event Action MoveBack;

		public event Action Completed;

		/// <summary>
		/// A UIElement can have only one parent, so the control is taken out of its previous
		/// ContentControl or Panel before the host places it again. Reset then lets a subclass
		/// clear state from an earlier visit.
		/// </summary>
		public virtual UIElement CreateUI()
		{
			if (this.Parent != null)
			{
				if (this.Parent is ContentControl)
					((ContentControl)this.Parent).Content = null;
				else if (this.Parent is Panel)
					((Panel)this.Parent).Children.Remove(this);
			}
            
			Reset();
			return this;
		}

		public abstract void Submit(string button, UIElement view);
		#endregion

		protected virtual void Reset()
		{
			
		}

		protected virtual void InvokeMoveNext(IQuickAddStep nextStep)
		{
			if (this.MoveNext != null)
				this.MoveNext(nextStep);
		}

		protected virtual void InvokeCompleted(string button)
		{
			if (this.Completed != null)
				this.Completed();
		}

		#region INotifyPropertyChanged Members

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// object.Equals handles nulls and uses the type's own equality, so an unchanged value
		/// raises no event. For example, setting IsValid to false while it is already false does
		/// nothing.
		/// </summary>
		protected void ChangeProperty<T>(ref T property, T value, string propertyName)
		{
			if (object.Equals(property,value))
				return;
			property = value;
			if (this.PropertyChanged != null)
				this.PropertyChanged(this,new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
