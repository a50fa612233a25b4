/*
 * Runs the canvas of a flow designer: it holds the steps (FlowComponent) and links
 * (FlowComponentLink) in dictionaries keyed by id, and it replays add, update and delete
 * notifications from a per-session notification bus into the visual layers. One element at a time
 * is the selected ("adorned") one, and it gets a context builder and an adorner manager. Dragging
 * a step snaps it to the waypoints of its links and keeps straight link segments aligned. Dirty
 * display data goes back to the flow edit service. Initialize must run before selection works, and
 * Dispose removes the bus listeners. Service calls run off the UI thread through the designer's
 * slave queue or StartThread, and visual changes are sent back through SilverDispatcher.
 */
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Providers;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Annotations;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Designers.Common.Validation;
using Welnotec.Designers.Flows;
using Welnotec.Designers.Flows.Adorners;
using Welnotec.Designers.Flows.AnnotationViews;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Welnotec.Designers.Flows
{
	public partial class FlowDesignerContent : UserControl, IAdornerLayerProvider, IDisposable, IFlowComponentHolder, IProvider<TempLinkLayer>
	{
		/// <summary>
		/// The current object being adorned with the custom adorner
		/// </summary>
		private ISelectableObject adornedComponent = null;
		/// <summary>
		/// Set when the selected element supplied a non-null ContextBuilder;
		/// SetCurrentAdornerManager reads it to decide whether a missing context provider may be
		/// handed to the new adorner manager as null.
		/// </summary>
		private bool adornedComponentHasContextProvider = false;

		/// <summary>
		/// Returns the component currently having it's adorner displayed
		/// </summary>
		internal ISelectableObject AdornedComponent { get { return this.adornedComponent; } }

		/// <summary>
		/// Adorner manager active for the selected element; SetCurrentAdornerManager cleans the old
		/// one up and detaches from it before another takes its place.
		/// </summary>
		private IAdornerManager adorner = null;
		internal IAdornerManager Adorner { get { return this.adorner; } }

		/// <summary>
		/// Raised at the end of every real selection change with the new selection, which may be
		/// null; handlers run while isDuringSetAdornedComponent is true, so a handler re-selecting
		/// the same object returns early.
		/// </summary>
		internal event Action<ISelectableObject> AdornedComponentChanged;

		/// <summary>
		/// Changes the selection. Re-selecting the current object only restores a missing context
		/// builder: the session-level FlowContextBuilder plus the toolbox when nothing is selected,
		/// or the component's own builder for a FlowComponent. A different object saves dirty
		/// display data first, deselects and detaches the old element, then selects the new one,
		/// sets its context and installs its default adorner manager. Passing null selects nothing
		/// and brings the session context and toolbox back.
		/// </summary>
		internal void SetAdornedComponent(ISelectableObject selectable, GlobalPoint selectionPoint)
		{
			// Before Initialize the session bus and context are not set up, so selection requests
			// are dropped.
			if (!this.initialized) return;

			if (!SilverDispatcher.IsOnUIThread)
			{
				// Repeats this call with the same arguments through the dispatcher on the UI
				// thread and stops here, because everything below touches visuals.
				SilverDispatcher.Send<ISelectableObject, GlobalPoint>(this.SetAdornedComponent, selectable, selectionPoint);
				return;
			}

			// If it's being set to the same object, check to see if we need to set the context to the component
			if (this.adornedComponent == selectable)
			{
				// Stops a handler of AdornedComponentChanged that selects the same object from
				// running the context logic again in the middle of a change.
				if (isDuringSetAdornedComponent) return;

				if (adornedComponent == null)
				{
					// An existing context provider is kept; a new session-level builder is only
					// set when none is present.
					var provider = designer.GetContextProvider();
					if (provider == null) designer.SetContextBuilder(new FlowContextBuilder(this.FlowSessionId, null));
					designer.BringToolboxIntoView();
				}
				else if (adornedComponent is FlowComponent)
				{
					var provider = designer.GetContextProvider();
					if (provider == null) designer.SetContextBuilder(this.adornedComponent.ContextBuilder);
				}

				return;
			}

			// Queues a save of positions edited while the old element was selected, before the
			// selection moves.
			this.SaveFlowElementsDisplayData();

			// Clear the existing adorned component
			if (this.adornedComponent != null)
			{
				// The old element loses its highlight and stops reporting property changes to this
				// control.
				this.adornedComponent.Selected = false;

				// If this and the adorned component both implement INotifyPropertyChanged, unlink them
				if (this.adornedComponent is INotifyPropertyChanged)
				{
					((INotifyPropertyChanged)this.adornedComponent).PropertyChanged -= this.OnAdornedComponentPropertyChanged;
				}

			} // end if

			this.adornedComponent = selectable;
			// adornedComponent already points at the new element here; passing null cleans up and
			// detaches the previous adorner manager. The new element's manager is installed
			// further down, once its context is set.
			this.SetCurrentAdornerManager(null, selectionPoint);

			// Clears the context first, so the builder set below replaces it rather than following
			// the old one.
			designer.SetContextBuilder(null);

			if (this.adornedComponent == null)
			{
				designer.SetContextBuilder(new FlowContextBuilder(this.FlowSessionId, null));
				designer.BringToolboxIntoView();
			}
			else
			{
				this.adornedComponent.Selected = true;

				// If this and the adorned component both implement INotifyPropertyChanged, link them
				if (this.adornedComponent is INotifyPropertyChanged)
				{
					((INotifyPropertyChanged)this.adornedComponent).PropertyChanged += this.OnAdornedComponentPropertyChanged;
				}

				// Set the context
				var context = adornedComponent.ContextBuilder;
				// Must be recorded before SetCurrentAdornerManager runs a few lines below, which
				// reads it.
				this.adornedComponentHasContextProvider = (context != null);
				designer.SetContextBuilder(context);

				// Set up the default custom adorner
				this.SetCurrentAdornerManager(this.adornedComponent.AdornerManagerFactory.GetDefault(), selectionPoint);

			} // end if

			if (this.AdornedComponentChanged != null)
			{
				// The flag is reset in finally, so a throwing handler cannot leave re-selection
				// blocked for good.
				try
				{
					this.isDuringSetAdornedComponent = true;
					this.AdornedComponentChanged(this.adornedComponent);
				}
				finally
				{
					this.isDuringSetAdornedComponent = false;
				}
			}

		} // end method

		/// <summary>
		/// True only while AdornedComponentChanged handlers run; see the early return for
		/// same-object re-selection.
		/// </summary>
		private bool isDuringSetAdornedComponent = false;

		/// <summary>
		/// Swaps the adorner manager for the selected element. Dirty display data is saved first,
		/// and the old manager is cleaned up and detached from NextManagerRequired. A non-null new
		/// manager is initialized with adornedComponent, the adorner layer, this control as holder
		/// and the selection point, then built and subscribed. Passing null leaves the element with
		/// no manager.
		/// </summary>
		private void SetCurrentAdornerManager(IAdornerManager adorner, GlobalPoint selectionPoint)
		{
			this.SaveFlowElementsDisplayData();

			// Clear the existing custom adorner
			if (this.adorner != null)
			{
				this.adorner.CleanUp();
				this.adorner.NextManagerRequired -= this.OnNextAdornerManagerRequired;
			}

			this.adorner = adorner;

			// Set the new adorner
			if (this.adorner != null)
			{
				this.adorner.Initialize(
					this.adornedComponent, 
					this.adornerLayer, 
					this, 
					selectionPoint);
				
				var provider = designer.GetContextProvider();
				// An existing provider is always passed on. With none yet, null is passed only
				// when the element has no builder of its own; otherwise the provider is left unset
				// here, and OnContextProviderCreated supplies it once the designer creates it.
				if (provider != null || !this.adornedComponentHasContextProvider) this.adorner.SetContextProvider(provider);
				
				this.adorner.RefreshAdorners();
				// Subscribed last, so a handover request during Initialize or RefreshAdorners is
				// not acted on against a half-built manager.
				this.adorner.NextManagerRequired += this.OnNextAdornerManagerRequired;
			}

		} // end method

		/// <summary>
		/// A manager asks to hand over to another one; the id is looked up in the selected
		/// element's own factory, and the request is ignored when nothing is selected.
		/// </summary>
		private void OnNextAdornerManagerRequired(object sender, AdornerManagerEventArgs args)
		{
			if (this.adornedComponent == null) return;
			this.SetCurrentAdornerManager(this.adornedComponent.AdornerManagerFactory.GetById(args.NextManagerId), args.SelectionPoint);
		}

		/// <summary>
		/// Clears the waypoints of every link in the link layer that touches the component;
		/// non-link children of the layer are skipped.
		/// </summary>
		internal void ResetComponentLinks(FlowComponent component)
		{
			foreach (var ui in this.linkLayer.Children)
			{
				var link = ui as FlowComponentLink;
				if (link == null) continue;
				if (link.IsLinkedTo(component)) link.ClearWaypoints();
			}
		}

		/// <summary>The current adorner manager builds its adorners again, e.g. once a new link takes a loose end.</summary>
		private void RefreshAdorned()
		{
			if (this.adorner != null)
				this.adorner.RefreshAdorners();
		}

		/// <summary>
		/// Attached to and detached from the selected element in SetAdornedComponent.
		/// </summary>
		private void OnAdornedComponentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Overlay layer used for temporary links between components
		/// </summary>
		internal TempLinkLayer TempLinkLayer { get { return tempLinkLayer; } }

		/// <summary>
		/// Returns the component's non-empty outbound path names that no link leaving this step
		/// uses yet. Example: paths "Done" and "Error" with one outbound link on "Done" give
		/// ["Error"]. hasConnections is computed first and separately: it is true when any link
		/// starts or ends at portNumber on this step, regardless of path.
		/// </summary>
		internal string[] GetLooseEnds(FlowComponent component, int portNumber, out bool hasConnections)
		{
			var paths = new List<string>();
			hasConnections = this.linkLayer.Children.OfType<FlowComponentLink>().Any(fc => (fc.ConnectionToStepId == component.FlowStepId && fc.ConnectionToPortNumber == portNumber) || (fc.ConnectionFromStepId == component.FlowStepId && fc.ConnectionFromPortNumber == portNumber));
			string[] seed = component.OutboundPaths.Where(s => !String.IsNullOrEmpty(s)).ToArray();
			// No named paths gives an empty array; hasConnections is already set above, so the out
			// parameter is always assigned.
			if (seed == null || seed.Length == 0) return new string[] { };

			var outbounds = this.linkLayer.Children.Select(ui => ui as FlowComponentLink)
				.Where(fc => (fc != null && fc.ConnectionFromStepId == component.FlowStepId))
				.ToArray() ?? new FlowComponentLink[]{};

			foreach (var path in seed)
			{
				// Matching is by path name only; the port a link leaves from does not matter here.
				var ret = outbounds.FirstOrDefault(fcl => fcl.ConnectionFromStepPath == path);
				if (ret != null) continue;
				paths.Add(path);
			}

			return paths.ToArray();
		}

		/// <summary>
		/// A change of ValidationIssues redraws that step's marker; every property change of every
		/// step also raises ContentUpdated.
		/// </summary>
		private void OnFlowComponentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "ValidationIssues" && sender is FlowComponent)
			{
				this.RefreshValidationAdorner((FlowComponent)sender);
			}

			this.OnContentUpdated();
		}

		/// <summary>
		/// At most one marker per FlowStepId, present only while that step has validation issues.
		/// </summary>
		private Dictionary<string, ValidationAdorner> validationAdorners = new Dictionary<string, ValidationAdorner>();
		/// <summary>
		/// Created in the constructor, fed each added component through AddSource, and cleared on
		/// Dispose.
		/// </summary>
		internal ValidationWatcher validationWatcher;

		/// <summary>
		/// Keeps a step's marker in line with its ValidationIssues. Steps without an id are
		/// skipped. No issues removes an existing marker from the layer and the dictionary. Issues
		/// create a marker, or reuse the existing one, set its flags, ensure it is on the layer and
		/// place it at the component's own X and Y offsets. A null issues array counts as no
		/// issues.
		/// </summary>
		internal void RefreshValidationAdorner(FlowComponent component)
		{
			if(String.IsNullOrEmpty(component.FlowStepId)) return;

			// Make sure we're on the UI thread
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send<FlowComponent>(this.RefreshValidationAdorner, component);
				return;
			}

			ValidationIssue[] issues = component.ValidationIssues;
			bool hasIssues = (issues != null && issues.Length > 0);

			bool hasAdorner = this.validationAdorners.ContainsKey(component.FlowStepId);

			// Clear the adorner if there are no issues
			if (!hasIssues && hasAdorner)
			{
				var adorner = this.validationAdorners[component.FlowStepId];
				this.adornerLayer.RemoveAdorner(adorner);
				this.validationAdorners.Remove(component.FlowStepId);
			}
			else if (hasIssues)
			{
				ValidationAdorner adorner;
				if (!hasAdorner)
				{
					adorner = new ValidationAdorner()
					{
						HorizontalAlignment = HorizontalAlignment.Left,
						VerticalAlignment = VerticalAlignment.Top
					};
					this.validationAdorners[component.FlowStepId] = adorner;
				}
				else adorner = this.validationAdorners[component.FlowStepId];

				// Set the warnings and errors
				adorner.HasErrors = (issues.FirstOrDefault(i => i.Level == BreakLevel.Error) != null);
				adorner.HasWarnings = (issues.FirstOrDefault(i => i.Level == BreakLevel.Warning) != null);

				// Ensure the adorner is visible and update it's offsets
				this.adornerLayer.EnsureAdorner(component, adorner);
				this.adornerLayer.SetAdornerOffsets(adorner, component.ValidationAdornerXOffset, component.ValidationAdornerYOffset, double.NaN, double.NaN);

			} // end if

		} // end method

		/// <summary>
		/// Re-attaches every stored marker to its component with the fixed offsets 10 and -5
		/// instead of the component's own offsets. Entries whose step is no longer present are
		/// skipped but stay in the dictionary.
		/// </summary>
		private void RefreshValidationAdorners()
		{
			// Make sure we're on the UI thread
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(this.RefreshValidationAdorners);
				return;
			}

			foreach (var pair in this.validationAdorners)
			{
				var component = this.GetComponentById(pair.Key);
				if (component == null) continue;

				this.adornerLayer.EnsureAdorner(component, pair.Value);
				this.adornerLayer.SetAdornerOffsets(pair.Value, 10, -5, double.NaN, double.NaN);
			}
		} // end method

		/// <summary>
		/// Null when the step currently has no marker, that is, no issues.
		/// </summary>
		internal Welnotec.Designers.Common.Validation.ValidationAdorner GetValidationAdorner(string stepId)
		{
			if (!this.validationAdorners.ContainsKey(stepId)) return null;
			return this.validationAdorners[stepId];
		}

		/// <summary>
		/// IsWorking becomes true for each component whose id is in the list, using an
		/// invariant-culture string comparison, and false for all others; a null list clears it on
		/// all of them.
		/// </summary>
		internal void UpdateStepWorkingState(string[] currentWorkingSteps)
		{
			var workingsteps = new List<string>(currentWorkingSteps ?? new string[] { });

			var comps = this.GetComponents();
			foreach (var comp in comps)
				comp.IsWorking = workingsteps.Contains(comp.FlowStepId, StringComparer.InvariantCulture);
		}

		#region Snap lines

		private Path snapLineA = null;
		private Path snapLineB = null;
		private Path snapLineC = null;
		private Path snapLineD = null;

		/// <summary>
		/// Set up snap lines
		/// </summary>
		internal void UpdateSnapLines(Point? a, Point? b, Point? c, Point? d)
		{
			if (this.snapLineA == null)
			{
				this.snapLineA = new Path()
				{
					Stroke = new SolidColorBrush(Color.FromArgb(255, 100, 150, 255)),
					StrokeThickness = 1.0d,
					HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
					VerticalAlignment = System.Windows.VerticalAlignment.Stretch
				};
			}

			if (this.snapLineB == null)
			{
				this.snapLineB = new Path()
				{
					Stroke = new SolidColorBrush(Color.FromArgb(255, 100, 150, 255)),
					StrokeThickness = 1.0d,
					HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
					VerticalAlignment = System.Windows.VerticalAlignment.Stretch
				};
			}
			
			if (this.snapLineC == null)
			{
				this.snapLineC = new Path()
				{
					Stroke = new SolidColorBrush(Color.FromArgb(255, 100, 150, 255)),
					StrokeThickness = 1.0d,
					HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
					VerticalAlignment = System.Windows.VerticalAlignment.Stretch
				};
			}
			
			if (this.snapLineD == null)
			{
				this.snapLineD = new Path()
				{
					Stroke = new SolidColorBrush(Color.FromArgb(255, 100, 150, 255)),
					StrokeThickness = 1.0d,
					HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
					VerticalAlignment = System.Windows.VerticalAlignment.Stretch
				};
			}

			this.EnsureSnapLines(a, b, this.snapLineA, this.snapLineB);
			this.EnsureSnapLines(c, d, this.snapLineC, this.snapLineD);
			
			this.adornerLayer.UpdateLayout();
		} // end method

		/// <summary>
		/// Draws one guide as two lines offset by 3 units. Example: a=(100,20) and b=(100,80) share
		/// X, so the lines run from Y 20 to 80 at X 97 and X 103; a shared Y offsets the lines
		/// vertically instead. If the points share neither coordinate, the paths keep their
		/// previous geometry but are still shown.
		/// </summary>
		private void EnsureSnapLines(Point? a, Point? b, Path snapLineA, Path snapLineB)
		{
			if (!a.HasValue || !b.HasValue)
			{
				// Remove them if they are up
				if (this.snapLayer.Children.Contains(snapLineA)) this.snapLayer.Children.Remove(snapLineA);
				if (this.snapLayer.Children.Contains(snapLineB)) this.snapLayer.Children.Remove(snapLineB);
			}
			else
			{
				if (a.Value.X == b.Value.X)
				{
					snapLineA.Data = new LineGeometry()
					{
						StartPoint = new Point(a.Value.X - 3.0d, a.Value.Y),
						EndPoint = new Point(b.Value.X - 3.0d, b.Value.Y)
					};

					snapLineB.Data = new LineGeometry()
					{
						StartPoint = new Point(a.Value.X + 3.0d, a.Value.Y),
						EndPoint = new Point(b.Value.X + 3.0d, b.Value.Y)
					};
				}
				else if (a.Value.Y == b.Value.Y)
				{
					snapLineA.Data = new LineGeometry()
					{
						StartPoint = new Point(a.Value.X, a.Value.Y - 3.0d),
						EndPoint = new Point(b.Value.X, b.Value.Y - 3.0d)
					};

					snapLineB.Data = new LineGeometry()
					{
						StartPoint = new Point(a.Value.X, a.Value.Y + 3.0d),
						EndPoint = new Point(b.Value.X, b.Value.Y + 3.0d)
					};
				}

				// Added once with contentContainer as host; when already present, the adorner is
				// only updated.
				if (!this.snapLayer.Children.Contains(snapLineA)) this.snapLayer.AddAdorner(this.contentContainer, snapLineA);
				else this.snapLayer.UpdateAdorner(snapLineA);

				if (!this.snapLayer.Children.Contains(snapLineB)) this.snapLayer.AddAdorner(this.contentContainer, snapLineB);
				else this.snapLayer.UpdateAdorner(snapLineB);
				
			} // end if
		} // end method

		#endregion

		#region Design state

		/// <summary>
		/// Returns all steps within a certain number of pixels from the given point with an input port
		/// </summary>
		internal Tuple<FlowComponent, FlowComponentPort>[] GetStepsInRange(GlobalPoint rawPoint, double range)
		{
			var point = rawPoint.GetPoint(this.presenter);

			var ret = new List<Tuple<FlowComponent, FlowComponentPort>>();
			foreach (var component in this.GetComponents())
			{
				// The limit starts at range and shrinks to each accepted distance, so a later,
				// closer port replaces an earlier one.
				var distance = range;
				FlowComponentPort port = null;

				foreach (var cp in component.ConnectionPoints)
				{
					if (cp == null || !cp.AllowInbound) continue;

					var pt = new GlobalPoint(component, new Point(component.Width * cp.PositionX, component.Height * cp.PositionY)).GetPoint(this.presenter);
					var pool = pt.DistanceToPoint(point);
					if (pool >= distance) continue;
					
					distance = pool;
					port = cp;
				}

				if (port != null) ret.Add(new Tuple<FlowComponent, FlowComponentPort>(component, port));
			}

			return ret.ToArray();
		}

		#endregion

		/// <summary>
		/// Layers are fixed by the markup; only GetAdornerLayer gives access to them.
		/// </summary>
		public T CreateAdornerLayer<T>(string id)
			where T : FrameworkElement, IAdornerLayer, new()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Only these two ids are known; any other id gives null.
		/// </summary>
		public IAdornerLayer GetAdornerLayer(string id)
		{
			if (id == "adornerLayer") return adornerLayer;
			if (id == "stepActionsLayer") return stepActionsLayer;

			return null;
		}

		/// <summary>
		/// Scrolls horizontally to a step. A positive offset also sets ExtraRight on the presenter
		/// and scrolls to the step's right edge plus offset: X 400, width 100 and offset 50 give
		/// 550. A zero or negative offset scrolls to X plus offset, clamped at 0: X 30 and offset
		/// -50 give 0. Unknown step ids do nothing.
		/// </summary>
		internal void BringStepIntoView(string stepId, double offset)
		{
			var comp = this.GetComponentById(stepId);
			if (comp == null) return;

			if (offset > 0) presenter.ExtraRight = offset;

			this.scrollView.ScrollToHorizontalOffset(offset > 0 ? comp.DisplayData.X + comp.DisplayData.Width + offset : Math.Max(0, comp.DisplayData.X + offset));
		}

		#region IDisposable

		/// <summary>
		/// Destructor
		/// </summary>
		~FlowDesignerContent()
		{
			// Dispose(false) returns at once, so the finalizer itself releases nothing.
			this.Dispose(false);
		}

		/// <summary>
		/// Releases the notification listeners and the validation watcher
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private bool isDisposed = false;
		/// <summary>
		/// Only the disposing path does work, and it sets isDisposed only then, so a second Dispose
		/// call returns early. Listener ids are removed from the bus named in Initialize, the
		/// session is unregistered from ClientEventsHandler, and the validation watcher is cleared.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if(this.isDisposed) return;
			if(!disposing) return;
			
			// The bus name is set only by Initialize, so a control that was never initialized
			// skips the bus cleanup.
			if (!String.IsNullOrEmpty(this.clientEventsBusName))
			{
				if (this.listenerIds != null)
				{
					foreach (var listener in this.listenerIds)
						NotificationBusRepository.GetBus(this.clientEventsBusName).RemoveListener(listener);
					this.listenerIds = null;
				}

				ClientEventsHandler.UnRegister(this.designer.FlowSessionId);
			}

			if (validationWatcher != null)
			{
				validationWatcher.Clear();
				validationWatcher = null;
			}

			this.isDisposed = true;
		} // end method

		#endregion

		/// <summary>
		/// Owner that supplies the session and flow ids, the context provider, the slave work
		/// queue, zoom tools and the dirty flag.
		/// </summary>
		private FlowDesigner designer;
		/// <summary>
		/// Set at the end of Initialize; until then SetAdornedComponent ignores all calls.
		/// </summary>
		private bool initialized = false;

		/// <summary>
		/// Keyed by FlowStepId; Dictionary.Add throws on a duplicate id, which is why Add
		/// notifications look the id up first.
		/// </summary>
		private Dictionary<string, FlowComponent> components = new Dictionary<string, FlowComponent>();
		/// <summary>
		/// Keyed by FlowStepConnectionId, with the same duplicate rule as components.
		/// </summary>
		private Dictionary<string, FlowComponentLink> links = new Dictionary<string, FlowComponentLink>();

		private string clientEventsBusName;
		/// <summary>
		/// Ids returned by the bus for the five listeners added in Initialize; Dispose removes
		/// them.
		/// </summary>
		private string[] listenerIds;

		public FlowDesignerContent(FlowDesigner designer)
		{
			this.InitializeComponent();

			this.designer = designer;
			this.validationWatcher = new ValidationWatcher();
			// The link layer gets this control as holder and the temporary link layer for links
			// being drawn.
			this.linkLayer.Initialize(this, this.tempLinkLayer);

			// Ensure the content is of the correct size
			this.Loaded += delegate(object s, RoutedEventArgs a)
			{
				// Only when hosted in a SilverChildWindow: links stay hidden until the window
				// opens. Then the designer's width is bumped by one pixel, a layout pass is forced
				// and the width goes back to NaN (automatic), which lays the designer out at the
				// window's size before the links are shown.
				var cw = this.GetProvidedStuff<SilverChildWindow>();
				if (cw == null) return;

				this.linkLayer.Visibility = Visibility.Collapsed;

				cw.Opened += delegate(object ss, EventArgs aa)
				{
					this.designer.Width = this.designer.ActualWidth + 1;
					this.designer.UpdateLayout();
					this.designer.Width = double.NaN;
					this.linkLayer.Visibility = Visibility.Visible;
				};
			};

			// handledEventsToo is true, so wheel events already handled by inner controls such as
			// the scroll viewer still reach this handler.
			this.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(FlowDesignerContent_MouseWheel), true);
		}

		void FlowDesignerContent_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Converted to a GlobalPoint so the scroll viewer can test whether the pointer is over
			// it.
			var mouseArgs = (GlobalPoint)e;
			if (this.scrollView.IsInside(mouseArgs))
			{
				// One standard WPF wheel notch (Delta 120) gives a zoom change of 0.1; scrolling
				// down gives a negative value.
				double deltee = e.Delta / 1200.0;
				designer.zoomTools.Delta = deltee;
			}
		}


		/// <summary>
		/// Called when a session has been started
		/// </summary>
		internal void Initialize()
		{
			// Connection stuff - need to make sure this is done before objects are created
			this.clientEventsBusName = "flow.designer." + this.designer.FlowSessionId;
			// The bus and its listeners are set up before any steps are created, so no
			// notification for this session is missed; the returned ids are kept for Dispose.
			this.listenerIds = new string[]
			{
				NotificationBusRepository.GetBus(this.clientEventsBusName).AddListener<FlowServiceStepNotification>(this.OnFlowServiceNotificationReceived), 
				NotificationBusRepository.GetBus(this.clientEventsBusName).AddListener<FlowServiceConnectionNotification>(this.OnFlowServiceNotificationReceived),
				NotificationBusRepository.GetBus(this.clientEventsBusName).AddListener<FlowServiceAnnotationNotification>(this.OnFlowServiceNotificationReceived),
				NotificationBusRepository.GetBus(this.clientEventsBusName).AddListener<FlowServiceToolboxNotification>(this.OnFlowServiceNotificationReceived),
				NotificationBusRepository.GetBus(this.clientEventsBusName).AddListener<FlowServiceRunFlowValidationNotification>(this.OnFlowServiceNotificationReceived)
			};
			// Register as a listener for this message bus
			ClientEventsHandler.Register(this.designer.FlowSessionId, this.clientEventsBusName);

			// Lets the adorner manager receive a context provider that is created later.
			this.designer.AddContextCreatedHandler(this.OnContextProviderCreated);

			// Starts with the session-level context builder, with nothing selected.
			SilverDispatcher.Send<FlowContextBuilder>(this.designer.SetContextBuilder, new FlowContextBuilder(this.FlowSessionId, null));

			// Set last, so selection only starts working once the bus, the registration and the
			// context are in place.
			this.initialized = true;
		}

		/// <summary>
		/// Replays a step change from the server. Update refreshes the display data and issues of a
		/// known step. Delete clears the selection if it holds that step, removes the step from the
		/// dictionary and the presenter, and raises FlowComponentRemoved. Add creates an unknown
		/// step or, for a known one, updates it as Update does and logs a warning. An Update or
		/// Delete for an unknown id changes nothing, yet every notification that gets past the
		/// thread check marks the designer dirty.
		/// </summary>
		private void OnFlowServiceNotificationReceived(FlowServiceStepNotification notification)
		{
			// Redispatch onto UI thread
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send<FlowServiceStepNotification>(this.OnFlowServiceNotificationReceived, notification);
				return;
			}

			var existing = this.GetComponentById(notification.FlowStepId);
			if (notification.NotificationType == FlowServiceNotificationType.Update && existing != null)
			{
				existing.UpdateDisplayData(notification.DisplayData);
				existing.ValidationIssues = notification.ValidationIssues;
			}
			else if (notification.NotificationType == FlowServiceNotificationType.Delete && existing != null)
			{
				// As a step the user removes: unselected, out of the components and the visual.
				if (this.adornedComponent == existing) this.SetAdornedComponent(null, null);
				this.components.Remove(existing.FlowStepId);
				this.presenter.Children.Remove(existing);
				if (this.FlowComponentRemoved != null) this.FlowComponentRemoved(existing);
			}
			else if (notification.NotificationType == FlowServiceNotificationType.Add)
			{
				if (existing == null) this.AddFlowComponent(notification.DisplayData, false);
				else
				{
					existing.UpdateDisplayData(notification.DisplayData);
					existing.ValidationIssues = notification.ValidationIssues;
					NorbeTix.UI.Logging.Extenders.LogWarning("ADD received for existing flow component.");
				}
			}

			this.designer.IsDirty = true;
		}

		/// <summary>
		/// Replays a link change from the server under the same Update, Delete and Add rules as
		/// steps; a duplicate Add only logs a warning and does not update the link. The designer is
		/// marked dirty in every case.
		/// </summary>
		private void OnFlowServiceNotificationReceived(FlowServiceConnectionNotification notification)
		{
			// Redispatch onto UI thread
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send<FlowServiceConnectionNotification>(this.OnFlowServiceNotificationReceived, notification);
				return;
			}

			var existing = this.GetComponentLinkById(notification.FlowStepConnectionId);
			if (notification.NotificationType == FlowServiceNotificationType.Update && existing != null)
			{
				existing.UpdateDisplayData(notification.DisplayData);
			}
			else if (notification.NotificationType == FlowServiceNotificationType.Delete && existing != null)
			{
				this.linkLayer.RemoveLink(existing);
				this.links.Remove(existing.FlowStepConnectionId);
			}
			else if (notification.NotificationType == FlowServiceNotificationType.Add)
			{
				if (existing == null) this.AddFlowComponentLink(notification.DisplayData, false);
				else NorbeTix.UI.Logging.Extenders.LogWarning("ADD received for existing flow component link.");
			}

			designer.IsDirty = true;
		}

		/// <summary>
		/// Add and Update are both handled through AddOrUpdateAnnotation, and Delete works by
		/// annotation id; a null list changes nothing but still marks the designer dirty.
		/// </summary>
		private void OnFlowServiceNotificationReceived(FlowServiceAnnotationNotification notification)
		{
			// Redispatch onto UI thread
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send<FlowServiceAnnotationNotification>(this.OnFlowServiceNotificationReceived, notification);
				return;
			}

			foreach (var annotation in (notification.Annotations ?? new FlowAnnotation[] { }))
			{
				if (notification.NotificationType == FlowServiceNotificationType.Update || notification.NotificationType == FlowServiceNotificationType.Add)
				{
					this.annotationLayer.AddOrUpdateAnnotation(annotation);
				}
				else if (notification.NotificationType == FlowServiceNotificationType.Delete)
				{
					this.annotationLayer.RemoveAnnotation(annotation.Id);
				}
			}

			designer.IsDirty = true;
		}

		/// <summary>
		/// Ignores notifications for other flows; only Update refreshes the toolbox, and the dirty
		/// flag is left alone.
		/// </summary>
		private void OnFlowServiceNotificationReceived(FlowServiceToolboxNotification notification)
		{
			// Redispatch onto UI thread
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send<FlowServiceToolboxNotification>(this.OnFlowServiceNotificationReceived, notification);
				return;
			}

			if (notification.FlowId != this.FlowId) return;

			if (notification.NotificationType == FlowServiceNotificationType.Update)
			{
				designer.UpdateToolbox();
			}
		}

		private void OnFlowServiceNotificationReceived(FlowServiceRunFlowValidationNotification notification)
		{
			// Redispatch onto UI thread
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send<FlowServiceRunFlowValidationNotification>(this.OnFlowServiceNotificationReceived, notification);
				return;
			}

			if (notification.FlowId != this.FlowId) return;

			if (notification.NotificationType == FlowServiceNotificationType.Update)
			{
				// Validation runs on a separate thread, so the UI thread is not held up while it
				// runs.
				Action act = () => designer.RunFlowValidation();
				SilverDispatcher.StartThread(act);
			}
		}

		/// <summary>
		/// Passes a newly created context to the current adorner manager; with no manager it does
		/// nothing.
		/// </summary>
		private void OnContextProviderCreated(object sender, ContextCreatedEventArgs args)
		{
			// Update the adorner context if there is one
			if (this.adorner != null) this.adorner.SetContextProvider(args.Context);
		}


		/// <summary>
		/// The ID of the client session this is connected to
		/// </summary>
		internal string FlowSessionId { get { return this.designer.FlowSessionId; } }

		/// <summary>
		/// The ID of the currently loaded flow
		/// </summary>
		internal string FlowId { get { return this.designer.FlowId; } }

		#region FlowComponentAdded

		/// <summary>
		/// AddFlowComponent raises FlowComponentAdded for each new step, and
		/// FireFlowComponentAddedEvents raises it again for all of them. FlowComponentRemoved is
		/// raised by both removal paths.
		/// </summary>
		internal event Action<FlowComponent> FlowComponentAdded;
		internal event Action<FlowComponent> FlowComponentRemoved;

		/// <summary>
		/// Adds a new flow component to the display object
		/// </summary>
		internal void AddFlowComponent(FlowComponent child, Point targetLocation, bool isLoading)
		{
			// A zero width or height is replaced by the default, and the target point becomes the
			// centre on that axis. Example: DefaultWidth 100 and target X 300 give width 100 at X
			// 250. The -= also changes the local targetLocation, so the height step that follows
			// uses the already shifted X.
			if (child.DisplayData.Width == 0 || child.DisplayData.Height == 0)
			{
				if (child.DisplayData.Width == 0)
				{
					child.Resize(child.DefaultWidth, child.Height, false);
					child.Move(targetLocation.X -= child.Width / 2.0, targetLocation.Y, false);
				}

				if (child.DisplayData.Height == 0)
				{
					child.Resize(child.Width, child.DefaultHeight, false);
					child.Move(targetLocation.X, targetLocation.Y -= child.Height / 2.0, false);
				}
			}

			// Mouse handlers drive selection and dragging; the property handler drives validation
			// markers and ContentUpdated.
			child.RootVisualMouseDown += this.OnComponentMouseLeftButtonDown;
			child.RootVisualMouseMove += this.OnComponentMouseMove;
			child.RootVisualMouseUp += this.OnComponentMouseLeftButtonUp;
			child.PropertyChanged += this.OnFlowComponentPropertyChanged;
			presenter.Children.Add(child);
			// Throws on a duplicate FlowStepId after the child is already in the presenter, so
			// callers check for an existing id first.
			this.components.Add(child.FlowStepId, child);
			validationWatcher.AddSource(child);

			if (this.FlowComponentAdded != null) this.FlowComponentAdded(child);
		}

		internal void AddFlowComponent(StepDisplayData step, bool isLoading)
		{
			// Builds the visual from the server data and uses the stored position as the target
			// point.
			var component = new FlowComponent(designer.FlowSessionId, step);
			this.AddFlowComponent(component, new Point(step.X, step.Y), isLoading);
		}

		internal void AddFlowComponents(IEnumerable<StepDisplayData> steps)
		{
			// A null sequence adds nothing; each step is added in loading mode.
			foreach (var step in (steps ?? new StepDisplayData[] { }))
				this.AddFlowComponent(step, true);
		}

		/// <summary>
		/// Raises FlowComponentAdded again for every current component, for subscribers that were
		/// attached after the components were added.
		/// </summary>
		internal void FireFlowComponentAddedEvents()
		{
			if (FlowComponentAdded == null) return;

			foreach (var comp in GetComponents())
			{
				FlowComponentAdded(comp);
			}
		}

		/// <summary>
		/// Removes a flow component from the designer and the server
		/// </summary>
		/// <param name="flowComponent">The component being removed</param>
		internal void RemoveFlowComponent(FlowComponent flowComponent)
		{
			// Removes the step together with every link ending or starting at it.
			this.RemoveFlowComponent(flowComponent, this.GetLinksForComponent(flowComponent.FlowStepId, FlowComponentLinkDirection.All));
		}

		/// <summary>
		/// From the UI thread the work is placed on the designer's slave queue with a progress
		/// label, and no service call is made here; off the UI thread the branch below does the
		/// work. Links are marked and removed first, then the step is removed from the session, and
		/// finally the local visuals are removed on the UI thread. Any exception shows an error
		/// popup, and elements already marked for deletion stay marked.
		/// </summary>
		private void RemoveFlowComponent(FlowComponent flowComponent, FlowComponentLink[] flowLinks)
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				this.designer.EnqueueSlave(new FlowDesignerTypedSlave<FlowComponent, FlowComponentLink[]>("deleting component...", this.RemoveFlowComponent, flowComponent, flowLinks));
			}
			else
			{
				try
				{
					// mark as deleting to prevent drag
					flowComponent.MarkedForDeletion = true;
					// Off the UI thread, RemoveFlowComponentLink calls the service directly
					// instead of queueing again.
					foreach (var link in flowLinks ?? new FlowComponentLink[] { })
					{
						link.MarkedForDeletion = true;
						this.RemoveFlowComponentLink(link);
					}

					// remove from the user's session
					var client = new DecisionsFramework.Design.Flow.FlowEditServiceClient();
					client.RemoveStep(SilverServices.Context, designer.FlowSessionId, flowComponent.FlowStepId);

					// Clears the selection if it holds this step and empties its issues before it
					// leaves the dictionary and the presenter.
					SilverDispatcher.Send(() =>
					{
						if (this.adornedComponent == flowComponent) this.SetAdornedComponent(null, null);

						flowComponent.ValidationIssues = new ValidationIssue[] { };
						if (this.components.ContainsKey(flowComponent.FlowStepId)) this.components.Remove(flowComponent.FlowStepId);
						this.presenter.Children.Remove(flowComponent);
					});

					// Raised on this worker thread, unlike the Delete notification path, which
					// raises it on the UI thread.
					if (this.FlowComponentRemoved != null) this.FlowComponentRemoved(flowComponent);
				}
				catch (Exception ex)
				{
					SilverErrorPopup.ShowExeption("Error removing step", ex);
					return;
				}
			}
		}

		/// <summary>
		/// A null step is ignored. From the UI thread the copy runs on a new thread; there the
		/// server copies the step for this designer's ClientId, and a cut then removes the step
		/// through the UI-thread RemoveFlowComponent, which queues the removal as slave work.
		/// </summary>
		internal void CopyFlowComponent(FlowComponent step, bool cut)
		{
			if(step == null) return;

			if (SilverDispatcher.IsOnUIThread) SilverDispatcher.StartThread(this.CopyFlowComponent, step, cut);
			else
			{
				try
				{
					var client = new DecisionsFramework.Design.Flow.FlowEditServiceClient();
					client.CopyFlowStep(SilverServices.Context, FlowDesigner.ClientId, this.FlowSessionId, step.FlowStepId);

					if (cut) SilverDispatcher.Send<FlowComponent>(this.RemoveFlowComponent, step);
				}
				catch (Exception ex)
				{
					SilverErrorPopup.ShowExeption(ex);
					return;
				}
			}
		} // end method

		#endregion

		#region FlowComponentLink

		internal void AddFlowComponentLink(FlowComponent from, int fromPort, string fromPath, FlowComponent to, int toPort)
		{
			this.AddFlowComponentLink(from.FlowStepId, fromPort, fromPath, to.FlowStepId, toPort);
		}

		/// <summary>
		/// The link starts with no waypoints; fromPath names the outbound path of the source step
		/// that it uses.
		/// </summary>
		internal void AddFlowComponentLink(string fromId, int fromPort, string fromPath, string toId, int toPort)
		{
			this.CreateLink(new DecisionsFramework.Design.Flow.StepConnectionData()
			{
				FromId = fromId,
				FromPortNumber = fromPort,
				PathName = fromPath,
				ToId = toId,
				ToPortNumber = toPort,
				Waypoints = new StepConnectionWaypointData[0]
			});
		}

		/// <summary>
		/// Same two-phase pattern as step removal, with both step ids passed to the slave work. The
		/// visual link is not created here: after the server adds the connection, GetNow pulls
		/// pending notifications, and the connection Add notification builds the visual link. The
		/// adorners are then rebuilt on the UI thread. Failures show a popup.
		/// </summary>
		private void CreateLink(DecisionsFramework.Design.Flow.StepConnectionData data)
		{
			if(SilverDispatcher.IsOnUIThread)
			{
				this.designer.EnqueueSlave(new FlowDesignerTypedSlave<DecisionsFramework.Design.Flow.StepConnectionData>(
					"creating component link...", 
					this.CreateLink, 
					data, 
					data.ToId, 
					data.FromId));
			}
			else
			{
				try
				{
					var client = new DecisionsFramework.Design.Flow.FlowEditServiceClient();
					client.AddStepConnection(SilverServices.Context, this.FlowSessionId, data.FromId, data.PathName, data.FromPortNumber, data.ToId, data.ToPortNumber);

					// Force the client to retrieve updates
					ClientEventsHandler.GetNow();

					SilverDispatcher.Send(this.RefreshAdorned);
				}
				catch (Exception ex)
				{
					SilverErrorPopup.ShowExeption("Error creating link", ex);
					return;
				}
			}
		}

		/// <summary>
		/// Builds the visual link and registers it in the link layer and the dictionary, where a
		/// duplicate id throws. Outside loading the selected element's adorners are rebuilt, so a
		/// link that takes up a loose end is reflected at once.
		/// </summary>
		internal void AddFlowComponentLink(DecisionsFramework.Design.Flow.StepConnectionData connection, bool isLoading)
		{
			var link = new FlowComponentLink(designer.FlowSessionId, connection)
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				VerticalAlignment = System.Windows.VerticalAlignment.Stretch
			};
			this.linkLayer.AddLink(link);
			this.links.Add(link.FlowStepConnectionId, link);

			if (!isLoading) this.RefreshAdorned();
		}

		internal void AddFlowComponentLinks(IEnumerable<StepConnectionData> connections)
		{
			// A null sequence adds nothing; adorner refreshes are skipped while loading.
			foreach (var connection in (connections ?? new StepConnectionData[] { }))
				this.AddFlowComponentLink(connection, true);
		}


		/// <summary>
		/// Removes a flow component link both from the designer and the server
		/// </summary>
		/// <param name="link">The link being removed</param>
		internal void RemoveFlowComponentLink(FlowComponentLink link)
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				this.designer.EnqueueSlave(new FlowDesignerTypedSlave<FlowComponentLink>(
					"deleting component link...", 
					this.RemoveFlowComponentLink, 
					link, 
					link.ConnectionFromStepId, 
					link.ConnectionToStepId));
			}
			else
			{
				link.MarkedForDeletion = true;

				// remove from the user's session
				var client = new FlowEditServiceClient();
				client.RemoveStepConnection(SilverServices.Context, designer.FlowSessionId, link.FlowStepConnectionId);

				SilverDispatcher.Send(() =>
				{
					if (this.adornedComponent == link) this.SetAdornedComponent(null, null);

					if (this.links.ContainsKey(link.FlowStepConnectionId)) this.links.Remove(link.FlowStepConnectionId);
					this.linkLayer.RemoveLink(link);
				});
			}
		} // end method

		#endregion

		#region Dragging

		/// <summary>
		/// Offset of mouse when dragging a component
		/// </summary>
		private System.Windows.Size? mouseDownOffset = null;

		/// <summary>
		/// Determines whether or not dragging actually occurred
		/// </summary>
		private bool hasMoved = false;

		/// <summary>
		/// The component being moved
		/// </summary>
		private FlowComponent currentMovingComponent = null;

		/// <summary>
		/// Used for snapping to horizontal lines
		/// </summary>
		private Tuple<double, Point, Point>[] movingHSnapLines = null;

		/// <summary>
		/// Used for snapping to vertical lines
		/// </summary>
		private Tuple<double, Point, Point>[] movingVSnapLines = null;

		/// <summary>
		/// Links attached to the component being moved that have a horizonal alignment thar should not change
		/// </summary>
		private Dictionary<string, Func<FlowComponentLink, GlobalPoint, bool>> fixedHLines = null;

		/// <summary>
		/// Links attached to the component being moved that have a vertical alignment thar should not change
		/// </summary>
		private Dictionary<string, Func<FlowComponentLink, GlobalPoint, bool>> fixedVLines = null;

		/// <summary>
		/// Initial mouse position when dragging started
		/// </summary>
		private Point initialMouseLocation;

		/// <summary>
		/// Records the original waypoints when dragging started
		/// </summary>
		private Dictionary<string, Point> initialMovingWaypoints = null;

		/// <summary>
		/// Records the grab point inside the component and the pointer position in presenter
		/// coordinates, and resets hasMoved. Pressing on an unselected component clears the
		/// selection; selection happens on mouse up. The original source captures the mouse, so
		/// moves keep arriving outside the component, and Handled stops the event from going
		/// further up.
		/// </summary>
		private void OnComponentMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var point = e.GetPosition((UIElement)sender);
			this.mouseDownOffset = new System.Windows.Size(point.X, point.Y);

			this.initialMouseLocation = e.GetPosition(presenter);
			this.hasMoved = false;

			FlowComponent comp = sender as FlowComponent;
			if (comp != this.adornedComponent) this.SetAdornedComponent(null, e);

			if (e.OriginalSource != null && e.OriginalSource is UIElement) ((UIElement)e.OriginalSource).CaptureMouse();
			e.Handled = true;
		} // end method

		/// <summary>
		/// Snap distance in presenter units: a candidate origin closer than this pulls the
		/// component onto it.
		/// </summary>
		const double WAYPOINT_TOLERANCE = 10.0;

		/// <summary>
		/// Drags the component. Nothing happens before a mouse down. The first move sets up the
		/// link constraints. Every move collects snap candidates, computes the new origin and
		/// checks the constraints; when a constraint breaks, the move is recomputed from the start.
		/// </summary>
		private void OnComponentMouseMove(object sender, MouseEventArgs e)
		{
			if (!this.mouseDownOffset.HasValue) return;

			// Get the FlowComponent object
			FlowComponent comp = sender as FlowComponent;

			// Set up variables when the component is first moved and not set already
			if (!this.hasMoved)
			{
				this.hasMoved = true;
				this.currentMovingComponent = comp;

				// Handle movement constraints
				bool allowSideMovement = ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control);
				bool deleteWaypoints = ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);

				// Remove waypoints and set up for moving with line constraints
				this.initialMovingWaypoints = new Dictionary<string, Point>();
				this.fixedHLines = new Dictionary<string, Func<FlowComponentLink, GlobalPoint, bool>>();
				this.fixedVLines = new Dictionary<string, Func<FlowComponentLink, GlobalPoint, bool>>();
				var links = this.GetLinksForComponent(comp.FlowStepId, FlowComponentLinkDirection.All);
				// For each link whose other end exists, the segment between the waypoint nearest
				// this step and this step's anchor decides the handling. A horizontal segment
				// registers a setter that keeps the waypoint's Y following the anchor, and a
				// vertical one does the same for X. Otherwise Shift clears the waypoints, or a
				// link with deletable waypoints records that waypoint for the crossing test.
				foreach (var link in (links ?? new FlowComponentLink[] { }))
				{
					FlowComponent other = this.GetComponentById(link.ConnectionFromStepId == comp.FlowStepId ? link.ConnectionToStepId : link.ConnectionFromStepId);
					if (other == null) continue;

					// FirstWaypoint and StartAnchorPoint apply when this step is the link's
					// source, the last ones when it is the target; both points are in presenter
					// coordinates.
					Point laltStart = (link.ConnectionFromStepId == comp.FlowStepId ? link.FirstWaypoint : link.LastWaypoint).GetPoint(presenter);
					Point laltEnd = (link.ConnectionFromStepId == comp.FlowStepId ? link.StartAnchorPoint : link.EndAnchorPoint).GetPoint(presenter);

					if (allowSideMovement && laltStart.Y == laltEnd.Y)
					{
						// The stored setter returns true when the constraint can no longer hold;
						// see its use further down.
						this.fixedHLines[link.FlowStepConnectionId] = (link.ConnectionFromStepId == comp.FlowStepId ? (Func<FlowComponentLink, GlobalPoint, bool>)((l, v) => { return l.SetFirstWaypointY(v); }) : (Func<FlowComponentLink, GlobalPoint, bool>)((l, v) => { return l.SetLastWaypointY(v); }));
					}
					else if (allowSideMovement && laltStart.X == laltEnd.X)
					{
						this.fixedVLines[link.FlowStepConnectionId] = (link.ConnectionFromStepId == comp.FlowStepId ? (Func<FlowComponentLink, GlobalPoint, bool>)((l, v) => { return l.SetFirstWaypointX(v); }) : (Func<FlowComponentLink, GlobalPoint, bool>)((l, v) => { return l.SetLastWaypointX(v); }));
					}
					else if (deleteWaypoints)
						link.ClearWaypoints();
					else if (link.HasDeletableWaypoints)
						this.initialMovingWaypoints[link.FlowStepConnectionId] = laltStart;
					
				} // end foreach
			}
			else
			{
				// During a drag, moves reported by any other component are ignored.
				if (this.currentMovingComponent != comp) return;
			}
			

			// Calculate the snapping locations
			var possibleXAlignment = new List<Tuple<double, Point, Point>>();
			var possibleYAlignment = new List<Tuple<double, Point, Point>>();

			var connectedLinks = this.GetLinksForComponent(comp.FlowStepId, FlowComponentLinkDirection.All);
			var compRect = new GlobalRectangle(comp).GetRect(presenter);

			// Only links not held by a fixed-line setter give snap candidates. Item1 is the
			// component origin that would line this step's anchor up with the waypoint: a waypoint
			// at X 300 and an anchor 40 from the component's left give 260.
			foreach (var link in (connectedLinks ?? new FlowComponentLink[] { }))
			{
				FlowComponent other = this.GetComponentById(link.ConnectionFromStepId == comp.FlowStepId ? link.ConnectionToStepId : link.ConnectionFromStepId);
				if (other == null || this.fixedHLines.ContainsKey(link.FlowStepConnectionId) || this.fixedVLines.ContainsKey(link.FlowStepConnectionId)) continue;

				Point laltStart = (link.ConnectionFromStepId == comp.FlowStepId ? link.FirstWaypoint : link.LastWaypoint).GetPoint(presenter);
				// Here the anchor is taken in the component's own coordinates, giving its offset
				// from the component origin.
				Point laltEnd = (link.ConnectionFromStepId == comp.FlowStepId ? link.StartAnchorPoint : link.EndAnchorPoint).GetPoint(comp);

				var toAdd = new Tuple<double, Point, Point>(laltStart.X - laltEnd.X, laltStart, laltEnd);
				possibleXAlignment.Add(toAdd);

				toAdd = new Tuple<double, Point, Point>(laltStart.Y - laltEnd.Y, laltStart, laltEnd);
				possibleYAlignment.Add(toAdd);
			}

			// Tuples compare by value, so Distinct drops identical candidates; X candidates go to
			// movingHSnapLines and Y candidates to movingVSnapLines.
			this.movingHSnapLines = possibleXAlignment.Distinct().ToArray();
			this.movingVSnapLines = possibleYAlignment.Distinct().ToArray();

			// Move the component
			var nindex = e.GetPosition(presenter);
			// The new origin is the pointer less the grab offset, so the component keeps its place
			// under the pointer.
			nindex.X = nindex.X - this.mouseDownOffset.Value.Width;
			nindex.Y = nindex.Y - this.mouseDownOffset.Value.Height;

			var snapTarget = nindex;
			double snapHDelt = WAYPOINT_TOLERANCE;
			double snapVDelt = WAYPOINT_TOLERANCE;
			Point? snapALineS = null, snapALineE = null, snapBLineS = null, snapBLineE = null;
			// The first candidate within tolerance wins and the loop stops, so it is not always
			// the nearest. Example: origin X 255 and candidate 260 differ by 5, under 10, so X
			// snaps to 260 and the waypoint and anchor are kept for the guide.
			foreach (var pool in this.movingHSnapLines)
			{
				if (Math.Abs(pool.Item1 - nindex.X) >= snapHDelt) continue;
				snapTarget.X = pool.Item1;
				snapHDelt = Math.Abs(pool.Item1 - nindex.X);
				snapALineS = pool.Item2;
				snapBLineS = pool.Item3;
				break;
			}

			foreach (var pool in this.movingVSnapLines)
			{
				if (Math.Abs(pool.Item1 - nindex.Y) >= snapVDelt) continue;
				snapTarget.Y = pool.Item1;
				snapVDelt = Math.Abs(pool.Item1 - nindex.Y);
				snapALineE = pool.Item2;
				snapBLineE = pool.Item3;
				break;
			}

			// Handle movement constraints
			bool recalculateMovement = false;
			// Iterates over a copy, because crossed entries are removed inside the loop.
			foreach (var link in this.initialMovingWaypoints.ToArray())
			{
				FlowComponentLink flc = this.GetComponentLinkById(link.Key);
				var anchorPoint = (flc.ConnectionFromStepId == comp.FlowStepId ? flc.StartAnchorPoint : flc.EndAnchorPoint).GetPoint(comp);
				double anchX = snapTarget.X + anchorPoint.X;
				double anchY = snapTarget.Y + anchorPoint.Y;
				
				// A waypoint is dropped when the anchor crosses it on either axis. The sign of
				// waypoint minus anchor is compared from before the drag (the grab point less the
				// grab offset gives the starting component origin) and after the move, and a zero
				// on either side never counts as a crossing. Example: a waypoint at X=200 with the
				// anchor starting at X=150 gives +1, and an anchor now at X=230 gives -1, so the
				// link's waypoints are cleared.
				int beforeX = Math.Sign(link.Value.X - (initialMouseLocation.X - this.mouseDownOffset.Value.Width + anchorPoint.X));
				int afterX = Math.Sign(link.Value.X - anchX);
				int beforeY = Math.Sign(link.Value.Y - (initialMouseLocation.Y - this.mouseDownOffset.Value.Height + anchorPoint.Y));
				int afterY = Math.Sign(link.Value.Y - anchY);

				if ((beforeX != 0 && afterX != 0 && beforeX != afterX) || (beforeY != 0 && afterY != 0 && beforeY != afterY))
				{
					recalculateMovement = true;
					// This is the field holding every link by id (the first-move block's local of
					// the same name is out of scope here), so the crossed link's waypoints are cleared.
					if (links != null && links.ContainsKey(link.Key))
					{
						links[link.Key].ClearWaypoints();
					}
					this.initialMovingWaypoints.Remove(link.Key);
				}
			}
			// Each setter moves its waypoint along with the anchor. When it reports that the
			// constraint is exceeded, the link's waypoints are cleared and the link leaves both
			// fixed maps.
			foreach (var link in this.fixedHLines.Concat(this.fixedVLines).ToArray())
			{
				var flc = this.GetComponentLinkById(link.Key);
				var anchorPoint = (flc.ConnectionFromStepId == comp.FlowStepId ? flc.StartAnchorPoint : flc.EndAnchorPoint).GetPoint(comp);
				double anchX = snapTarget.X + anchorPoint.X;
				double anchY = snapTarget.Y + anchorPoint.Y;

				bool constraintsExceeded = link.Value(flc, new GlobalPoint(presenter, new Point(anchX, anchY)));
				if (constraintsExceeded)
				{
					flc.ClearWaypoints();
					if (this.fixedHLines.ContainsKey(flc.FlowStepConnectionId)) this.fixedHLines.Remove(flc.FlowStepConnectionId);
					if (this.fixedVLines.ContainsKey(flc.FlowStepConnectionId)) this.fixedVLines.Remove(flc.FlowStepConnectionId);

					recalculateMovement = true;
				}
			}

			// Every pass that recomputes has removed at least one constraint entry, so the
			// recursion ends once a pass breaks nothing.
			if (recalculateMovement)
			{
				this.OnComponentMouseMove(sender, e);
				return;
			}
			else
			{
				// The move uses the snapped origin; the guides run from the matched waypoint to
				// the anchor's new position, one pair for X and one for Y.
				comp.Move(snapTarget.X, snapTarget.Y);

				Point? aA = snapALineS;
				Point? aB = (snapBLineS.HasValue ? new Point(snapTarget.X + snapBLineS.Value.X, snapTarget.Y + snapBLineS.Value.Y) : (Point?)null);
				Point? bA = snapALineE;
				Point? bB = (snapBLineE.HasValue ? new Point(snapTarget.X + snapBLineE.Value.X, snapTarget.Y + snapBLineE.Value.Y) : (Point?)null);
				this.UpdateSnapLines(aA, aB, bA, bB);

			} // end if
		} // end method 

		/// <summary>
		/// Ends a drag or a click: releases capture, hides the guides, saves dirty display data,
		/// clears the grab offset so later moves are ignored, selects the component and raises
		/// ContentUpdated. hasMoved is only reset by the next mouse down.
		/// </summary>
		private void OnComponentMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (e.OriginalSource != null && e.OriginalSource is UIElement) ((UIElement)e.OriginalSource).ReleaseMouseCapture();
			e.Handled = true;

			this.UpdateSnapLines(null, null, null, null);

			this.SaveFlowElementsDisplayData();
			this.mouseDownOffset = null;

			FlowComponent comp = sender as FlowComponent;
			if (comp != null) this.SetAdornedComponent(comp, e);

			this.OnContentUpdated();
		} // end method

		#endregion

		#region Display data saving

		/// <summary>
		/// Saves any dirty components and links' display data
		/// </summary>
		internal void SaveFlowElementsDisplayData(bool useSlave = true)
		{
			var stepsToUpdate = new List<DecisionsFramework.Design.Flow.StepDisplayData>();
			var stepIds = new List<string>();
			var linksToUpdate = new List<DecisionsFramework.Design.Flow.StepConnectionData>();
			var annotationsToUpdate = new List<DecisionsFramework.Design.Flow.Annotations.FlowAnnotation>();

			Action<List<StepDisplayData>, List<string>, List<StepConnectionData>, List<FlowAnnotation>> act = this.GetFlowElementsToUpdate;
			if(SilverDispatcher.IsOnUIThread) this.GetFlowElementsToUpdate(stepsToUpdate, stepIds, linksToUpdate, annotationsToUpdate);
			else SilverDispatcher.Send<List<StepDisplayData>, List<string>, List<StepConnectionData>, List<FlowAnnotation>>(act, stepsToUpdate, stepIds, linksToUpdate, annotationsToUpdate);

			// Nothing dirty means no service call and no change to the designer's dirty flag.
			if (stepsToUpdate.Count == 0 && linksToUpdate.Count == 0 && annotationsToUpdate.Count == 0) return;
			// Mark as dirty
			DecisionsFramework.SL.SilverDispatcher.Send((Action)(() =>
			{
				designer.IsDirty = true;
			}));

			// Save using slave - need data to be retrieved in this thread
			var storage = new Tuple<StepDisplayData[], StepConnectionData[], FlowAnnotation[]>(stepsToUpdate.ToArray(), linksToUpdate.ToArray(), annotationsToUpdate.ToArray());
			// The UI thread always uses the queue, so service calls never block it.
			if (useSlave || SilverDispatcher.IsOnUIThread)
			{
				this.designer.EnqueueSlave(new FlowDesignerTypedSlave<Tuple<StepDisplayData[], StepConnectionData[], FlowAnnotation[]>>(
					"updating flow display data", 
					this.SaveDisplayData, 
					storage, 
					stepIds.ToArray()));
			}
			else
			{
				this.SaveDisplayData(storage);
			}
		}

		/// <summary>
		/// Fills the supplied lists in place. stepIds lists the dirty steps plus both ends of each
		/// dirty link, each id once, and is passed with the slave work.
		/// </summary>
		private void GetFlowElementsToUpdate(List<StepDisplayData> stepsToUpdate, List<string> stepIds, List<StepConnectionData> linksToUpdate, List<DecisionsFramework.Design.Flow.Annotations.FlowAnnotation> annotationsToUpdate)
		{
			var components = this.GetComponents();
			foreach (var component in components)
			{
				if (!component.IsDirty) continue;

				stepsToUpdate.Add(component.GetDisplayDataForUpdate());
				stepIds.Add(component.FlowStepId);
			}

			var links = this.GetComponentLinks();
			foreach (var link in links)
			{
				if (!link.IsDirty) continue;

				linksToUpdate.Add(link.GetDisplayDataForUpdate());
				if (!stepIds.Contains(link.ConnectionFromStepId)) stepIds.Add(link.ConnectionFromStepId);
				if (!stepIds.Contains(link.ConnectionToStepId)) stepIds.Add(link.ConnectionToStepId);
			}

			foreach (var annots in this.annotationLayer.Annotations)
			{
				if (!annots.IsDirty) continue;

				annotationsToUpdate.Add(annots.GetUpdatedAnnotation(true));
			}
		} // end method

		/// <summary>
		/// Makes up to three service calls, skipping empty arrays; despite the local name, the
		/// session id is what every call receives. GetNow then pulls the resulting notifications.
		/// </summary>
		private void SaveDisplayData(Tuple<DecisionsFramework.Design.Flow.StepDisplayData[], DecisionsFramework.Design.Flow.StepConnectionData[], DecisionsFramework.Design.Flow.Annotations.FlowAnnotation[]> storage)
		{
			string flowId = this.designer.FlowSessionId;

			var client = new DecisionsFramework.Design.Flow.FlowEditServiceClient();
			if (storage.Item1 != null && storage.Item1.Length > 0) client.SetStepDisplayData(SilverServices.Context, flowId, storage.Item1);
			if (storage.Item2 != null && storage.Item2.Length > 0) client.SetStepConnectionDisplayData(SilverServices.Context, flowId, storage.Item2);
			if (storage.Item3 != null && storage.Item3.Length > 0) client.UpdateAnnotations(SilverServices.Context, flowId, storage.Item3, new string[0]);

			// Force the client to retrieve updates
			ClientEventsHandler.GetNow();
		}

		#endregion

		#region Get methods

		/// <summary>
		/// Returns snapshot arrays, so callers can add or remove elements while iterating over the
		/// result.
		/// </summary>
		public FlowComponent[] GetComponents() { return this.components.Values.ToArray(); }
		public FlowComponent GetComponentById(string componentId)
		{
			if (this.components.ContainsKey(componentId)) return this.components[componentId];
			return null;
		}

		public FlowComponentLink[] GetComponentLinks() { return this.links.Values.ToArray(); }
		public FlowComponentLink GetComponentLinkById(string componentLinkId)
		{
			if (this.links.ContainsKey(componentLinkId)) return this.links[componentLinkId];
			return null;
		}

		/// <summary>
		/// A link counts when a requested flag covers its end at this step; a link from a step to
		/// itself appears only once.
		/// </summary>
		public FlowComponentLink[] GetLinksForComponent(string componentId, FlowComponentLinkDirection direction)
		{
			bool inbound = ((direction & FlowComponentLinkDirection.Inbound) == FlowComponentLinkDirection.Inbound);
			bool outbound = ((direction & FlowComponentLinkDirection.Outbound) == FlowComponentLinkDirection.Outbound);

			return this.GetComponentLinks().Where(link =>
				(inbound && link.ConnectionToStepId == componentId) ||
				(outbound && link.ConnectionFromStepId == componentId)
			).ToArray();
		}

		#endregion

		#region UI actions

		/// <summary>
		/// Closes any open context menu along with collapsing the adorner layer; ShowAdorners only
		/// makes the layer visible again.
		/// </summary>
		public void HideAdorners()
		{
			NorbeTix.UI.Controls.ContextMenuView.HideMenu();
			this.adornerLayer.Visibility = Visibility.Collapsed;
		} // end method

		public void ShowAdorners()
		{
			this.adornerLayer.Visibility = Visibility.Visible;
		} // end method


		private static Log log = new Log("flow designer");
		/// <summary>
		/// A press on empty canvas clears the selection, which restores the session context and the
		/// toolbox.
		/// </summary>
		private void OnGridMouseButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.SetAdornedComponent(null, null);
		} // end method

		/// <summary>
		/// Gives the temporary link layer to children that look up an IProvider of that type.
		/// </summary>
		TempLinkLayer IProvider<TempLinkLayer>.GetProvidedStuff()
		{
			return this.tempLinkLayer;
		}

		#endregion

		#region Content Updates

		/// <summary>
		/// Triggered when the flow gets updated
		/// </summary>
		internal event EventHandler ContentUpdated;

		/// <summary>
		/// Raised after any step property change and after each drag or click ends.
		/// </summary>
		private void OnContentUpdated()
		{
			if (this.ContentUpdated != null)
				this.ContentUpdated(this, EventArgs.Empty);
		}

		#endregion
	}
}
