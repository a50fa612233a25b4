using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using DecisionsFramework.Utilities;
using Welnotec.Designers.Common;
using Welnotec.Designers.Flows.QuickAdd;

namespace Welnotec.Designers.Flows.Adorners
{
	/// <summary>
	/// Adorner manager of a selected step. At each of the step's ports it shows the output paths
	/// that no link leaves yet (loose ends); dragging a loose end onto another step's port links
	/// the two, and its quick add button opens quick add on that path. A resize handle hands over
	/// to the "Resize" manager, and when the designer shows its selection layer the step's
	/// selection view (paths, properties and editors) is shown beside it.
	/// </summary>
	public sealed class ConnectAdorner : MenuAdornerManagerBase
	{
		private FlowComponent component;
		private readonly List<Tuple<FlowComponentPort, LoosePathContainer>> containers = new List<Tuple<FlowComponentPort, LoosePathContainer>>();
		private Resizer resizer;
		private ConnectAdornerSelectionView selectionView;
		private bool pathsForced;

		public override void Initialize(ISelectableObject selectable, IAdornerLayer layer, FlowDesignerContent designer, GlobalPoint selectionPoint)
		{
			FlowComponent comp = selectable as FlowComponent;
			if (comp == null)
				throw new ArgumentException("Invalid component used for this adorner manager.", "selectable");

			base.Initialize(selectable, layer, designer, selectionPoint);
			this.component = comp;
			this.component.PropertyChanged += this.OnComponentPropertyChanged;

			this.resizer = new Resizer(comp);
			this.resizer.Click += this.OnResizerClick;

			FlowDesigner flowDesigner = designer.GetProvidedStuff<FlowDesigner>();
			if (flowDesigner != null && flowDesigner.AutoShowLayer)
				this.ShowSelectionView();

			this.RefreshAdorners();
		}

		public override void CleanUp()
		{
			base.CleanUp();
			if (this.component != null) this.component.PropertyChanged -= this.OnComponentPropertyChanged;
			this.RemoveContainers();
			if (this.resizer != null)
			{
				this.resizer.Click -= this.OnResizerClick;
				this.adornerLayer.RemoveAdorner(this.resizer);
				this.resizer = null;
			}
			this.CloseSelectionView();
		}

