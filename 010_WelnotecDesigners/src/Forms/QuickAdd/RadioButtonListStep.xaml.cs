/*
 * Builds a wizard step that lists quick-add items as radio buttons. On submit it either runs the
 * chosen action item or moves to the step that a chosen wizard item supplies. Items come from an
 * explicit array or from a handler's root item. When the root's sub-items load asynchronously, the
 * list is filled when the root raises its loaded or error event. Checking a radio button records
 * the chosen item and sets HasNextStep, HasAdvancedButton and IsValid, and Submit later acts on
 * that recorded item.
 */
using System;
using System.Linq;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Themes;
using System.Windows.Controls;
using System.Windows;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public partial class RadioButtonListStep : QuickAddContentStepBase
	{
		#region Fields

		/// <summary>
		/// Context that is wrapped together with the pressed button and passed to action and wizard
		/// items on Submit.
		/// </summary>
		private FormQuickAddContext context = null;
		/// <summary>
		/// Item behind the checked radio button; it is null until one is checked, and Submit does
		/// nothing while it is neither an action nor a wizard item.
		/// </summary>
		private IFormQuickAddItem currentItem = null;

		#endregion

		#region Constructor

		/// <summary>
		/// Shared by both public constructors; the null check runs before InitializeComponent, so
		/// the panel is built only for a non-null context.
		/// </summary>
		private RadioButtonListStep(FormQuickAddContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			this.context = context;

			this.InitializeComponent();
		}

		public RadioButtonListStep(FormQuickAddContext context, params IFormQuickAddItem[] items)
			: this(context)
		{
			this.SetupItems(items);
		}

		public RadioButtonListStep(FormQuickAddContext context, IFormQuickAddHandler handler)
			: this(context)
		{
			// With no root item the step shows a disabled placeholder; async roots start loading
			// here and fill the panel later through their events.
			if (handler.RootQuickAddItem == null)
				this.SetupItems(null);
			else if (handler.RootQuickAddItem.HasAsyncItems)
			{
				// Handlers are attached before LoadAsyncItems is called, so even a load that
				// completes at once reaches this step.
				handler.RootQuickAddItem.ErrorLoadingItems += this.OnRootQuickAddItemErrorLoadingItems;
				handler.RootQuickAddItem.ItemsLoaded += this.OnRootQuickAddItemItemsLoaded;
				handler.RootQuickAddItem.LoadAsyncItems();
			}
			else
				this.SetupItems(handler.RootQuickAddItem.SubItems);

		}

		#endregion

		#region Event Handlers

		private void OnRootQuickAddItemItemsLoaded(IFormQuickAddItem item)
		{
			this.SetupItems(item == null ? null : item.SubItems);
		}

		private void OnRootQuickAddItemErrorLoadingItems(IFormQuickAddItem item, Exception ex)
		{
			// Replaces any listed items with a single disabled entry, so no item can be chosen.
			this.panel.Children.Clear();
			var radio = this.CreateRadioButton("error loading items", null);
			radio.IsEnabled = false;
			this.panel.Children.Add(radio);
		}

		#endregion

		#region Private Methods
		
		private void SetupItems(IFormQuickAddItem[] items)
		{
			this.panel.Children.Clear();

			// A null or empty list still yields one disabled entry, so the panel is never blank.
			if (items == null || items.Length == 0)
			{
				var radio = this.CreateRadioButton("no choices", null);
				radio.IsEnabled = false;
				this.panel.Children.Add(radio);
			}
			else
			{
				RadioButton radioButton;
				foreach (IFormQuickAddItem item in items)
				{
					radioButton = CreateRadioButton(item.Label, item);

					this.panel.Children.Add(radioButton);
				}
			}
		}

		/// <summary>
		/// Tag carries the item that OnRadioButtonChecked reads back; placeholders pass null, which
		/// that handler treats as no selection.
		/// </summary>
		private RadioButton CreateRadioButton(string label, IFormQuickAddItem tag)
		{
			var radio = new RadioButton();
			radio.Content = label;
			radio.Tag = tag;
			radio.Margin = new Thickness(4, 5, 4, 5);
			radio.Checked += this.OnRadioButtonChecked;
			radio.HorizontalAlignment = HorizontalAlignment.Stretch;
			ThemeManager.SetStyleKey(radio, "RadioButton");
			return radio;
		}

		private void OnRadioButtonChecked(object sender, RoutedEventArgs e)
		{
			// Scans the panel for the first button whose IsChecked is true instead of relying on
			// sender.
			var radio = this.panel.Children
				.OfType<RadioButton>()
				.FirstOrDefault(b => b.IsChecked == true);

			if (radio == null || !(radio.Tag is IFormQuickAddItem))
			{
				this.currentItem = null;
				this.HasNextStep = false;
				this.IsValid = false;
			}
			else
			{
				IFormQuickAddItem item = (IFormQuickAddItem)radio.Tag;

				this.currentItem = item;
				// Wizard items enable Next, and any other item shows the advanced button instead;
				// only action or wizard items make the step valid.
				this.HasNextStep = item is IFormQuickAddWizardItem;
				this.HasAdvancedButton = !this.HasNextStep;
				this.IsValid = item is IFormQuickAddActionItem || item is IFormQuickAddWizardItem;
			}
		}

		#endregion

		public override void Submit(string button)
		{
			// Combines the stored context with the pressed button and this step, and is handed to
			// whichever item handles the submit.
			var ctx = new FormQuickAddContextWrapper(this.context, button, this);

			if (this.currentItem is IFormQuickAddActionItem)
			{
				((IFormQuickAddActionItem) currentItem).Execute(ctx);
				this.InvokeCompleted(button);
			}
			else if (this.currentItem is IFormQuickAddWizardItem)
			{
				// A null step from the wizard item leaves the wizard on this step.
				var nextStep = ((IFormQuickAddWizardItem) currentItem).GetStep(ctx);

				if (nextStep != null)
					this.InvokeMoveNext(nextStep);
			}
		}
	}
}
