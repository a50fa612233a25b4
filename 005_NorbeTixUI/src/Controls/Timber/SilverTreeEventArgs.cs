/*
 * Defines the event data for double-click and drag events on a SilverTree. It carries the tree and
 * the node involved, and for drags the start and current pointer positions.
 */
using System;
using System.Windows;

using NorbeTix.UI.Tree;

namespace NorbeTix.UI.Controls.Timber
{
    public sealed class SilverTreeDoubleClickEventArgs : EventArgs
    {
        private SilverTree tree;
        public SilverTree Tree
        {
            get => this.tree;
            set => this.tree = value;
        }

        private SilverNode node;
        public SilverNode Node
        {
            get { return this.node; }
            set { this.node = value; }
        }

        /// <summary>
        /// Null when Node is unset or when its NodeData does not implement ISilverNodeModel.
        /// </summary>
        public ISilverNodeModel NodeModel
        {
            get 
            {
                return this.Node == null ? null : this.Node.NodeData as ISilverNodeModel; 
            }
        }

        private bool preventDefaultBehaviour;
        /// <summary>
        /// Any handler can set this flag; the constructor starts it at false.
        /// </summary>
        public bool PreventDefaultBehaviour
        {
            get { return this.preventDefaultBehaviour; }
            set { this.preventDefaultBehaviour = value; }
        }

        public SilverTreeDoubleClickEventArgs()
        {
            this.PreventDefaultBehaviour = false;
        }
    }

    public sealed class SilverTreeDragEventArgs : EventArgs
    {
        private SilverTree tree;
        public SilverTree Tree
        {
            get => this.tree;
            // The setters are internal, so handlers can read the drag data but not alter it.
            internal set => this.tree = value;
        }

        private SilverNode node;
        public SilverNode Node
        {
            get { return this.node; }
            internal set { this.node = value; }
        }

        public ISilverNodeModel NodeModel 
        {
            get 
            {
                return this.Node == null ? null : this.Node.NodeData as ISilverNodeModel; 
            }
        }

        /// <summary>
        /// Positions are kept relative to Tree, since the Get methods transform them from the
        /// tree's coordinate space.
        /// </summary>
        private Point startLocation;
        public Point StartLocation
        {
            get { return this.startLocation; }
            internal set { this.startLocation = value; }
        }

        private Point currentLocation;
        public Point CurrentLocation
        {
            get { return this.currentLocation; }
            internal set { this.currentLocation = value; }
        }

        public Point GetStartLocation(UIElement target)
        {
            // Maps the stored point into target's coordinates, so Tree must be set before this is
            // called.
            return this.Tree.TransformToVisual(target).Transform(this.StartLocation);
        }

        public Point GetCurrentLocation(UIElement target)
        {
            return this.Tree.TransformToVisual(target).Transform(this.CurrentLocation);
        }
    }
}