		private void OnComponentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "DisplayData" || e.PropertyName == "Size") this.RefreshAdorners();
		}

		/// <summary>One container of loose ends per port with an outbound side, placed on that port.</summary>
		public override void RefreshAdorners()
		{
			if (this.adornerLayer == null || this.component == null) return;
			this.RemoveContainers();
			foreach (FlowComponentPort port in this.component.ConnectionPoints.Where(p => p != null && p.AllowOutbound))
			{
				bool hasConnections;
				string[] looseEnds = this.designer.GetLooseEnds(this.component, port.Id, out hasConnections);
				if (looseEnds.Length == 0) continue;

				LoosePathContainer container = new LoosePathContainer(looseEnds, port.HorizontalAlignment, port.VerticalAlignment,
					port.VerticalAlignment == VerticalAlignment.Top, port.VerticalAlignment == VerticalAlignment.Bottom,
					port.HorizontalAlignment != HorizontalAlignment.Center, port.HorizontalAlignment == HorizontalAlignment.Right,
					this.component, hasConnections);
				container.Visibility = this.pathsForced || this.selectionView == null ? Visibility.Visible : Visibility.Collapsed;
				FlowComponentPort fromPort = port;
				container.NewConnectionStart += (s, a) => this.OnNewConnectionStart();
				container.NewConnectionProgress += (s, a) => this.OnNewConnectionProgress(a);
				container.NewConnectionEnd += (s, a) => this.OnNewConnectionEnd(s as LoosePath, fromPort, a);
				container.ConnectionQuickAddClick += (s, a) => this.OnQuickAddClick(s as LoosePath, fromPort);
				this.adornerLayer.AddAdorner(this.component, container, port.PositionX, port.PositionY);
				this.containers.Add(Tuple.Create(port, container));
			}
			this.adornerLayer.EnsureAdorner(this.component, this.resizer, 1.0, 1.0);
			this.adornerLayer.SetAdornerOffsets(this.resizer, -9.0, -9.0, 17.0, 17.0);
		}

		private void RemoveContainers()
		{
			foreach (var pair in this.containers)
				this.adornerLayer.RemoveAdorner(pair.Item2);
			this.containers.Clear();
		}

		#region New connections

		/// <summary>Every other step's inbound ports are offered as targets.</summary>
		private void OnNewConnectionStart()
		{
			this.designer.TempLinkLayer.Initialize(string.Empty, this.designer.GetComponents().Where(c => c.FlowStepId != this.component.FlowStepId), TempLinkLayerDirection.Inbound);
		}

		private void OnNewConnectionProgress(ResizeHandleEventArgs args)
		{
			this.designer.TempLinkLayer.ShowTempLink(args.InitialPosition, args.CurrentPosition);
			this.designer.TempLinkLayer.HighlightAtPoint(args.CurrentPosition);
		}

		/// <summary>A drop on a highlighted port links the path to it; a drop anywhere else opens quick add there.</summary>
		private void OnNewConnectionEnd(LoosePath path, FlowComponentPort fromPort, ResizeHandleEventArgs args)
		{
			TempLinkLayer tempLinkLayer = this.designer.TempLinkLayer;
			tempLinkLayer.HighlightAtPoint(args.CurrentPosition);
			Storage<FlowComponent, int> target = tempLinkLayer.GetHighlightedPort();
			tempLinkLayer.Clear();
			if (path == null) return;

			if (target != null && target.First != null)
				this.designer.AddFlowComponentLink(this.component, fromPort.Id, path.Label, target.First, target.Second);
			else
				this.OpenQuickAdd(path.Label, fromPort.Id, args.CurrentPosition, new FlowQuickAddFirstPage());
		}

		private void OnQuickAddClick(LoosePath path, FlowComponentPort fromPort)
		{
			if (path == null) return;
			this.OpenQuickAdd(path.Label, fromPort.Id, new GlobalPoint(this.designer, new Point(this.component.DisplayData.X + 200, this.component.DisplayData.Y)), new FlowQuickAddFirstPage());
		}

		/// <summary>
		/// Opens quick add as if a connection had been dragged from the given path to the given
		/// point, starting on the given page (the first page when none is given).
		/// </summary>
		public void FakeQuickAddConnection(string pathName, GlobalPoint target, IQuickAddStep firstPage)
		{
			FlowComponentPort port = this.component.ConnectionPoints.FirstOrDefault(p => p != null && p.AllowOutbound);
			this.OpenQuickAdd(pathName, port == null ? 0 : port.Id, target, firstPage ?? new FlowQuickAddFirstPage());
		}

		private void OpenQuickAdd(string pathName, int fromPort, GlobalPoint target, IQuickAddStep firstPage)
		{
			FlowDesigner flowDesigner = this.designer.GetProvidedStuff<FlowDesigner>();
			if (flowDesigner == null) return;
			this.CloseSelectionView();
			FlowQuickAddContext context = new FlowQuickAddContext(this.designer, target, this.component.FlowStepId, pathName, fromPort, firstPage);
			context.Host = QuickAddHost.ShowQuickAddHost(context, flowDesigner, target);
		}

		#endregion

		#region Selection view and hints

		private void ShowSelectionView()
		{
			this.selectionView = new ConnectAdornerSelectionView(this, this.component);
			this.adornerLayer.AddAdorner(this.component, this.selectionView, 1.0, 0.0);
		}

		/// <summary>Closes the step's selection view; the loose ends show instead.</summary>
		public void CloseSelectionView()
		{
			if (this.selectionView == null) return;
			this.adornerLayer.RemoveAdorner(this.selectionView);
			this.selectionView.Dispose();
			this.selectionView = null;
			foreach (var pair in this.containers) pair.Item2.Visibility = Visibility.Visible;
		}

		/// <summary>Keeps the loose ends shown (for a hint pointing at them) and returns the first container.</summary>
		public FrameworkElement ForcePathsVisibility()
		{
			this.pathsForced = true;
			foreach (var pair in this.containers) pair.Item2.Visibility = Visibility.Visible;
			return this.containers.Select(p => p.Item2).FirstOrDefault();
		}

		public void UnforcePathsVisibility()
		{
			this.pathsForced = false;
			if (this.selectionView != null)
				foreach (var pair in this.containers) pair.Item2.Visibility = Visibility.Collapsed;
		}

		#endregion

		private void OnResizerClick(object sender, EventArgs e)
		{
			this.RequestNextManager((GlobalPoint)null);
		}

		/// <summary>The resize handle hands over to the "Resize" manager.</summary>
		protected override void RequestNextManager(GlobalPoint selectionPoint)
		{
			this.RequestNextManager(FlowComponentAdornerManagerFactory.RESIZE_ID, selectionPoint);
		}
	}
}
