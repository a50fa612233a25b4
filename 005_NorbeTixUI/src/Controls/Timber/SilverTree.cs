using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Tree;

namespace NorbeTix.UI.Controls.Timber
{
	/// <summary>
	/// Shows a tree of node models (RootModelNode) as SilverNode views in a scroll viewer. It
	/// tracks the selection (one node, or several with a multiple selection mode), and raises the
	/// node click, double click and drag events its nodes report.
	/// </summary>
	public class SilverTree : ContentControl, IDisposable
	{
		private readonly ScrollViewer scrollViewer;
		private readonly StackPanel host;
		private readonly List<SilverNode> selectedNodes = new List<SilverNode>();
		private ISilverNodeModel rootModelNode;
		private SilverNode rootNode;
		private bool dragging;

		public SilverTree()
		{
			this.SelectionMode = SilverTreeSelectionMode.Single;
			this.EnableLines = true;
			this.RootNodeStyleKey = "SilverTreeRootNode";
			this.DefaultNodeStyleKey = "SilverTreeNode";
			this.DefaultLeafNodeStyleKey = "SilverTreeLeafNode";
			this.host = new StackPanel();
			this.scrollViewer = new ScrollViewer
			{
				Content = this.host,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
				VerticalScrollBarVisibility = ScrollBarVisibility.Auto
			};
			this.Content = this.scrollViewer;
			this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
			this.VerticalContentAlignment = VerticalAlignment.Stretch;
			ThemeManager.SetStyleKey(this, "SilverTree");
		}

		#region Settings

		public SilverTreeSelectionMode SelectionMode { get; set; }

		/// <summary>
		/// Open every node as soon as it is made.
		/// </summary>
		public bool AutoExpandNewNodes { get; set; }

		public bool EnableLines { get; set; }

		public string RootNodeStyleKey { get; set; }

		public string DefaultNodeStyleKey { get; set; }

		public string DefaultLeafNodeStyleKey { get; set; }

		#endregion

		#region Nodes

		/// <summary>
		/// The model of the root node; setting it rebuilds the tree and clears the selection.
		/// </summary>
		public ISilverNodeModel RootModelNode
		{
			get { return this.rootModelNode; }
			set
			{
				this.ClearSelection(false);
				this.rootModelNode = value;
				if (this.rootNode != null) this.rootNode.Dispose();
				this.host.Children.Clear();
				this.rootNode = value == null ? null : new SilverNode(value, this);
				if (this.rootNode != null)
				{
					this.host.Children.Add(this.rootNode);
					this.rootNode.Expanded = true;
				}
			}
		}

		/// <summary>
		/// The view of the root model node.
		/// </summary>
		public SilverNode RootNode
		{
			get { return this.rootNode; }
		}

		/// <summary>
		/// Every node view made so far, root first, depth first.
		/// </summary>
		public IEnumerable<SilverNode> AllNodes
		{
			get
			{
				if (this.rootNode == null)
					yield break;
				Stack<SilverNode> pending = new Stack<SilverNode>();
				pending.Push(this.rootNode);
				while (pending.Count > 0)
				{
					SilverNode node = pending.Pop();
					yield return node;
					SilverNode[] children = node.ChildNodes;
					for (int i = children.Length - 1; i >= 0; i--)
						pending.Push(children[i]);
				}
			}
		}

		/// <summary>
		/// The first node view made so far whose model matches.
		/// </summary>
		public SilverNode FindNode(Predicate<ISilverNodeModel> match)
		{
			return this.AllNodes.FirstOrDefault(n => match(n.NodeData as ISilverNodeModel));
		}

		public void ExpandAll()
		{
			// Opening a node makes its children, which are then opened in turn.
			SilverNode[] made;
			int count = -1;
			do
			{
				made = this.AllNodes.ToArray();
				foreach (SilverNode node in made)
					node.Expanded = true;
				if (made.Length == count)
					break;
				count = made.Length;
			} while (true);
		}

		public void CollapseAll()
		{
			foreach (SilverNode node in this.AllNodes.Where(n => n != this.rootNode))
				node.Expanded = false;
		}

		/// <summary>
		/// Scrolls so that the node is visible.
		/// </summary>
		public void ScrollNodeIntoView(SilverNode node)
		{
			if (node == null)
				return;
			this.scrollViewer.UpdateLayout();
			this.scrollViewer.ScrollToElement(node);
		}

		/// <summary>
		/// How far right of a node its context menu opens: the node's right edge within the
		/// visible tree width.
		/// </summary>
		public double GetNodeRightOffsetForContextMenu(SilverNode node)
		{
			if (node == null)
				return 0;
			Point topLeft = GlobalPoint.Transform(node, this, new Point(0, 0));
			double visibleRight = this.ActualWidth - topLeft.X;
			return Math.Min(0, visibleRight - node.ActualWidth);
		}

		/// <summary>
		/// Drops the nodes, so the tree no longer holds (or listens to) the node models.
		/// </summary>
		public void Dispose()
		{
			this.RootModelNode = null;
		}

