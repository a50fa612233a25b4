using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Welnotec.Controls
{
	/// <summary>
	/// This control is a replacement for the GridSplitter control (from the Silverlight Toolkit). The main idea is that instead of
	/// the actual splitter being adjusted between 2 columns, the GridSplitter is actually a decoration on whatever UI is in the page
	/// already. This allows the splitter to be much more flexible, and lets the developer apply different styles to different UI
	/// elements based on if it's being dragged. This control uses the GridSplitter logic as a base, but extends it to support
	/// the 3 main visual states:
	///   -Normal: The default "Grip" appearance
	///   -MouseOver: The appearance when the grip is hoevered over by the mouse
	///   -Pressed: The appearance when the grip is dragged
	/// </summary>
	[TemplateVisualState(GroupName = "Common", Name = "MouseOver")]
	[TemplateVisualState(GroupName = "Common", Name = "Normal")]
	[TemplateVisualState(GroupName = "Common", Name = "Pressed")]
	[TemplatePart(Name = "Thumb", Type = typeof(FrameworkElement))]
	public sealed class ThumbReplacer : Control
	{
		#region Private Fields

		/// <summary>
		/// This is the sub-element that handles all of the mouse interactions
		/// </summary>
		private FrameworkElement thumb;

		/// <summary>
		/// This indicates if the mouse button is currently pressed on this control
		/// </summary>
		private bool pressed;

		/// <summary>
		/// This indicates if the mouse hovering over this control
		/// </summary>
		private bool hover;

		/// <summary>
		/// This indicates if the mouse button has been pressed, and then the mouse has since moved
		/// </summary>
		private bool dragging;

		/// <summary>
		/// This is the name of the last visual state that was set
		/// </summary>
		private string lastVisualState;

		#endregion

		#region Events

		/// <summary>
		/// Event needs to mirror that provided by the GridSplitter, but it's the same arguments
		/// </summary>
		public event MouseEventHandler DragStarted;

		/// <summary>
		/// Event needs to mirror that provided by the GridSplitter, but it's the same arguments
		/// </summary>
		public event MouseEventHandler DragProgress;

		/// <summary>
		/// Event needs to mirror that provided by the GridSplitter, but it's the same arguments
		/// </summary>
		public event MouseEventHandler DragEnded;

		#endregion

		#region Constructors

		/// <summary>
		/// This constructor sets up the default information for this element
		/// </summary>
		public ThumbReplacer()
			: base()
		{
			// The three flags start false, so the first template application shows the Normal
			// state.
			this.pressed = false;
			this.hover = false;
			this.dragging = false;
		}

		#endregion

		#region Overridden Methods

		/// <summary>
		/// This is called after the underlying visual tree has been built, so this
		/// is an opportune time to find the template parts, and hook up event handlers
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Unhook the handlers from any earlier template's thumb so a re-applied template does
			// not leave the old element raising events into this control.
			if (this.thumb != null)
			{
				this.thumb.MouseEnter -= this.OnThumbMouseEnter;
				this.thumb.MouseLeave -= this.OnThumbMouseLeave;
				this.thumb.MouseLeftButtonDown -= this.OnThumbMouseLeftButtonDown;
				this.thumb.MouseLeftButtonUp -= this.OnThumbMouseLeftButtonUp;
				this.thumb.MouseMove -= this.OnThumbMouseMove;
			}

			// A template without a FrameworkElement named "Thumb" leaves this null, and the
			// control then never reacts to the mouse.
			this.thumb = this.GetTemplateChild("Thumb") as FrameworkElement;

			if (this.thumb != null)
			{
				this.thumb.MouseEnter += this.OnThumbMouseEnter;
				this.thumb.MouseLeave += this.OnThumbMouseLeave;
				this.thumb.MouseLeftButtonDown += this.OnThumbMouseLeftButtonDown;
				this.thumb.MouseLeftButtonUp += this.OnThumbMouseLeftButtonUp;
				this.thumb.MouseMove += this.OnThumbMouseMove;
			}

			//Reset this back to something known
			this.lastVisualState = string.Empty;
			//Initialize the visual state
			this.UpdateVisualState();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// This method determines the current visual state that needs to be used, and sets it
		/// </summary>
		private void UpdateVisualState()
		{
			// Pressed wins over hover, so a drag that passes off the grip keeps the Pressed look
			// until the button is released.
			string visualState = string.Empty;

			if (this.pressed)
				visualState = "Pressed";
			else
				visualState = this.hover ? "MouseOver" : "Normal";

			//We don't want to force a re-set of the visual state if it's already in that state
			if (this.lastVisualState != visualState)
			{
				this.lastVisualState = visualState;
				// The cached name is set before the transition, so repeated calls with the same
				// state skip GoToState entirely.
				VisualStateManager.GoToState(this, this.lastVisualState, true);
			}
		}

		/// <summary>
		/// As the thumb is dragging, this is called.
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">Information about the event</param>
		private void OnThumbMouseMove(object sender, MouseEventArgs e)
		{
			//Only chown anything if the button is down
			if (this.pressed)
			{
				// DragStarted fires on the first move after the press, not on the press itself, so
				// a plain click raises no drag events at all.
				if (!this.dragging)
				{
					this.dragging = true;
					if (this.DragStarted != null)
						this.DragStarted(this, e);
				}
				// Progress is raised on every move while pressed, including the move that started
				// the drag.
				if (this.DragProgress != null)
					this.DragProgress(this, e);
			}
		}

		/// <summary>
		/// As the mouse button is released, this is called
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">Information about the event</param>
		private void OnThumbMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Hover is recomputed from the release point because the mouse was captured and may
			// have been released outside the grip, where no MouseLeave arrived.
			this.pressed = false;
			//Determine if the mouse is hovering over this control
			Point clientPos = e.GetPosition(this);
			// The bounds use this control's size, not the thumb's, with the right and bottom edges
			// excluded; for a 10 by 100 control, X = 10 counts as outside.
			this.hover = clientPos.X >= 0 && clientPos.Y >= 0 && clientPos.X < this.ActualWidth && clientPos.Y < this.ActualHeight;
			//Adjust the visual state based on this change
			this.UpdateVisualState();
			//Let this go
			this.thumb.ReleaseMouseCapture();
			//If we're dragging, we've definately stopped now
			if (dragging)
			{
				// The flag is cleared before DragEnded is raised, so a handler that inspects this
				// control sees the drag as finished.
				this.dragging = false;
				//Indicate that the drag is over, and use the previous args so they match
				if (this.DragEnded != null)
					this.DragEnded(this, e);
			}
			//Don't let this bubble up
			e.Handled = true;
		}

		/// <summary>
		/// As the mouse button is pushed down, this is called
		/// </summary>
		/// <param name="sender">The object sending the event</param>
		/// <param name="e">The arguments about the mouse click</param>
		private void OnThumbMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Capture on the thumb keeps MouseMove and MouseLeftButtonUp arriving even when the
			// pointer leaves the grip during a drag.
			this.pressed = true;
			//Set the visual state to pressed (no need to worry about hover because this control only responds
			//to the mouse down action if the mouse if over it
			this.UpdateVisualState();
			//Lock all of the drag actions onto the thumb control
			this.thumb.CaptureMouse();
			//Don't let this bubble up
			e.Handled = true;
		}

		/// <summary>
		/// This is called when the mouse leaves the thumb control, indicating that the
		/// Mouse Over state isn't valid anymore
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">Information about the event</param>
		private void OnThumbMouseLeave(object sender, MouseEventArgs e)
		{
			// This can fire while pressed; the visual stays Pressed because UpdateVisualState
			// checks pressed first.
			this.hover = false;
			this.UpdateVisualState();
		}

		/// <summary>
		/// This is called when the mouse enters the thumb control, indicating that the
		/// Mouse Over state is valid
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">Information about the event</param>
		private void OnThumbMouseEnter(object sender, MouseEventArgs e)
		{
			this.hover = true;
			this.UpdateVisualState();
		}

		#endregion
	}
}
