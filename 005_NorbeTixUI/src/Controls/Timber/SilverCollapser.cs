/*
 * Implements a toggle control that tracks hover and press on its template root. It maps these,
 * together with a collapsed flag, onto two visual state groups. Mouse handlers update the flags
 * and call UpdateVisualStates, which moves to a state only when it differs from the last one
 * applied. A press captures the mouse, and the release toggles only when the pointer is still
 * within the control's bounds, which gives click behaviour. Expand and Collapse change the flag,
 * refresh the visuals and then raise Expanded or Collapsed.
 */
namespace NorbeTix.UI.Controls.Timber
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	[TemplateVisualState(GroupName = "Mouse", Name = "Normal")]
	[TemplateVisualState(GroupName = "Mouse", Name = "Hover")]
	[TemplateVisualState(GroupName = "Mouse", Name = "PressedOver")]
	[TemplateVisualState(GroupName = "Mouse", Name = "PressedOutside")]
	[TemplateVisualState(GroupName = "State", Name = "Collapsed")]
	[TemplateVisualState(GroupName = "State", Name = "Expanded")]
	[TemplatePart(Name = "Root", Type = typeof(FrameworkElement))]
	public sealed class SilverCollapser : Control
	{
		public SilverCollapser()
		{
			this.mouseHovering = false;
			this.mousePressed = false;
			// The control starts collapsed, so the first click that completes inside it expands
			// it.
			this.collapsed = true;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			FrameworkElement newRoot = GetTemplateChild("Root") as FrameworkElement;
			if (newRoot == root) return;

			if (root != null)
			{
				root.MouseEnter -= OnRootMouseEnter;
				root.MouseLeave -= OnRootMouseLeave;
				root.MouseLeftButtonDown -= OnRootMouseLeftButtonDown;
				root.MouseLeftButtonUp -= OnRootMouseLeftButtonUp;
				root.MouseMove -= OnRootMouseMove;
			}

			root = newRoot;

			if (root != null)
			{
				root.MouseEnter += OnRootMouseEnter;
				root.MouseLeave += OnRootMouseLeave;
				root.MouseLeftButtonDown += OnRootMouseLeftButtonDown;
				root.MouseLeftButtonUp += OnRootMouseLeftButtonUp;
				root.MouseMove += OnRootMouseMove;
			}

			// Clearing the cached names forces UpdateVisualStates to apply both groups to the new
			// template, since an empty string never equals a state name.
			this.lastMouseVisual = this.lastStateVisual = string.Empty;
			UpdateVisualStates();
		}

		private FrameworkElement root;
		private bool mouseHovering;
		private bool mousePressed;
		private bool collapsed;

		private void OnRootMouseEnter(object sender, MouseEventArgs e)
		{
			this.mouseHovering = true;
			UpdateVisualStates();
		}

		private void OnRootMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.mousePressed = true;
			UpdateVisualStates();
			// Capture keeps MouseMove and MouseLeftButtonUp arriving from the root even when the
			// pointer leaves it during a press.
			root.CaptureMouse();
		}

		private void OnRootMouseMove(object sender, MouseEventArgs e)
		{
			Point p = e.GetPosition(this);
			// Hit-testing uses the control's own size, so while the button is pressed the pointer
			// is classed as PressedOver or PressedOutside.
			bool inside = new Rect(0, 0, ActualWidth, ActualHeight).Contains(p);
			this.mouseHovering = inside;
			UpdateVisualStates();
		}

		private void OnRootMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.mousePressed = false;
			root.ReleaseMouseCapture();

			Point p = e.GetPosition(this);
			bool inside = new Rect(0, 0, ActualWidth, ActualHeight).Contains(p);
			this.mouseHovering = inside;

			// Toggle refreshes the visuals through Expand or Collapse, so only the outside case
			// needs an explicit update.
			if (inside)
			{
				Toggle();
			}
			else UpdateVisualStates();
		}

		private void OnRootMouseLeave(object sender, MouseEventArgs e)
		{
			// While the button is pressed, hovering is decided by MouseMove and the button-up hit
			// test instead.
			if (this.mousePressed) return;

			this.mouseHovering = false;
			UpdateVisualStates();
		}

		private string lastMouseVisual;
		private string lastStateVisual;

		private void UpdateVisualStates()
		{
			string mouseVisual;
			if (this.mousePressed) mouseVisual = this.mouseHovering ? "PressedOver" : "PressedOutside";
			else mouseVisual = this.mouseHovering ? "Hover" : "Normal";

			string stateVisual = this.collapsed ? "Collapsed" : "Expanded";

			if (!string.Equals(stateVisual, this.lastStateVisual))
			{
				this.lastStateVisual = stateVisual;
				VisualStateManager.GoToState(this, this.lastStateVisual, true);
			}

			if (!string.Equals(mouseVisual, this.lastMouseVisual))
			{
				this.lastMouseVisual = mouseVisual;
				VisualStateManager.GoToState(this, this.lastMouseVisual, true);
			}
		}

		public event EventHandler Collapsed;
		public event EventHandler Expanded;

		private void Toggle()
		{
			if (this.collapsed) Expand();
			else Collapse();
		}

		public bool IsExpanded
		{
			get { return !this.collapsed; }
			set
			{
				if (value) Expand();
				else Collapse();
			}
		}

		public void Expand()
		{
			// Returns early when already expanded, so Expanded is raised only on an actual change;
			// Collapse mirrors this for the Collapsed event.
			if (!this.collapsed) return;

			this.collapsed = false;
			UpdateVisualStates();

			if (this.Expanded != null) this.Expanded(this, EventArgs.Empty);
		}

		public void Collapse()
		{
			if (this.collapsed) return;

			this.collapsed = true;
			UpdateVisualStates();

			if (this.Collapsed != null) this.Collapsed(this, EventArgs.Empty);
		}
	}
}