		#endregion

		#region Selection

		/// <summary>
		/// The selected node (the last one selected in a multiple selection); setting null clears
		/// the selection.
		/// </summary>
		public SilverNode SelectedNode
		{
			get { return this.selectedNodes.Count == 0 ? null : this.selectedNodes[this.selectedNodes.Count - 1]; }
			set
			{
				if (value == null)
					this.ClearSelection(true);
				else
					this.SelectNode(value);
			}
		}

		public SilverNode[] SelectedNodes
		{
			get { return this.selectedNodes.ToArray(); }
		}

		public event SilverTreeNodeEventHandler SelectedNodeChanged;
		public event SilverTreeNodeEventHandler NodeClicked;
		public event SilverTreeDoubleClickEventHandler DoubleClicked;
		public event SilverTreeNodeEventHandler TreeNodeAdded;
		public event SilverTreeNodeEventHandler TreeNodeRemoved;
		public event SilverTreeDragEventHandler DragStart;
		public event SilverTreeDragEventHandler DragMove;
		public event SilverTreeDragEventHandler DragEnd;

		internal void SelectNode(SilverNode node)
		{
			if (node == null || this.SelectionMode == SilverTreeSelectionMode.None || !node.IsSelectable)
				return;
			if (this.selectedNodes.Contains(node))
				return;
			if (this.SelectionMode == SilverTreeSelectionMode.Single)
			{
				foreach (SilverNode old in this.selectedNodes.ToArray())
					old.UnselectNode();
				this.selectedNodes.Clear();
			}
			this.selectedNodes.Add(node);
			node.Selected = true;
			this.RaiseSelectedNodeChanged(node);
		}

		internal void UnselectNode(SilverNode node)
		{
			if (node == null || !this.selectedNodes.Remove(node))
				return;
			node.UnselectNode();
			this.RaiseSelectedNodeChanged(this.SelectedNode);
		}

		private void ClearSelection(bool notify)
		{
			if (this.selectedNodes.Count == 0)
				return;
			foreach (SilverNode old in this.selectedNodes.ToArray())
				old.UnselectNode();
			this.selectedNodes.Clear();
			if (notify)
				this.RaiseSelectedNodeChanged(null);
		}

		private void RaiseSelectedNodeChanged(SilverNode node)
		{
			if (this.SelectedNodeChanged != null)
				this.SelectedNodeChanged(this, new SilverTreeNodeEventArgs(this, node));
		}

		#endregion

		#region Node notifications

		private DateTime lastClick = DateTime.MinValue;
		private SilverNode lastClickedNode;

		/// <summary>
		/// A click on a node; a second click on it within half a second is a double click.
		/// </summary>
		internal void OnNodeClicked(SilverNode node)
		{
			if (this.NodeClicked != null)
				this.NodeClicked(this, new SilverTreeNodeEventArgs(this, node));

			DateTime now = DateTime.Now;
			if (node == this.lastClickedNode && (now - this.lastClick).TotalMilliseconds < 500)
			{
				this.lastClickedNode = null;
				SilverTreeDoubleClickEventArgs args = new SilverTreeDoubleClickEventArgs { Tree = this, Node = node };
				if (this.DoubleClicked != null)
					this.DoubleClicked(this, args);
				if (!args.PreventDefaultBehaviour && !node.IsLeaf)
					node.Expanded = !node.Expanded;
				return;
			}
			this.lastClickedNode = node;
			this.lastClick = now;
		}

		/// <summary>
		/// A node is dragged: the first move starts the drag (DragStart), every move is reported
		/// (DragMove).
		/// </summary>
		internal void NodeDrag(SilverNode node, Point start, Point current)
		{
			if (!this.dragging)
			{
				this.dragging = true;
				if (this.DragStart != null)
					this.DragStart(this, this.DragArgs(node, start, current));
			}
			if (this.DragMove != null)
				this.DragMove(this, this.DragArgs(node, start, current));
		}

		internal void NodeDragEnd(SilverNode node, Point start, Point current)
		{
			if (!this.dragging)
				return;
			this.dragging = false;
			if (this.DragEnd != null)
				this.DragEnd(this, this.DragArgs(node, start, current));
		}

		private SilverTreeDragEventArgs DragArgs(SilverNode node, Point start, Point current)
		{
			return new SilverTreeDragEventArgs
			{
				Tree = this,
				Node = node,
				StartLocation = GlobalPoint.Transform(node, this, start),
				CurrentLocation = GlobalPoint.Transform(node, this, current)
			};
		}

		internal void OnTreeNodeAdded(SilverNode node)
		{
			if (this.TreeNodeAdded != null)
				this.TreeNodeAdded(this, new SilverTreeNodeEventArgs(this, node));
		}

		internal void OnTreeNodeRemoved(SilverNode node)
		{
			if (this.TreeNodeRemoved != null)
				this.TreeNodeRemoved(this, new SilverTreeNodeEventArgs(this, node));
		}

		#endregion
	}
}
