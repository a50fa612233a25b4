/*
 * Holds form components in a WPF Grid whose row and column definitions are rebuilt from the Rows
 * and Columns arrays whenever either is set. A drop at a point is turned into a cell by adding up
 * the actual sizes of the rows and columns, and the child is placed in that cell with spans of 1.
 * The same cell lookup moves a highlight border while a component hovers over the grid. Before
 * writing, each child's cell and spans are collected into ChildrenInfo. On reading they go back
 * through the cell-based AddChild, which adds the element to the grid and then links it through
 * the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Form container that lays its children out in rows and columns. A dropped component goes
    /// into the cell under the pointer.
    /// </summary>
    public sealed class SilverGrid : SilverContainerBase, IBeforeWrite
    {
        private readonly Grid panel = new Grid();
        /// <summary>
        /// Drawn over the hovered cell and kept out of hit testing. Children never lists it,
        /// because a plain Border is not a form component.
        /// </summary>
        private readonly Border feedback = new Border { BorderThickness = new Thickness(2), IsHitTestVisible = false };
        private SilverGridColumn[] columns = new SilverGridColumn[0];
        private SilverGridRow[] rows = new SilverGridRow[0];

        public SilverGrid()
        {
            Content = panel;
            feedback.BorderBrush = new SolidColorBrush(Colors.DodgerBlue);
        }

        [WritableValue]
        [PropertyClassification(0, "Columns", "Layout")]
        public SilverGridColumn[] Columns
        {
            get { return columns; }
            set
            {
                // A null value is stored as an empty array, so the getter never returns null. With
                // no definitions, the WPF grid treats its whole area as one cell.
                columns = value ?? new SilverGridColumn[0];
                panel.ColumnDefinitions.Clear();
                foreach (SilverGridColumn c in columns)
                    panel.ColumnDefinitions.Add(new ColumnDefinition { Width = c.ToGridLength(), MinWidth = c.MinSize, MaxWidth = c.MaxSize });
                OnPropertyChanged("Columns");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Rows", "Layout")]
        public SilverGridRow[] Rows
        {
            get { return rows; }
            set
            {
                rows = value ?? new SilverGridRow[0];
                panel.RowDefinitions.Clear();
                foreach (SilverGridRow r in rows)
                    panel.RowDefinitions.Add(new RowDefinition { Height = r.ToGridLength(), MinHeight = r.MinSize, MaxHeight = r.MaxSize });
                OnPropertyChanged("Rows");
            }
        }

        [PropertyHidden]
        public override IEnumerable<ISilverFormComponent> Children
        {
            // The array is a snapshot, so adding or removing children while walking it does not
            // change it.
            get { return panel.Children.OfType<ISilverFormComponent>().ToArray(); }
        }

        /// <summary>
        /// Places the child in the given cell and span.
        /// </summary>
        public bool AddChild(ISilverFormComponent child, UIElement element, int row, int column, int rowSpan, int columnSpan)
        {
            UIElement e = child as UIElement;
            if (e == null)
                return false;

            // Spans below 1 become 1. Row and column indexes are passed to the Grid unchanged.
            Grid.SetRow(e, row);
            Grid.SetColumn(e, column);
            Grid.SetRowSpan(e, Math.Max(1, rowSpan));
            Grid.SetColumnSpan(e, Math.Max(1, columnSpan));
            // An element already in the grid only has its cell changed, so it is never added
            // twice. The base call still raises ComponentAdded every time.
            if (!panel.Children.Contains(e))
                panel.Children.Add(e);
            return base.AddChild(child, new GlobalPoint(this, new Point(0, 0)), new Point(0, 0));
        }

        public override bool AddChild(ISilverFormComponent child, GlobalPoint location, Point offset)
        {
            if (child == null)
                return false;
            // A dropped child always takes one cell, the one under the pointer. The offset is not
            // used.
            Tuple<int, int> cell = GetCell(location);
            return AddChild(child, child as UIElement, cell.Item1, cell.Item2, 1, 1);
        }

        public override void RemoveChild(ISilverFormComponent child)
        {
            UIElement e = child as UIElement;
            if (e != null && panel.Children.Contains(e))
                panel.Children.Remove(e);
            base.RemoveChild(child);
        }

        /// <summary>
        /// The row and column under the location; a point outside the grid gives the nearest cell.
        /// </summary>
        private Tuple<int, int> GetCell(GlobalPoint location)
        {
            // A null location counts as the top-left corner, which gives cell 0,0.
            Point p = location == null ? new Point(0, 0) : location.GetPoint(panel);
            return Tuple.Create(FindIndex(panel.RowDefinitions.Select(r => r.ActualHeight), p.Y), FindIndex(panel.ColumnDefinitions.Select(c => c.ActualWidth), p.X));
        }

        /// <summary>
        /// Walks the sizes with a running end edge and returns the first index whose end lies past
        /// the position. Example: rows of 30, 50 and 20 with position 60 give ends of 30 and then
        /// 80, so the index is 1. A position past the last edge gives the last index, a negative
        /// one gives 0, and no definitions give 0.
        /// </summary>
        private static int FindIndex(IEnumerable<double> sizes, double position)
        {
            int index = 0;
            double end = 0;
            foreach (double size in sizes)
            {
                end += size;
                if (position < end)
                    return index;
                index++;
            }
            return Math.Max(0, index - 1);
        }

        /// <summary>
        /// Moves the single feedback border to the pointer's cell, adding it to the grid only the
        /// first time. It returns true in every case.
        /// </summary>
        public override bool ShowHoverFeedback(ISilverFormComponent component, GlobalPoint location, Point offset)
        {
            Tuple<int, int> cell = GetCell(location);
            Grid.SetRow(feedback, cell.Item1);
            Grid.SetColumn(feedback, cell.Item2);
            if (!panel.Children.Contains(feedback))
                panel.Children.Add(feedback);
            return true;
        }

        public override void HideHoverFeedback()
        {
            if (panel.Children.Contains(feedback))
                panel.Children.Remove(feedback);
        }

        /// <summary>
        /// Reads the attached Grid values, so the saved cells and spans match what is on screen.
        /// </summary>
        public void BeforeWrite()
        {
            ChildrenInfo = Children.OfType<UIElement>().Select(e => (SilverContainerChildInfo)new SilverGridChildInfo(e,
                Grid.GetColumn(e), Grid.GetColumnSpan(e), Grid.GetRow(e), Grid.GetRowSpan(e))).ToArray();
        }

        /// <summary>
        /// Adds the four layout values under the child's prefix, for example child_0_row. A child
        /// whose info is not grid info gets only its type and body.
        /// </summary>
        protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
        {
            base.SaveChildInfo(stream, child, prefix);
            SilverGridChildInfo info = child as SilverGridChildInfo;
            if (info == null)
                return;
            stream.Add(prefix + "_column", info.Column);
            stream.Add(prefix + "_columnSpan", info.ColumnSpan);
            stream.Add(prefix + "_row", info.Row);
            stream.Add(prefix + "_rowSpan", info.RowSpan);
        }

        /// <summary>
        /// Missing values read as row 0, column 0 and spans of 1, so a child saved without grid
        /// keys lands in the first cell.
        /// </summary>
        protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            base.ReadChildInfo(stream, child, prefix);
            AddChild(child as ISilverFormComponent, child as UIElement,
                stream.GetValue<int>(prefix + "_row", 0), stream.GetValue<int>(prefix + "_column", 0),
                stream.GetValue<int>(prefix + "_rowSpan", 1), stream.GetValue<int>(prefix + "_columnSpan", 1));
        }
    }
}
