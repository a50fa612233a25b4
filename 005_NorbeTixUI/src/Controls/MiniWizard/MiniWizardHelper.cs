/*
 * Opens a mini wizard in a top-most layer attached to an area of the screen. Each DisplayWizard
 * overload ends in the rectangle overload, which builds the panel and shows it. The panel then
 * follows the current step's events: it swaps in the next step on MoveNext and closes on
 * completion.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.MiniWizard
{
	/// <summary>
	/// Shows a mini wizard next to an element, a point or a rectangle, starting with the given step.
	/// </summary>
	public static class MiniWizardHelper
	{
		public static IMiniWizardPanel DisplayWizard(GlobalRectangle stickTo, IMiniWizardStep firstStep, double width = double.NaN)
		{
			if (stickTo == null)
				throw new ArgumentNullException("stickTo");
			if (firstStep == null)
				throw new ArgumentNullException("firstStep");
			MiniWizardPanel panel = new MiniWizardPanel(stickTo, firstStep, width);
			panel.Show();
			return panel;
		}

		public static IMiniWizardPanel DisplayWizard(UIElement stickTo, IMiniWizardStep firstStep, double width = double.NaN)
		{
			return DisplayWizard(new GlobalRectangle(stickTo), firstStep, width);
		}

		public static IMiniWizardPanel DisplayWizard(GlobalPoint stickTo, IMiniWizardStep firstStep, double width = double.NaN)
		{
			if (stickTo == null)
				throw new ArgumentNullException("stickTo");
			// A point becomes a zero-size rectangle at that point of its source element.
			return DisplayWizard(new GlobalRectangle(stickTo.SourceElement, stickTo.SourcePoint, new Size(0, 0)), firstStep, width);
		}
	}

	/// <summary>
	/// The layer of a mini wizard: the current step's UI above one button per NextStepButtons
	/// entry (enabled while the step IsValid; a click submits the step with that button) and
	/// Cancel. MoveNext shows the next step; Completed, Cancel or closing the layer ends the wizard
	/// (a step still open is cancelled) and raises Closed.
	/// </summary>
	public class MiniWizardPanel : SilverLayer, IMiniWizardPanel
	{
		private readonly ContentControl stepHost = new ContentControl { HorizontalContentAlignment = HorizontalAlignment.Stretch };
		private readonly StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
		private IMiniWizardStep current;
		private bool completed;

		public MiniWizardPanel(GlobalRectangle stickTo, IMiniWizardStep firstStep, double width)
		{
			this.ShowOverlay = false;
			this.AutoClose = true;
			this.LayerGroupId = KnownSilverLayerGroups.TopMostLayers;
			this.LayoutStrategy = new AttachedLayoutStrategy(stickTo, 0, double.NaN, double.NaN, 0, false, false);

			StackPanel panel = new StackPanel();
			panel.Children.Add(this.stepHost);
			panel.Children.Add(this.buttons);
			Border border = new Border { Child = panel, Padding = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
			// Without a width (NaN), the border keeps its natural width.
			if (!double.IsNaN(width))
				border.Width = width;
			ThemeManager.SetStyleKey(border, "MiniWizardPanel");
			this.Content = border;

			this.Closing += (s, e) =>
			{
				// A step that ended through Completed is not cancelled; any other close cancels
				// the step that is still shown.
				if (!this.completed && this.current != null)
					this.current.Cancel();
			};
			this.AfterClose += (s, e) =>
			{
				// Detaching the step after the close keeps its later events from reaching a closed
				// panel.
				this.SetStep(null);
				if (this.Closed != null)
					this.Closed(this, EventArgs.Empty);
			};
			this.SetStep(firstStep);
		}

		public event EventHandler Closed;

		/// <summary>
		/// The step shown.
		/// </summary>
		public IMiniWizardStep CurrentStep
		{
			get { return this.current; }
		}

		private void SetStep(IMiniWizardStep step)
		{
			if (this.current != null)
			{
				// The old step's handlers are removed before the swap, so an earlier step can no
				// longer move the wizard on or end it.
				this.current.MoveNext -= this.OnMoveNext;
				this.current.Completed -= this.OnCompleted;
				if (this.current is INotifyPropertyChanged)
					((INotifyPropertyChanged)this.current).PropertyChanged -= this.OnStepPropertyChanged;
			}
			this.current = step;
			this.stepHost.Content = null;
			this.buttons.Children.Clear();
			// A null step leaves the host and the button row empty.
			if (step == null)
				return;
			step.MoveNext += this.OnMoveNext;
			step.Completed += this.OnCompleted;
			if (step is INotifyPropertyChanged)
				((INotifyPropertyChanged)step).PropertyChanged += this.OnStepPropertyChanged;
			this.stepHost.Content = step.CreateUI();
			this.BuildButtons();
		}

		private void BuildButtons()
		{
			this.buttons.Children.Clear();
			IMiniWizardStep step = this.current;
			foreach (string name in step.NextStepButtons ?? new string[0])
			{
				// Each handler captures its own button name and the step it was built for.
				string button = name;
				Button b = new Button { Content = button, MinWidth = 60, Margin = new Thickness(2), IsEnabled = step.IsValid };
				b.Click += (s, e) =>
				{
					// A button left over from an earlier step does nothing once the current step
					// has changed, and validity is checked again at click time.
					if (this.current == step && step.IsValid)
						step.Submit(button);
				};
				this.buttons.Children.Add(b);
			}
			Button cancel = new Button { Content = "Cancel", MinWidth = 60, Margin = new Thickness(2) };
			cancel.Click += (s, e) => this.Close();
			this.buttons.Children.Add(cancel);
		}

		private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender != this.current)
				return;
			if (e.PropertyName == "IsValid")
			{
				foreach (Button b in this.buttons.Children)
				{
					// Every button except Cancel follows IsValid; Cancel stays usable, so an
					// invalid step can still be left.
					if (!"Cancel".Equals(b.Content))
						b.IsEnabled = this.current.IsValid;
				}
			}
			else if (e.PropertyName == "NextStepButtons")
				this.BuildButtons();
		}

		private void OnMoveNext(IMiniWizardStep next)
		{
			// A null next step ends the wizard as a completion, not as a cancel.
			if (next == null)
				this.OnCompleted();
			else
				this.SetStep(next);
		}

		private void OnCompleted()
		{
			// The flag is set before Close so that the Closing handler doesn't cancel the finished
			// step.
			this.completed = true;
			this.Close();
		}
	}
}
