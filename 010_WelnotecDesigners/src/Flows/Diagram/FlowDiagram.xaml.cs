/*
 * Draws a read-only flow diagram for debugging and highlights steps as the run reports progress.
 * Initialize fetches the step and link data through a short edit session off the UI thread, then
 * builds the components and links on the UI thread. Step-marking calls such as OnStepRun and
 * OnStepRan are queued as actions. That queue is only drained once flowLoaded is true, so marks
 * that arrive before or during loading are kept and applied after the diagram is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Logging;

using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Flow.Service.Debugging;
using DecisionsFramework.SL;


namespace Welnotec.Designers.Flows.Diagram
{
	public partial class FlowDiagram : ContentControl, IFlowComponentHolder, IAdornerLayerProvider
	{
		private string flowId;

		/// <summary>
		/// This is reset by each Initialize call and set again only at the end of a successful UI
		/// build. Until then, queued marking actions wait.
		/// </summary>
		private bool flowLoaded = false;
		/// <summary>
		/// Marking actions are kept in arrival order, so marks replay in the same sequence the
		/// debugger reported them.
		/// </summary>
		private Queue<Action> actionQueue = new Queue<Action>();

		public FlowDiagram()
		{
			this.InitializeComponent();
		}

		internal void Initialize(string flowId)
		{
			if (flowId == null) throw new ArgumentNullException("flowId");

			this.flowId = flowId;
			this.flowLoaded = false;

			// go to non-UI thread
			if (SilverDispatcher.IsOnUIThread)
			{
				// When called on the UI thread, the method hands itself to a separate thread,
				// which then takes the else branch below.
				SilverDispatcher.StartThread<string>(Initialize, flowId);
			}
			else // non-UI thread
			{
				try
				{
					// The edit session exists only to read display data. The finally block cancels
					// it whether or not the reads succeed.
					FlowEditServiceClient client = new FlowEditServiceClient();
					// start flow editing session
					string _flowSessionId = client.OpenFlowForEditing(SilverServices.Context, flowId).FlowSessionId;

					try
					{
						// get steps and links data
						StepDisplayData[] componentData = client.GetStepDisplayData(SilverServices.Context, _flowSessionId);
						StepConnectionData[] linkData = client.GetStepConnectionData(SilverServices.Context, _flowSessionId);

						// render flow -- go to UI thread and build the UI
						SilverDispatcher.Send<string, StepDisplayData[], StepConnectionData[]>(Initialize, _flowSessionId, componentData, linkData);
					}
					finally
					{
						client.CancelFlowEdit(SilverServices.Context, _flowSessionId);
					}
				}
				catch (Exception ex)
				{
					// Any failure while opening, reading or cancelling is logged and shown as a
					// popup. The diagram is not built, and flowLoaded stays false.
					ex.LogFatal();
					// Shown on the UI thread; the load runs on a worker thread.
					SilverDispatcher.Send(() => new SilverErrorPopup()
					{
						HasCloseButton = true,
						Title = "Flow",
						Description = "Error occured while editing Flow",
						Content = String.Format("{0}\n{1}", ex.Message, ex.StackTrace)
					}.Show());
				}
			}
		}
		/// <summary>
		/// Rebuilds the whole diagram, so calling it again replaces the earlier components and
		/// links instead of adding to them. Null or empty arrays simply produce no elements.
		/// </summary>
		private void Initialize(
			string flowSessionId,
			StepDisplayData[] componentData,
			StepConnectionData[] linkData)
		{
			// need to switch to UI thread if not there already
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send<string, StepDisplayData[], StepConnectionData[]>(Initialize, flowSessionId, componentData, linkData);
				return;
			}
			// here we are in UI thread

			// init UI
			this.flowComponentHolder.Children.Clear();
			this.flowLinkHolder.Children.Clear();

			// These track the smallest coordinate across step positions and link waypoints, so the
			// drawing can be shifted to start at the origin.
			double minX = double.MaxValue, minY = double.MaxValue;

			// create components and add them to UI
			if (componentData != null && componentData.Length > 0)
			{
				foreach (StepDisplayData stepData in componentData)
				{
					FlowComponent fc = new FlowDiagramComponent(flowSessionId, stepData);
					this.flowComponentHolder.Children.Add(fc);

					minX = Math.Min(minX, stepData.X);
					minY = Math.Min(minY, stepData.Y);
				}
			}

			// create the links and add them to UI
			if (linkData != null && linkData.Length > 0)
			{
				foreach (StepConnectionData connectionData in linkData)
				{
					FlowComponentLink flowComponentLink = new FlowComponentLink("DebuggerArrow_FlowComponentLink", flowSessionId, connectionData);
					this.flowLinkHolder.AddLink(flowComponentLink);

					StepConnectionWaypointData[] waypoints = connectionData.Waypoints ?? new StepConnectionWaypointData[0];
					foreach (StepConnectionWaypointData w in waypoints)
					{
						minX = Math.Min(minX, w.X);
						minY = Math.Min(minY, w.Y);
					}
				}
			}

			// Both layers get the same shift so that links stay aligned with their steps. For
			// example, a step at (200,150) and a waypoint at (120,300) give a minimum of
			// (120,150), so everything moves by (-120,-150).
			this.flowLinkHolder.RenderTransform = new TranslateTransform() { X = -minX, Y = -minY };
			this.flowComponentHolder.RenderTransform = new TranslateTransform() { X = -minX, Y = -minY };

			// mark flow loaded and process the queue of GUI tasks
			this.flowLoaded = true;
			ProcessActionQueue();
		}

		public FlowComponent[] GetComponents()
		{
			// Only children that are FlowComponent are returned, so any other elements in the
			// holder are skipped.
			return this.flowComponentHolder.Children.Where(ui => ui is FlowComponent).Cast<FlowComponent>().ToArray();
		}
		public FlowComponent GetComponentById(string componentId)
		{
			// This returns null when no component has the given step id. The mark methods check
			// for that null and do nothing.
			return (GetComponents() ?? new FlowComponent[0]).FirstOrDefault(fc => fc.FlowStepId == componentId);
		}
		public FlowComponentLink[] GetComponentLinks()
		{
			return this.flowLinkHolder.Children.Where(ui => ui is FlowComponentLink).Cast<FlowComponentLink>().ToArray();
		}
		public FlowComponentLink[] GetLinksForComponent(string componentId, FlowComponentLinkDirection direction)
		{
			// The direction is a flag set: Inbound combined with Outbound matches links both into
			// and out of the step.
			bool inbound = (direction & FlowComponentLinkDirection.Inbound) == FlowComponentLinkDirection.Inbound;
			bool outbound = (direction & FlowComponentLinkDirection.Outbound) == FlowComponentLinkDirection.Outbound;

			return this.GetComponentLinks()
				.Where(link => (inbound && link.ConnectionToStepId == componentId) || (outbound && link.ConnectionFromStepId == componentId))
				.ToArray();
		}

		// IInteractionManager ================================
		
		public void HideAdorners()
		{
		}
		public void ShowAdorners()
		{
		}

		// steps marking ====================

		internal void OnStepRun(string stepId)
		{
			// Queued rather than run directly, so a step that starts while the diagram is still
			// loading is highlighted once it has loaded.
			actionQueue.Enqueue(() =>
				{
					MarkStepAsRunning(stepId);
				});
			ProcessActionQueue();
		}
		internal void OnStepRan(string stepId, string[] paths)
		{
			// Each path gets its own action, and each lambda captures that iteration's path.
			foreach (string path in paths)
			{
				actionQueue.Enqueue(() => 
					{
						MarkStepAsDone(stepId, path);
					});
			}
			ProcessActionQueue();
		}
		internal void UnMarkSteps()
		{
			foreach (FlowComponent fc in GetComponents())
			{
				if (fc is FlowDiagramComponent)
				{
					MarkStepAsNormal((FlowDiagramComponent)fc);
				}
			}
		}

		// internal ====================================

		private void ProcessActionQueue()
		{
			// Returning here leaves the actions queued, so a later call made after loading will
			// run them.
			if (!this.flowLoaded)
				return;
			while (actionQueue.Count > 0)
			{
				actionQueue.Dequeue()();
			}
		}
		/// <summary>
		/// Clears both debug flags, restores the normal look, and deselects every outbound arrow
		/// from the step.
		/// </summary>
		private void MarkStepAsNormal(FlowDiagramComponent step)
		{
			if (step == null) return;
			step.IsDebugDone = false;
			step.IsDebugCurrent = false;
			step.IsDebugNormal = true;

			foreach (FlowComponentLink link in GetLinksForComponent(step.FlowStepId, FlowComponentLinkDirection.Outbound))
			{
				if (link == null) continue;
				link.Arrow.Selected = false;
			}
		}
		private void MarkStepAsRunning(string stepId)
		{
			FlowDiagramComponent step = GetComponentById(stepId) as FlowDiagramComponent;
			if (step == null) return;
			step.IsDebugCurrent = true;
		}
		private void MarkStepAsDone(string stepId, string outcomePath)
		{
			FlowDiagramComponent step = GetComponentById(stepId) as FlowDiagramComponent;
			if (step == null) return;
			step.IsDebugDone = true;

			// Of the step's outbound links, the first one whose source path equals the outcome
			// path is selected. If none matches, the step is still marked done, but no arrow is
			// lit.
			var link = GetLinksForComponent(stepId, FlowComponentLinkDirection.Outbound).FirstOrDefault(l => l.ConnectionFromStepPath == outcomePath);
			if (link == null) return;
			link.Arrow.Selected = true;
		}

		// IAdornerLayerProvider members =============

		internal string FlowId { get { return this.flowId; } }
		internal bool FlowLoaded { get { return flowLoaded; } }

		public T CreateAdornerLayer<T>(string id) where T : FrameworkElement, IAdornerLayer, new()
		{
			return null;
		}
		public IAdornerLayer GetAdornerLayer(string id)
		{
			// Only the "stepActionsLayer" id resolves to a layer. Every other id returns null.
			if (id == "stepActionsLayer")
				return this.flowAdorners;
			else
				return null;
		}
	}
}
