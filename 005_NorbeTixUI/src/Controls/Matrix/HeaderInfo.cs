/*
 * Models one node of a matrix header tree: its children, cells, sibling links, position and size.
 * Subclasses supply Collapse, Expand and the size-change hooks. The Update methods push layout
 * offsets through siblings, descendants and ancestors. BuildVisual places a HeaderInfoView for the
 * node on a Canvas. PropertyChanged is raised only for the collapse flags.
 */
using DecisionsFramework.Design.Report.Matrix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Matrix
{
    public class HeaderInfo : INotifyPropertyChanged
    {
        #region Constructors
        
        public HeaderInfo()
        {
            Children = new List<HeaderInfo>();
            Cells = new List<CellInfo>();
            Level = 0;
        }

        #endregion Constructors

        #region Properties
        
        public DataDimension Dimension { get; set; }

        public MatrixInfo Owner { get; set; }

        public HeaderInfo Parent { get; set; }

        public HeaderInfo Next { get; set; }

        public HeaderInfo Previous { get; set; }

        /// <summary>
        /// Filled by subclasses; the base class only creates the empty list, and HasChildren and
        /// IsCollapsable read its count.
        /// </summary>
        public List<HeaderInfo> Children { get; protected set; }
        
        public bool IsCellCollapser { get; set; }

        private bool areCellsCollapsed;
        public bool AreCellsCollapsed 
        {
            get { return areCellsCollapsed; }
            // Every assignment pushes the value to all current cells and raises PropertyChanged,
            // even when the value is unchanged.
            set 
            {
                areCellsCollapsed = value;
                foreach (var item in Cells)
                    item.IsCollapsed = value;
                OnPropertyChanged("AreCellsCollapsed");
            }
        }

        public bool HasChildren
        {
            get { return Children.Count > 0; }
        }

        /// <summary>
        /// True only with two or more children; HeaderInfoView uses this to choose between its
        /// child and leaf title parts.
        /// </summary>
        public bool IsCollapsable
        {
            get { return Children.Count > 1; }
        }

        private bool isCollapsed;
        public bool IsCollapsed
        {
            get { return isCollapsed; }
            protected set 
            {
                if (this.isCollapsed != value)
                {
                    this.isCollapsed = value;
                    OnPropertyChanged("IsCollapsed");
                }
            }
        }

        private bool hasCollapsedChildren;
        public bool HasCollapsedChildern
        {
            get { return hasCollapsedChildren; }
            protected set 
            {
                if (this.hasCollapsedChildren != value)
                {
                    this.hasCollapsedChildren = value;
                    OnPropertyChanged("HasCollapsedChildern");
                }
            
            }
        }

        public List<CellInfo> Cells { get; protected set; }

        public string Caption { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// A collapsed node shrinks to its minimum size; otherwise the minimum acts as a floor, so
        /// Width 50 with MinWidth 80 yields a bound 80 wide.
        /// </summary>
        public Rect Bound
        {
            get 
            {
                if (IsCollapsed)
                    return new Rect(X, Y, MinWidth, MinHeight);
                return new Rect(X, Y, Math.Max(Width, MinWidth), Math.Max(Height, MinHeight));
            }
        }

        public double X { get; set; }

        public double Y { get; set; }

        protected double width;
        public double Width 
        {
            get { return width; }
            // The hook runs on every assignment, including the += in UpdateParent; no change
            // notification is raised for Width.
            set 
            {
                width = value;
                OnHeaderWidthChanged();
            }
        }

        protected double height;
        public double Height
        {
            get { return height; }
            set 
            {
                height = value;
                OnHeaderHeightChanged();
            }
        }

        public double MinWidth { get; set; }

        public double MinHeight { get; set; }

        public int Index { get; set; }

        public int Level { get; set; }

        #endregion Properties


        #region Methods

        public virtual void Collapse()
        {
        }

        public virtual void Expand()
        {
        }

        protected virtual void OnHeaderWidthChanged()
        {
        }

        protected virtual void OnHeaderHeightChanged()
        {
        }

        /// <summary>
        /// Walks the Next chain, so only later siblings move; earlier siblings and the node itself
        /// keep their position.
        /// </summary>
        internal void UpdateNext(double offsetX, double offsetY)
        {
            for (HeaderInfo node = this.Next; node != null; node = node.Next)
            {
                node.UpdatePosition(offsetX, offsetY);
            }
        }

        /// <summary>
        /// Each ancestor grows by the offset and then shifts its own later siblings, so a width
        /// change climbs the whole tree.
        /// </summary>
        internal void UpdateParent(double offsetX, double offsetY)
        {
            for (HeaderInfo node = this.Parent; node != null; node = node.Parent)
            {
                node.Width += offsetX;
                node.Height += offsetY;
                node.UpdateNext(offsetX, offsetY);
            }
        }

        /// <summary>
        /// Recurses through all descendants so a moved node carries its subtree with it.
        /// </summary>
        internal void UpdatePosition(double offsetX, double offsetY)
        {
            X += offsetX;
            Y += offsetY;
            foreach (var node in Children)
                node.UpdatePosition(offsetX, offsetY);
        }

        public HeaderInfoView BuildVisual(bool center = false)
        {
            HeaderInfoView view = new HeaderInfoView(this);
            // Uses Bound rather than Width and Height, so the view honours the collapsed and
            // minimum sizes.
            Rect rect = Bound;
            view.Width = rect.Width;
            view.Height = rect.Height;
            Canvas.SetLeft(view, rect.Left);
            Canvas.SetTop(view, rect.Top);
            return view;
        }

        #endregion Methods


        #region Commands

        /// <summary>
        /// Each read returns a new command instance bound to this node.
        /// </summary>
        public ICommand ToggleExpandCollapse
        {
            get { return new ToggleCollapseExppandCommand(this); }
        }

        public ICommand RemoveDimension
        {
            get { return new HideDimensionCommand(this); }
        }

        public ICommand ToggleExpandCollapseCells
        {
            get { return new ToggleExpandCollapseCellsCommand(this); }
        }

        #endregion Commands


        public bool ShowRemoveControl { get; set; }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
