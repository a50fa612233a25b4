/*
 * Hosts a data tree of input data definitions and a mapping tree, with a link view and a drag
 * layer between them, and lets the user link a mapping category node to a data definition node by
 * dragging from either tree onto the other. Initialize builds both trees' root models and wires
 * the link view, and Close detaches the handlers and disposes the trees and link view. A press in
 * either tree records the dragged node, collects the linkable nodes of the other tree as drop ends
 * and captures the mouse. On release the drag layer reports the node under the pointer, and if
 * both ends are present the data node's path is stored on the mapping node.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Controls.Timber;
using Welnotec.Designers.Common.Mapping.Models;
using DecisionsFramework.Utilities.Data;
using System.Collections.Generic;

namespace Welnotec.Designers.Common.Mapping
{
    public partial class MappingInputPart : UserControl, IProvider<IMappingView>
    {
        #region Fields

        /// <summary>
        /// Set by Initialize and cleared by Close; the builder lambda created in Initialize reads
        /// it each time it runs.
        /// </summary>
        private IMappingContext context;
        /// <summary>
        /// Assigned as a side effect of the builder lambda in Initialize, which also returns the
        /// same id.
        /// </summary>
        private string contextId;
        /// <summary>
        /// Source of a drag that began in the mapping tree; set in StartMappingCategoryNodeDrag and
        /// reset to null on every mapping-tree mouse up.
        /// </summary>
        private MappingCategoryNode mappingTreeDragNode;
        /// <summary>
        /// Source of a drag that began in the data tree; set on a data-tree press and reset to null
        /// on every data-tree mouse up.
        /// </summary>
        private IDataDefinitionNode dataTreeDragNode;

        #endregion

        #region Constructor
        public MappingInputPart()
        {
            InitializeComponent();

            // This is set in the initialize method, this is just to be safe.
            this.context = null;

            // Register everything that cares about the connectors

            mappingTree.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnMappingTreeMouseDown), handledEventsToo: true);
            // The button handlers use AddHandler with handledEventsToo, so they still fire when a
            // node inside the tree has already marked the press or release handled.
            mappingTree.MouseMove += this.OnMappingTreeMouseMove;
            mappingTree.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnMappingTreeMouseUp), handledEventsToo: true);

            dataTree.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnDataTreeMouseDown), handledEventsToo: true);
            dataTree.MouseMove += this.OnDataTreeMouseMove;
            dataTree.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnDataTreeMouseUp), handledEventsToo: true);

            // The link view's press and release handlers sit on the layout root, so clicks
            // anywhere in the part reach it; ArrowDragStart lets an arrow the link view has
            // already drawn start a new drag from its mapping node.
            LayoutRoot.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(linksView.OnMouseDown), handledEventsToo: true);
            linksView.ArrowDragStart += this.OnLinkArrowDragStart;
            LayoutRoot.MouseLeftButtonUp += linksView.OnMouseUp;
        }

        #endregion

        #region Initialize
        /// <summary>
        /// Throws ArgumentNullException on a null context. The mapping tree root gets its context
        /// through RemoteContextBuilder, whose lambda asks the context for the input mapping
        /// context of the initial step and keeps the returned id in contextId.
        /// </summary>
        internal void Initialize(IMappingContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            this.context = context;
            dataTree.RootModelNode = new RootDataDefinitionNodeModel(context, DataDescriptionType.Input);

            RemoteContextBuilder builder = new RemoteContextBuilder(() => { return this.contextId = this.context.GetInputMappingContext(this.context.InitialStepId); }, isOrdered: false);

            // This subscription is removed again in Close.
            mappingTree.RootModelNode = new MappingRootNode(null, builder, isOrdered: false);
            ((MappingRootNode)mappingTree.RootModelNode).Model.ContextProviderCreated += this.OnMappingTreeContextProviderCreated;

            // dataTreeOnLeft is passed as true here, unlike the output part; the link view
            // decides arrow direction from it, so change both sides together.
            linksView.Initialize(context, dataTree, mappingTree, dataTreeOnLeft: true);
        }

        #endregion

        #region Events

        /// <summary>
        /// Forwards the mapping tree model's ContextProviderCreated to subscribers of this part;
        /// with no subscribers the call does nothing.
        /// </summary>
        internal event Action<IContextProvider> ContextProviderCreated;

        private void OnMappingTreeContextProviderCreated(IContextProvider cp)
        {
            if (ContextProviderCreated != null)
                ContextProviderCreated(cp);
        }

        #endregion

        #region EndEdit
        /// <summary>
        /// Passes Saved when commit is true and Cancel otherwise to the mapping tree model's
        /// provider; it casts the root model, so it relies on the MappingRootNode set by
        /// Initialize.
        /// </summary>
        internal void EndEdit(bool commit)
        {
            ((MappingRootNode)mappingTree.RootModelNode).Model.Provider.EditComplete(commit ? EditCompleteType.Saved : EditCompleteType.Cancel);
        }

        #endregion

        #region Drag management

        /// <summary>
        /// A direct press and an arrow drag from the link view both go through
        /// StartMappingCategoryNodeDrag, which ignores a null node when the press misses every
        /// node.
        /// </summary>
        private void OnMappingTreeMouseDown(object sender, MouseButtonEventArgs args)
        {
            SilverNode node = mappingTree.GetElementOfType<SilverNode>(args);
            StartMappingCategoryNodeDrag(node);
        }

        private void OnLinkArrowDragStart(MappingCategoryNode node, GlobalPoint point)
        {
            // Finds the tree element that holds the arrow's mapping node; a null result starts no
            // drag.
            SilverNode silveNode = mappingTree.FindNode(n => n == node);
            StartMappingCategoryNodeDrag(silveNode);
        }

        private void StartMappingCategoryNodeDrag(SilverNode node)
        {
            // If the node isn't a mapping category node, we're done here.
            if (node == null || !(node.NodeData is MappingCategoryNode))
                return;

            this.mappingTreeDragNode = (MappingCategoryNode)node.NodeData;

            // Walks the whole data tree depth-first with an explicit stack, including collapsed
            // and unexpanded nodes, and collects every node with linkable data as a drop end.
            // Insert at index 0 stores them in reverse pop order: for root R with children A then
            // B, B pops before A, giving A, B, R. The drag layer takes the first end under the
            // pointer, so this order decides which end wins if two overlap.
            List<SilverNode> dragEnds = new List<SilverNode>();
            Stack<SilverNode> toVisit = new Stack<SilverNode>();

            toVisit.Push(dataTree.RootNode);

            while (toVisit.Count > 0)
            {
                SilverNode current = toVisit.Pop();

                if (current.NodeData is ISilverLinkableNode)
                    dragEnds.Insert(0, current);

                foreach (var c in current.ChildNodes)
                    toVisit.Push(c);
            }

            // False because the mapping tree is the right-hand tree here, matching dataTreeOnLeft
            // in Initialize.
            draglayer.DragStart(node, dragEnds, startIsLeftTree: false);

            // All future events to happen in the mapping tree, until we let go.
            // A node that took the capture keeps it (Silverlight refused a second capture; WPF grants it).
            if (Mouse.Captured == null)
                mappingTree.CaptureMouse();
        }

        private void OnMappingTreeMouseMove(object sender, MouseEventArgs args)
        {
            // DragProgress returns false until a drag has moved off its start node, so ordinary
            // moves go on to the link view.
            if (!draglayer.DragProgress(args))
                linksView.OnMouseMove(sender, args);
        }

        private void OnMappingTreeMouseUp(object sender, MouseButtonEventArgs args)
        {
            // DragEnd clears the layer's drag state and returns the hovered end; the as cast
            // yields null unless the drop landed on a data definition node, and then no link is
            // made.
            IDataDefinitionNode destination = draglayer.DragEnd() as IDataDefinitionNode;

            if (mappingTreeDragNode != null && destination != null)
            {
                this.LinkNodes(mappingTreeDragNode, destination);
            }

            // Cleared even when no link was made, so a later release cannot reuse an old source.
            mappingTreeDragNode = null;

            mappingTree.ReleaseMouseCapture();
        }

        private void OnDataTreeMouseDown(object sender, MouseButtonEventArgs args)
        {
            SilverNode node = dataTree.GetElementOfType<SilverNode>(args);

            // Only data definition nodes can start a drag from this tree.
            if (node == null || !(node.NodeData is IDataDefinitionNode))
                return;

            dataTreeDragNode = (IDataDefinitionNode)node.NodeData;

            // Unlike the data-tree walk, this one skips collapsed nodes together with their
            // subtrees and does not descend into unexpanded nodes, so only shown mapping nodes
            // become drop ends; an unexpanded node can itself still be one.
            List<SilverNode> dragEnds = new List<SilverNode>();
            Stack<SilverNode> toVisit = new Stack<SilverNode>();

            toVisit.Push(mappingTree.RootNode);

            while (toVisit.Count > 0)
            {
                SilverNode current = toVisit.Pop();

                if (current.Visibility == Visibility.Collapsed)
                    continue;

                if (current.NodeData is ISilverLinkableNode)
                    dragEnds.Insert(0, current);

                // Don't enter closed sub-trees
                if (!current.Expanded)
                    continue;

                foreach (var c in current.ChildNodes)
                    toVisit.Push(c);
            }

            // True because the data tree sits on the left, matching dataTreeOnLeft in Initialize.
            draglayer.DragStart(node, dragEnds, startIsLeftTree: true);

            // A node that took the capture keeps it (Silverlight refused a second capture; WPF grants it).
            if (Mouse.Captured == null)
                dataTree.CaptureMouse();
        }

        private void OnDataTreeMouseMove(object sender, MouseEventArgs args)
        {
            // The result is ignored: moves over the data tree are never passed to the link view.
            draglayer.DragProgress(args);
        }

        private void OnDataTreeMouseUp(object sender, MouseButtonEventArgs args)
        {
            MappingCategoryNode destination = draglayer.DragEnd() as MappingCategoryNode;

            if (dataTreeDragNode != null && destination != null)
            {
                // Arguments are in the opposite order to the mapping-tree drop, because LinkNodes
                // always takes the mapping node first.
                this.LinkNodes(destination, dataTreeDragNode);
            }

            dataTreeDragNode = null;

            dataTree.ReleaseMouseCapture();
        }

        private void LinkNodes(MappingCategoryNode mappingNode, IDataDefinitionNode dataNode)
        {
            // The link is stored only on the mapping node, as the data node's path and data.
            mappingNode.SetDataPath(dataNode.DataPath, dataNode.Data);
        }
        #endregion

        #region IProvider<IMappingView> members

        /// <summary>
        /// Hands the link view out as this part's IMappingView.
        /// </summary>
        IMappingView IProvider<IMappingView>.GetProvidedStuff()
        {
            return this.linksView;
        }

        #endregion

        #region Close

        /// <summary>
        /// Removing freshly created delegates detaches the originals, since delegates compare equal
        /// by target and method. The link view is disposed before the two trees it was given in
        /// Initialize.
        /// </summary>
        internal void Close()
        {
            // Unregister all this junk.
            mappingTree.RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnMappingTreeMouseDown));
            mappingTree.MouseMove -= this.OnMappingTreeMouseMove;
            mappingTree.RemoveHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnMappingTreeMouseUp));

            dataTree.RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnDataTreeMouseDown));
            dataTree.MouseMove -= this.OnDataTreeMouseMove;
            dataTree.RemoveHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnDataTreeMouseUp));

            LayoutRoot.RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(linksView.OnMouseDown));
            linksView.ArrowDragStart -= this.OnLinkArrowDragStart;
            LayoutRoot.MouseLeftButtonUp -= linksView.OnMouseUp;

            // The type check covers a part closed before Initialize set a MappingRootNode.
            if (mappingTree != null && mappingTree.RootModelNode is MappingRootNode)
            {
                ((MappingRootNode)mappingTree.RootModelNode).Model.ContextProviderCreated -= this.OnMappingTreeContextProviderCreated;
            }

            linksView.Dispose();
            mappingTree.Dispose();
            dataTree.Dispose();
            this.context = null;
        }

        #endregion
    }
}
