/*
 * Builds a stack of LoosePath controls, one per given label, and decides which of their connector
 * lines are drawn from the linkTop, linkBottom and linkLeft flags and from whether a connection
 * already exists. Each path's drag events are relayed as NewConnection* events whose start point
 * is that path's connection point, and quick-add clicks are forwarded. Hover highlighting also
 * spreads: when a path's Highlighted changes, every path after it in walk order is marked
 * SiblingHighlighted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using Welnotec.Designers.Common;
using System.ComponentModel;

namespace Welnotec.Designers.Flows.Adorners
{
    public partial class LoosePathContainer : StackPanel
    {
        private bool reversed;
        private bool linkTop;
        private bool linkBottom;
        private bool linkLeft;
        private bool hasConnection;

        /// <summary>
        /// The fields must be assigned before UpdateLoosePaths, which reads them, and
        /// VerticalAlignment must be set first because it decides each path's OnTop.
        /// </summary>
        public LoosePathContainer(string[] paths, HorizontalAlignment alignX, VerticalAlignment alignY, 
            bool linkTop, bool linkBottom, bool linkLeft, bool reversed, FlowComponent step, bool hasConnection)
            : base()
        {
            InitializeComponent();
            this.HorizontalAlignment = alignX;
            this.VerticalAlignment = alignY;
            this.reversed = reversed;
            this.linkTop = linkTop;
            this.linkBottom = linkBottom;
            this.linkLeft = linkLeft;
            this.hasConnection = hasConnection;

            this.UpdateLoosePaths(paths);
            this.UpdateConnectionOffsets();
            this.IsLoaded = false;
            this.Loaded += this.OnLoaded;
        }


        private bool _loaded;
        /// <summary>
        /// IsLoaded becomes true on the first Loaded event, after which the handler detaches
        /// itself.
        /// </summary>
        internal bool IsLoaded { get { return this._loaded; } private set { this._loaded = value; } }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= this.OnLoaded;
            this.IsLoaded = true;
        }

        /// <summary>
        /// Rebuilds every path control from scratch; paths must not be null. The first path shows
        /// its top line only with linkTop and the last shows its bottom line only with linkBottom,
        /// while inner ones show both. Example: three labels with both flags false give top/bottom
        /// false/true, true/true, true/false.
        /// </summary>
        internal void UpdateLoosePaths(string[] paths)
        {
            this.pathsContainer.Children.Clear();
            for (int ixc = 0; ixc < paths.Length; ixc++)
            {
                string pathLabel = paths[ixc];
                LoosePath pathControl = new LoosePath(this.reversed);
                pathControl.Label = pathLabel;
                pathControl.ShowTopLine = this.linkTop || ixc != 0;
                pathControl.ShowBottomLine = this.linkBottom || ixc != (paths.Length - 1);
                // Only the first path can carry the left line.
                pathControl.ShowLeftLine = ixc == 0 && this.linkLeft;

                // Each relayed drag event replaces the press position with the path's
                // ConnectionPoint, so a new connection runs from the path's anchor to the
                // pointer's current position.
                pathControl.DragStart += (source, args) =>
                    {
                        if (this.NewConnectionStart != null) this.NewConnectionStart(source,
                            new ResizeHandleEventArgs(((LoosePath)source).ConnectionPoint, args.CurrentPosition));
                    };
                pathControl.DragProgress += (source, args) =>
                    {
                        if (this.NewConnectionProgress != null) this.NewConnectionProgress(source,
                            new ResizeHandleEventArgs(((LoosePath)source).ConnectionPoint, args.CurrentPosition));
                    };
                pathControl.DragEnd += (source, args) =>
                    {
                        if (this.NewConnectionEnd != null) this.NewConnectionEnd(source,
                            new ResizeHandleEventArgs(((LoosePath)source).ConnectionPoint, args.CurrentPosition));
                    };
                pathControl.QuickAddClick += this.OnLoosePathQuickAddClick;
                // Paths are OnTop when the container is bottom-aligned, which changes which line
                // lights up for their own highlight.
                pathControl.OnTop = this.VerticalAlignment == VerticalAlignment.Bottom;
                pathControl.PropertyChanged += this.OnLoosePathPropertyChanged;

                this.pathsContainer.Children.Add(pathControl);
            }
        }
        private void OnLoosePathPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Highlighted starts the walk; the SiblingHighlighted changes it makes raise
            // other property names and are filtered out here, so the handler does not recurse.
            if (e.PropertyName != "Highlighted") return;
            // For a Top-aligned container the walk runs from the last child to the first,
            // otherwise from first to last.
            LoosePath[] loosePaths = this.VerticalAlignment == VerticalAlignment.Top ? 
                this.pathsContainer.Children.OfType<LoosePath>().Reverse().ToArray() : 
                this.pathsContainer.Children.OfType<LoosePath>().ToArray();
            bool foundHighlighted = false;
            // Each path is marked SiblingHighlighted when any path before it in walk order is
            // highlighted. Example: children A, B, C with B hovered give A false, B false, C true
            // when not Top-aligned, and C false, B false, A true when Top-aligned.
            foreach (LoosePath lp in loosePaths)
            {
                lp.SiblingHighlighted = foundHighlighted;
                foundHighlighted = foundHighlighted || lp.Highlighted;
            }
        }

        private void OnLoosePathQuickAddClick(object sender, EventArgs e)
        {
            LoosePath loosePath = sender as LoosePath;
            // Only events from a LoosePath are forwarded, passing on the original sender so
            // handlers know which path was clicked.
            if (loosePath == null) return;
            if (this.ConnectionQuickAddClick != null) this.ConnectionQuickAddClick(sender, e);
        }

        public event ResizeHandleEventHandler NewConnectionStart;
        public event ResizeHandleEventHandler NewConnectionProgress;
        public event ResizeHandleEventHandler NewConnectionEnd;
        public event EventHandler ConnectionQuickAddClick;

        /// <summary>
        /// Removing a path that is not a child does nothing. With addConnection the container
        /// switches to its connected layout; hasConnection is never set back to false here.
        /// </summary>
        internal void RemovePath(LoosePath path, bool addConnection)
        {
            if (this.pathsContainer.Children.Contains(path)) this.pathsContainer.Children.Remove(path);
            if (addConnection)
            {
                this.hasConnection = true;
                this.UpdateConnectionOffsets();
            }
        }

        /// <summary>
        /// Adjusts the connected layout on top of what UpdateLoosePaths set. With linkLeft, the
        /// offset element follows the container's Left or Right alignment and the first path trades
        /// its left line for a top line; any other alignment hides the offset and returns before
        /// the last-path step. With linkTop, the first path trades its top line for a left line and
        /// the container is shifted 9 units right; linkBottom alone only applies that shift.
        /// </summary>
        private void UpdateConnectionOffsets()
        {
            if (this.hasConnection)
            {
                if (this.linkLeft)
                {
                    if (this.HorizontalAlignment == HorizontalAlignment.Left)
                    {
                        this.offset.HorizontalAlignment = HorizontalAlignment.Left;
                    }
                    else if (this.HorizontalAlignment == HorizontalAlignment.Right)
                    {
                        this.offset.HorizontalAlignment = HorizontalAlignment.Right;
                    }
                    else
                    {
                        this.offset.Visibility = Visibility.Collapsed;
                        return;
                    }
                    this.offset.Visibility = Visibility.Visible;

                    LoosePath path = this.pathsContainer.Children.OfType<LoosePath>().FirstOrDefault();
                    if (path != null)
                    {
                        path.ShowLeftLine = false;
                        path.ShowTopLine = true;
                    }
                }
                else if (this.linkTop)
                {
                    LoosePath path = this.pathsContainer.Children.OfType<LoosePath>().FirstOrDefault();
                    if (path != null)
                    {
                        path.ShowLeftLine = true;
                        path.ShowTopLine = false;
                    }
                    this.Margin = new Thickness(9, 0, 0, 0);
                }
                else if (this.linkBottom)
                {
                    this.Margin = new Thickness(9, 0, 0, 0);
                }

                // Without linkTop the last path's bottom line is hidden too, including in the
                // linkLeft case.
                if (!this.linkTop)
                {
                    LoosePath path = this.pathsContainer.Children.OfType<LoosePath>().LastOrDefault();
                    if (path != null)
                    {
                        path.ShowBottomLine = false;
                    }
                }
            }
            else
            {
                // With no connection the offset is hidden and the margin reset, undoing any
                // earlier shift.
                this.offset.Visibility = Visibility.Collapsed; 
                this.Margin = new Thickness(0);
            }
        }
    }
}
