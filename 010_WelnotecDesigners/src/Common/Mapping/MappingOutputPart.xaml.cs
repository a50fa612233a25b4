/*
 * Lets the user link output data to mapping categories by dragging between two trees: a data tree
 * of output data definitions and a mapping tree of categories, with a links view drawn between
 * them. Initialize must run before any drag, and Close unhooks every handler and disposes the
 * views. A mouse-down on either tree records the source node, hands the drag layer the nodes that
 * may be dropped on in the other tree, and captures the mouse. A mouse-up asks the drag layer for
 * the drop target, links the pair through LinkNodes, then clears the source field and releases
 * capture.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using Welnotec.Designers.Common.Mapping.Models;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Designers.Common.Mapping {
	public partial class MappingOutputPart : UserControl, IProvider<IMappingView> {

		/// <summary>
		/// Set by Initialize and cleared by Close, so it is null before initialization and after
		/// closing.
		/// </summary>
		private IMappingContext context;
		/// <summary>
		/// Written only as a side effect of the context builder's delegate in Initialize, when that
		/// delegate runs.
		/// </summary>
		private string contextId;
		/// <summary>
		/// Drag sources: each is non-null only between a mouse-down on its tree and the following
		/// mouse-up.
		/// </summary>
		private MappingCategoryNode mappingTreeDragNode;
		private IDataDefinitionNode dataTreeDragNode;

		public MappingOutputPart() {
			InitializeComponent();
			this.context = null;
			
			// Registered with handledEventsToo set to true, so the button events still arrive
			// after a tree node has marked them handled.
			mappingTree.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMappingTreeMouseDown), true);
			mappingTree.MouseMove += OnMappingTreeMouseMove;
			mappingTree.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMappingTreeMouseUp), true);

			dataTree.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnDataTreeMouseDown), true);
			dataTree.MouseMove += OnDataTreeMouseMove;
			dataTree.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnDataTreeMouseUp), true);

			// Attached at the layout root so mouse-downs anywhere in the control reach the links
			// view.
			LayoutRoot.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(linksView.OnMouseDown), true);
			linksView.ArrowDragStart += OnLinkArrowDragStart;
			LayoutRoot.MouseLeftButtonUp += linksView.OnMouseUp;
		}

		/// <summary>
		/// Throws ArgumentNullException on a null context; the trees get their root models here, so
		/// drags cannot work before this call.
		/// </summary>
		internal void Initialize(IMappingContext context) {
			if(context == null) throw new ArgumentNullException("context");
			this.context = context;

			this.dataTree.RootModelNode = new RootDataDefinitionNodeModel(this.context, DataDescriptionType.Output);
			// The delegate both stores the output mapping context id for the initial step in
			// contextId and returns it to the builder.
			var contextBuilder = new RemoteContextBuilder(() => contextId = this.context.GetOutputMappingContext(this.context.InitialStepId), false);
			this.mappingTree.RootModelNode = new MappingRootNode(null, contextBuilder, true);
			((MappingRootNode)this.mappingTree.RootModelNode).Model.ContextProviderCreated += OnMappingTreeContextProviderCreated;

			linksView.Initialize(this.context, dataTree, mappingTree, false);
		}

		/// <summary>
		/// Relays the mapping tree model's ContextProviderCreated to subscribers of this control.
		/// </summary>
		internal event Action<IContextProvider> ContextProviderCreated;

		private void OnMappingTreeContextProviderCreated(IContextProvider cp) {
			
			if(ContextProviderCreated != null)
				ContextProviderCreated(cp);
		}

		/// <summary>
		/// Does nothing until the mapping tree has a root with a provider; otherwise it ends the
		/// edit as Commit or Cancel.
		/// </summary>
		internal void EndEdit(bool commit) {
			var rootNode = mappingTree.RootModelNode as MappingRootNode;
			if(rootNode != null && rootNode.Model.Provider != null)
				rootNode.Model.Provider.EditComplete(commit ? EditCompleteType.Commit : EditCompleteType.Cancel);
		}

		void OnMappingTreeMouseDown(object sender, MouseButtonEventArgs args) {
			// The hit test can return null when no node is under the pointer;
			// StartMappingCategoryNodeDrag ignores that case.
			var node = ((UIElement)mappingTree).GetElementOfType<SilverNode>((GlobalPoint)args);

			StartMappingCategoryNodeDrag(node);
		}

		/// <summary>
		/// Maps a drag begun on a link arrow back to its tree node, so it follows the same path as
		/// a drag begun in the tree.
		/// </summary>
		void OnLinkArrowDragStart(MappingCategoryNode node, GlobalPoint point) {
			var silverNode = mappingTree.FindNode(n => n == node);
			StartMappingCategoryNodeDrag(silverNode);
		}

		/// <summary>
		/// Drop candidates are every linkable data-tree node, including collapsed ones. Inserting
		/// at index 0 reverses the visit order: root, then B, then A become the list B's, A's,
		/// root's order reversed, i.e. [A, B, root].
		/// </summary>
		private void StartMappingCategoryNodeDrag(SilverNode node) {
			if(node == null || !(node.NodeData is MappingCategoryNode)) return;
			mappingTreeDragNode = (MappingCategoryNode)node.NodeData;

			var nodes = new List<SilverNode>();
			var stack = new Stack<SilverNode>();
			stack.Push(dataTree.RootNode);
			while(stack.Count > 0) {
				var currentNode = stack.Pop();
				if(currentNode.NodeData is ISilverLinkableNode)
					nodes.Insert(0, currentNode);
				foreach(var child in currentNode.ChildNodes)
					stack.Push(child);
			}

			((MappingLinkDragLayer)draglayer).DragStart(node, nodes, true);
			// Capture keeps move and release events on the mapping tree while the pointer is over
			// the other columns.
			// A node that took the capture keeps it (Silverlight refused a second capture; WPF grants it).
			if (Mouse.Captured == null)
				mappingTree.CaptureMouse();
		}

		/// <summary>
		/// Moves that the drag layer does not treat as a drag go to the links view instead.
		/// </summary>
		void OnMappingTreeMouseMove(object sender, MouseEventArgs args) {
			var drag = ((MappingLinkDragLayer)draglayer).DragProgress((GlobalPoint)args);

			if(!drag)
				this.linksView.OnMouseMove(sender, args);
		}

		/// <summary>
		/// Only a data definition node is a valid drop target here; the field is cleared and
		/// capture released on every release, linked or not.
		/// </summary>
		void OnMappingTreeMouseUp(object sender, MouseButtonEventArgs args) {
			var node = ((MappingLinkDragLayer)draglayer).DragEnd() as IDataDefinitionNode;
			if(mappingTreeDragNode != null && node != null) {
				LinkNodes(mappingTreeDragNode, node);
			}

			mappingTreeDragNode = null;
			mappingTree.ReleaseMouseCapture();
		}
		/// <summary>
		/// Unlike the mapping-tree drag, candidates are limited to what is shown: a collapsed node
		/// is skipped with its subtree, and a node that is not expanded can be a target but its
		/// children are not visited.
		/// </summary>
		void OnDataTreeMouseDown(object sender, MouseButtonEventArgs args) {
			var node = ((UIElement)dataTree).GetElementOfType<SilverNode>((GlobalPoint)args);
			if(node == null || !(node.NodeData is IDataDefinitionNode)) return;
			this.dataTreeDragNode = (IDataDefinitionNode)node.NodeData;

			var nodes = new List<SilverNode>();
			var stack = new Stack<SilverNode>();
			stack.Push(mappingTree.RootNode);
			while(stack.Count > 0) {
				var currentNode = stack.Pop();

				// skip collapsed nodes
				if(currentNode.Visibility == Visibility.Collapsed)
					continue;

				if(currentNode.NodeData is ISilverLinkableNode)
					nodes.Insert(0, currentNode);

				if(!currentNode.Expanded) 
					continue;

				foreach(var child in currentNode.ChildNodes)
					stack.Push(child);
			}
			
			((MappingLinkDragLayer)draglayer).DragStart(node, nodes, false);
			// A node that took the capture keeps it (Silverlight refused a second capture; WPF grants it).
			if (Mouse.Captured == null)
				((UIElement)dataTree).CaptureMouse();
		}

		/// <summary>
		/// Unlike the mapping tree, moves here are never passed on to the links view.
		/// </summary>
		void OnDataTreeMouseMove(object sender, MouseEventArgs args) {
			((MappingLinkDragLayer)draglayer).DragProgress((GlobalPoint)args);
		}

		void OnDataTreeMouseUp(object sender, MouseButtonEventArgs args) {
			var node = ((MappingLinkDragLayer)draglayer).DragEnd() as MappingCategoryNode;
			if(this.dataTreeDragNode != null && node != null) {
				// The argument order matches the other direction: the mapping node always receives
				// the data node's path.
				LinkNodes(node, dataTreeDragNode);
			}

			this.dataTreeDragNode = null;
			dataTree.ReleaseMouseCapture();
		}

		/// <summary>
		/// The link lives on the mapping node as the data node's path plus its data.
		/// </summary>
		void LinkNodes(MappingCategoryNode mappingNode, IDataDefinitionNode dataNode) {
			mappingNode.SetDataPath(dataNode.DataPath, dataNode.Data);
		}

		/// <summary>
		/// Exposes the links view to callers that ask this control for an IMappingView.
		/// </summary>
		IMappingView IProvider<IMappingView>.GetProvidedStuff() {
			return linksView;
		}

		/// <summary>
		/// RemoveHandler with fresh delegates works because delegates compare equal by target and
		/// method. After the disposals the control cannot be used again.
		/// </summary>
		internal void Close() {
			mappingTree.RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMappingTreeMouseDown));
			mappingTree.MouseMove -= OnMappingTreeMouseMove;
			mappingTree.RemoveHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMappingTreeMouseUp));

			dataTree.RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnDataTreeMouseDown));
			dataTree.MouseMove -= OnDataTreeMouseMove;
			dataTree.RemoveHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnDataTreeMouseUp));

			LayoutRoot.RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(linksView.OnMouseDown));
			linksView.ArrowDragStart -= OnLinkArrowDragStart;
			LayoutRoot.MouseLeftButtonUp -= linksView.OnMouseUp;

			var rootNode = mappingTree.RootModelNode as MappingRootNode;
			if(mappingTree != null && rootNode != null) {
				rootNode.Model.ContextProviderCreated -= OnMappingTreeContextProviderCreated;
			}

			linksView.Dispose();
			mappingTree.Dispose();
			dataTree.Dispose();
			this.context = null;
		}
	}
}
