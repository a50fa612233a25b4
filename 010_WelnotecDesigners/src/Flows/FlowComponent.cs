/*
 * Presents one flow step as a control on a canvas. Its place and size live in a StepDisplayData
 * object, which the canvas attached properties and the control's Width and Height mirror. Dirty
 * tracking compares the current place and size against a cloned baseline: UpdateDisplayData
 * replaces both the data and the baseline, and GetDisplayDataForUpdate moves the baseline to the
 * current values. Every change of data, place or size asks the provided IFlowComponentHolder to
 * redraw the step's links. Applying the template hooks the template's root: left-button and move
 * events are forwarded through the RootVisual events, the right button opens the step's menu, and
 * hovering shows the actions button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.SL;
using Welnotec.Designers.Common;
using Welnotec.Designers.Common.Validation;
using Welnotec.Designers.Flows.Adorners;

namespace Welnotec.Designers.Flows
{
	/// <summary>
	/// One step of a flow on the design surface. Its style comes from the step's shape type
	/// ("FlowComponent_{0}", for example FlowComponent_Decision); its place and size come from the
	/// step's display data, and every move or resize marks it dirty until the designer saves it.
	/// </summary>
	public class FlowComponent : Control, ISelectableObject, INotifyPropertyChanged, IValidationWatcherSource, IResizableComponent
	{
		/// <summary>
		/// The constructors do not use these defaults; a new step takes its size from its display
		/// data.
		/// </summary>
		public const double DEFAULT_WIDTH = 100;
		public const double DEFAULT_HEIGHT = 60;

		private readonly string flowSessionId;
		private StepDisplayData displayData;
		private StepDisplayData lastDisplayData;
		private bool isDirty;
		private bool isWorking;
		private bool selected;
		private ValidationIssue[] validationIssues = new ValidationIssue[0];
		private FrameworkElement root;
		private ButtonBase actionsButton;
		private IAdornerManagerFactory adornerFactory;
		private GlobalPoint rightButtonDownLocation;

		public FlowComponent(string flowSessionId, StepDisplayData displayData)
			: this("FlowComponent_{0}", flowSessionId, displayData)
		{
		}

		public FlowComponent(string styleKeyFormat, string flowSessionId, StepDisplayData displayData)
		{
			// Null display data is rejected before any state is set. A null flowSessionId is
			// accepted.
			if (displayData == null) throw new ArgumentNullException("displayData");
			this.flowSessionId = flowSessionId;
			this.ConnectionPoints = CreateDefaultPorts();
			// The shape type fills {0} in the format, so a caller passing another format picks
			// another family of styles.
			ThemeManager.SetStyleKey(this, string.Format(styleKeyFormat, displayData.ShapeType));
			this.SetDisplayData(displayData);
		}

		/// <summary>Top, right, bottom and left middles; each takes links both ways. Each alignment faces
		/// the step (the top port is Bottom-aligned), so loose ends and link anchors lie outside it.</summary>
		private static FlowComponentPortCollection CreateDefaultPorts()
		{
			// The two numbers after the name are the port's place as fractions of the step's width
			// and height. For example, the right port (1, 0.5) on a 100 by 60 step sits at 100,
			// 30.
			return new FlowComponentPortCollection {
				new FlowComponentPort(0, "top", 0.5, 0, HorizontalAlignment.Center, VerticalAlignment.Bottom),
				new FlowComponentPort(1, "right", 1, 0.5, HorizontalAlignment.Left, VerticalAlignment.Center),
				new FlowComponentPort(2, "bottom", 0.5, 1, HorizontalAlignment.Center, VerticalAlignment.Top),
				new FlowComponentPort(3, "left", 0, 0.5, HorizontalAlignment.Right, VerticalAlignment.Center)
			};
		}

		#region Step data

		public string FlowSessionId { get { return this.flowSessionId; } }

		public string FlowStepId { get { return this.displayData.StepID; } }

		public string Label { get { return this.displayData.StepName; } }

		public StepDisplayData DisplayData { get { return this.displayData; } }

		/// <summary>The display data with the place and size the step has on the surface right now.</summary>
		public StepDisplayData CurrentDisplayData
		{
			get
			{
				// The clone means the returned object can be changed without touching the step. X
				// and Y come from displayData itself; Width and Height come from the control.
				StepDisplayData current = this.displayData.Clone();
				current.X = this.X;
				current.Y = this.Y;
				current.Width = this.Width;
				current.Height = this.Height;
				return current;
			}
		}

		/// <summary>
		/// Null output paths are returned as an empty array.
		/// </summary>
		public string[] OutboundPaths { get { return this.displayData.OutputPaths ?? new string[0]; } }

		public FlowComponentPortCollection ConnectionPoints { get; private set; }

		public virtual double DefaultWidth { get { return DEFAULT_WIDTH; } }

		public virtual double DefaultHeight { get { return DEFAULT_HEIGHT; } }

		public double X { get { return this.displayData.X; } }

		public double Y { get { return this.displayData.Y; } }

		private void SetDisplayData(StepDisplayData data)
		{
			this.displayData = data;
			// The baseline is a clone, so later moves, which write into displayData, leave it
			// unchanged for IsDirty to compare against.
			this.lastDisplayData = data.Clone();
			Canvas.SetLeft(this, data.X);
			Canvas.SetTop(this, data.Y);
			this.Width = data.Width;
			this.Height = data.Height;
			this.ToolTip = string.IsNullOrEmpty(data.StepDescription) ? null : data.StepDescription;
			OnPropertyChanged("DisplayData");
			OnPropertyChanged("Label");
			this.RefreshLinks();
		}

		/// <summary>The links to and from the step follow its place and size.</summary>
		private void RefreshLinks()
		{
			// When no holder is provided, no link is redrawn. A null link list counts as empty.
			IFlowComponentHolder holder = this.GetProvidedStuff<IFlowComponentHolder>();
			if (holder != null)
				foreach (FlowComponentLink link in holder.GetLinksForComponent(this.FlowStepId, FlowComponentLinkDirection.All) ?? new FlowComponentLink[0])
					link.RefreshPoints();
		}

		/// <summary>New data from the server replaces the local state; the step is clean afterwards.</summary>
		internal void UpdateDisplayData(StepDisplayData data)
		{
			if (data == null) return;
			// A call from another thread is sent to the UI thread with the same data, and the call
			// on this thread returns.
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send<StepDisplayData>(this.UpdateDisplayData, data);
				return;
			}
			this.SetDisplayData(data);
			// The flag is cleared here, and SetDisplayData has already made the baseline equal to
			// the new data, so the step reads clean.
			this.IsDirty = false;
		}

		public StepDisplayData GetDisplayDataForUpdate()
		{
			// The current place and size become the baseline. The flag is cleared through the
			// field, so IsDirty raises no change event here. The caller gets a further clone and
			// can change it without moving the baseline.
			this.lastDisplayData = this.CurrentDisplayData;
			this.isDirty = false;
			return this.lastDisplayData.Clone();
		}

		public bool IsDirty
		{
			get
			{
				// A step marked for deletion never reports dirty, even after a move.
				if (this.MarkedForDeletion) return false;
				if (this.isDirty) return true;
				// Values are compared, not changes counted. For example, with a baseline X of 100,
				// Move(120, 100, true) makes the step dirty, and moving it back to 100 makes it
				// clean again.
				return this.lastDisplayData == null
					|| this.lastDisplayData.X != this.X || this.lastDisplayData.Y != this.Y
					|| this.lastDisplayData.Width != this.Width || this.lastDisplayData.Height != this.Height;
			}
			set
			{
				this.isDirty = value;
				OnPropertyChanged("IsDirty");
			}
		}

		internal bool MarkedForDeletion { get; set; }

		/// <summary>Set while the server runs work on the step; the template shows it.</summary>
		public bool IsWorking
		{
			get { return this.isWorking; }
			set
			{
				// Setting the same value changes no visual state and raises no event.
				if (this.isWorking == value) return;
				this.isWorking = value;
				VisualStateManager.GoToState(this, value ? "Working" : "Idle", true);
				OnPropertyChanged("IsWorking");
			}
		}

		#endregion

		#region Place and size

		public void Move(double left, double top)
		{
			this.Move(left, top, true);
		}

		/// <summary>Places the step; a move while loading passes false and leaves the step clean.</summary>
		public void Move(double left, double top, bool markDirty)
		{
			// The place is written into displayData itself, which is where X and Y read from.
			this.displayData.X = left;
			this.displayData.Y = top;
			Canvas.SetLeft(this, left);
			Canvas.SetTop(this, top);
			// With markDirty false, the baseline is retaken after the move so it equals the new
			// place. With true, isDirty is not set; the step reads dirty only because its place
			// now differs from the baseline.
			if (!markDirty) this.lastDisplayData = this.CurrentDisplayData;
			OnPropertyChanged("Location");
			this.RefreshLinks();
		}

		public void Resize(double width, double height)
		{
			this.Resize(width, height, true);
		}

		public void Resize(double width, double height, bool markDirty)
		{
			// The control and displayData get the same size, so CurrentDisplayData and IsDirty
			// agree.
			this.Width = width;
			this.Height = height;
			this.displayData.Width = width;
			this.displayData.Height = height;
			if (!markDirty) this.lastDisplayData = this.CurrentDisplayData;
			OnPropertyChanged("Size");
			this.RefreshLinks();
		}

		double IResizableComponent.Left { get { return this.X; } }
		double IResizableComponent.Top { get { return this.Y; } }
		double IResizableComponent.Width { get { return this.Width; } }
		double IResizableComponent.Height { get { return this.Height; } }
		bool IResizableComponent.CanResize { get { return true; } }
		bool IResizableComponent.CanMove { get { return true; } }
		/// <summary>
		/// The resizer can change the size but cannot move the step.
		/// </summary>
		bool IResizableComponent.CanMoveFromResizer { get { return false; } }

		#endregion

		#region Validation

		/// <summary>Where the validation adorner sits, relative to the step's top left corner.</summary>
		public virtual double ValidationAdornerXOffset { get { return 10; } }

		/// <summary>
		/// A negative offset puts the adorner five units above the step's top edge.
		/// </summary>
		public virtual double ValidationAdornerYOffset { get { return -5; } }

		public event Action<IValidationWatcherSource> ValidationIssuesChanged;

		public ValidationIssue[] ValidationIssues
		{
			get { return this.validationIssues; }
			set
			{
				// Null is stored as an empty array, so readers never get null. The change event is
				// raised even when the issues are unchanged.
				this.validationIssues = value ?? new ValidationIssue[0];
				OnPropertyChanged("ValidationIssues");
				if (this.ValidationIssuesChanged != null) this.ValidationIssuesChanged(this);
			}
		}

		#endregion

		#region Template and mouse

		public event MouseButtonEventHandler RootVisualMouseDown;
		public event MouseEventHandler RootVisualMouseMove;
		public event MouseButtonEventHandler RootVisualMouseUp;

		public override void OnApplyTemplate()
		{
			// Handlers on the previous root and button are removed first, so applying a new
			// template does not subscribe them twice.
			if (this.root != null)
			{
				this.root.MouseEnter -= this.OnRootMouseEnter;
				this.root.MouseLeave -= this.OnRootMouseLeave;
				this.root.MouseLeftButtonDown -= this.OnRootMouseLeftButtonDown;
				this.root.MouseLeftButtonUp -= this.OnRootMouseLeftButtonUp;
				this.root.MouseMove -= this.OnRootMouseMove;
				this.root.MouseRightButtonDown -= this.OnRootMouseRightButtonDown;
				this.root.MouseRightButtonUp -= this.OnRootMouseRightButtonUp;
			}
			if (this.actionsButton != null) this.actionsButton.Click -= this.OnActionsButtonClick;

			base.OnApplyTemplate();

			// A template without a "Root" part makes the control itself the root.
			this.root = (GetTemplateChild("Root") as FrameworkElement) ?? this;
			this.root.MouseEnter += this.OnRootMouseEnter;
			this.root.MouseLeave += this.OnRootMouseLeave;
			this.root.MouseLeftButtonDown += this.OnRootMouseLeftButtonDown;
			this.root.MouseLeftButtonUp += this.OnRootMouseLeftButtonUp;
			this.root.MouseMove += this.OnRootMouseMove;
			this.root.MouseRightButtonDown += this.OnRootMouseRightButtonDown;
			this.root.MouseRightButtonUp += this.OnRootMouseRightButtonUp;

			this.actionsButton = GetTemplateChild("ActionsButton") as ButtonBase;
			if (this.actionsButton != null)
			{
				ThemeManager.SetStyleKey(this.actionsButton, this.ActionButtonStyleKey);
				this.actionsButton.Width = this.actionsButton.Height = this.ActionButtonSize;
				// The button starts hidden and appears on hover.
				this.actionsButton.Visibility = Visibility.Collapsed;
				this.actionsButton.Click += this.OnActionsButtonClick;
			}
			// The Working or Idle state is set again without transitions, so a new template shows
			// the current working state.
			VisualStateManager.GoToState(this, this.isWorking ? "Working" : "Idle", false);
		}

		protected virtual string ActionButtonStyleKey { get { return "FlowDesigner.FlowComponent.ActionsButton"; } }

		protected virtual double ActionButtonSize { get { return 17; } }

		protected virtual void OnRootMouseEnter(object sender, MouseEventArgs e)
		{
			if (this.actionsButton != null) this.actionsButton.Visibility = Visibility.Visible;
		}

		protected virtual void OnRootMouseLeave(object sender, MouseEventArgs e)
		{
			// While the button is forced, leaving the step does not hide it.
			if (this.actionsButton != null && !this.actionsButtonForced) this.actionsButton.Visibility = Visibility.Collapsed;
		}

		private bool actionsButtonForced;

		/// <summary>Keeps the actions button shown (for a hint pointing at it) and returns it.</summary>
		public FrameworkElement ForceActionsButton()
		{
			this.actionsButtonForced = true;
			if (this.actionsButton != null) this.actionsButton.Visibility = Visibility.Visible;
			return this.actionsButton;
		}

		/// <summary>The actions button shows on hover again.</summary>
		public void UnforceActionsButton()
		{
			this.actionsButtonForced = false;
			// Unforcing hides the button even if the mouse is still over the step.
			if (this.actionsButton != null) this.actionsButton.Visibility = Visibility.Collapsed;
		}

		/// <summary>The actions button opens the step's menu.</summary>
		protected virtual void OnActionsButtonClick(object sender, RoutedEventArgs e)
		{
			this.ShowContextMenu();
		}

		protected virtual void OnRootMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (this.RootVisualMouseDown != null) this.RootVisualMouseDown(this, e);
		}

		protected virtual void OnRootMouseMove(object sender, MouseEventArgs e)
		{
			if (this.RootVisualMouseMove != null) this.RootVisualMouseMove(this, e);
		}

		protected virtual void OnRootMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (this.RootVisualMouseUp != null) this.RootVisualMouseUp(this, e);
		}

		protected virtual void OnRootMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The press location is kept so the release can check that the mouse did not move
			// between them.
			this.rightButtonDownLocation = e.GetRootVisualPoint();
			e.Handled = true;
		}

		/// <summary>The menu opens when the right button is released where it was pressed.</summary>
		protected virtual void OnRootMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			// A release with no recorded press is ignored. The location is cleared on each
			// release, so the next menu needs a new press.
			if (this.rightButtonDownLocation == null) return;
			Point original = this.rightButtonDownLocation.GetPoint(this);
			Point current = e.GetPosition(this);
			this.rightButtonDownLocation = null;
			// Both points are in the step's coordinates, and the check is for exact equality, so a
			// drag of even one unit opens no menu.
			if (original.X == current.X && original.Y == current.Y)
			{
				this.ShowContextMenu();
				e.Handled = true;
			}
		}

		#endregion

		#region ISelectableObject

		public UIElement View { get { return this; } }

		public bool Selected
		{
			get { return this.selected; }
			set
			{
				if (this.selected == value) return;
				this.selected = value;
				VisualStateManager.GoToState(this, value ? "Selected" : "Unselected", true);
				OnPropertyChanged("Selected");
			}
		}

		public IAdornerManagerFactory AdornerManagerFactory
		{
			get
			{
				// The factory is created on first read and then reused.
				if (this.adornerFactory == null) this.adornerFactory = new FlowComponentAdornerManagerFactory();
				return this.adornerFactory;
			}
		}

		public ContextBuilder ContextBuilder
		{
			// A new builder is created on every read.
			get { return new FlowComponentContextBuilder(this.flowSessionId, this.FlowStepId, false); }
		}

		/// <summary>Copy, cut and delete; the designer the step stands on does the work.</summary>
		public IEnumerable<ContextMenuItem> GetStandardMenuItems()
		{
			// Each action looks up the designer when it is clicked. If none is provided, the item
			// does nothing.
			return new ContextMenuItem[] {
				new ContextMenuItem("copy", item => this.WithDesigner(d => d.CopyFlowComponent(this, false))),
				new ContextMenuItem("cut", item => this.WithDesigner(d => d.CopyFlowComponent(this, true))),
				new ContextMenuItem("delete", item => this.WithDesigner(d => d.RemoveFlowComponent(this)))
			};
		}

		private void WithDesigner(Action<FlowDesignerContent> action)
		{
			FlowDesignerContent designer = this.GetProvidedStuff<FlowDesignerContent>();
			if (designer != null) action(designer);
		}

		/// <summary>The standard items, then the step's editors once the server has listed them.</summary>
		public void ShowContextMenu()
		{
			List<ContextMenuItem> items = new List<ContextMenuItem>(this.GetStandardMenuItems());
			items.Add(ContextMenuItem.SeparatorItem);
			// The loader fills in the step's editors in place of the "loading actions..." entry.
			items.Add(new ContextMenuPlaceholderItem(new FlowComponentEditorsMenuLoader(this), "loading actions..."));
			new ContextMenuView(items)
			{
				Title = "Actions",
				HasCloseButton = true,
				HasTitle = true,
				AutoCloseMenu = true,
				AutoHideMenu = true,
				HasRightConnector = true,
				HorizontalAlignment = HorizontalAlignment.Right,
				VerticalAlignment = VerticalAlignment.Center
			}.ShowAtLeft(this);
		}

		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
