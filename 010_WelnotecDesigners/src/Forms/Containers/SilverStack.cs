/*
 * Stacks form components in a StackPanel inside a ScrollViewer, in one direction fixed by the
 * subclass. Fill mode decides which scroll bar can show and whether children are stretched across
 * the stack. Drops and hover both work out an index among the components from the pointer
 * position. That index is then mapped to a slot in the panel's full child list, which may also
 * hold the feedback bar. Only the order of the components is saved, and on reading each one is
 * appended, so the saved order comes back.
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
    /// Form container that stacks its children in one direction, in the order they were added.
    /// A dropped component is inserted before the first child whose middle lies past the pointer.
    /// </summary>
    public abstract class SilverStackBase : SilverContainerBase, IBeforeWrite
    {
        private readonly StackPanel panel;
        private readonly ScrollViewer scroll;
        /// <summary>
        /// A 2-pixel bar marking where a drop would go. It is not a form component, so it never
        /// appears in Children.
        /// </summary>
        private readonly Border feedback;
        private SilverStackFillMode fillMode = SilverStackFillMode.Scroll;

        protected SilverStackBase(Orientation orientation)
        {
            panel = new StackPanel { Orientation = orientation };
            scroll = new ScrollViewer { Content = panel, IsTabStop = false };
            feedback = new Border { Background = new SolidColorBrush(Colors.DodgerBlue), IsHitTestVisible = false };
            // The bar is thin only along the stack direction. Left unsized across the stack, it
            // stretches over the stack's full width or height.
            if (orientation == Orientation.Vertical) feedback.Height = 2; else feedback.Width = 2;
            Content = scroll;
            // Called here so the scroll bars match the default Scroll mode from the start.
            ApplyFillMode();
        }

        protected Orientation Orientation
        {
            get { return panel.Orientation; }
        }

        /// <summary>
        /// Scroll: children keep their size and the stack scrolls. FitChildren: no scrolling.
        /// ExpandChildrenThenScroll: scrolling, with children stretched across the stack.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Fill mode", "Layout")]
        public SilverStackFillMode FillMode
        {
            get { return fillMode; }
            set
            {
                fillMode = value;
                ApplyFillMode();
                OnPropertyChanged("FillMode");
            }
        }

        private void ApplyFillMode()
        {
            // Only scrolling along the stack can ever be enabled. Across the stack the scroll bar
            // is always disabled, so the viewer gives children the stack's full cross size.
            ScrollBarVisibility along = fillMode == SilverStackFillMode.FitChildren ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Auto;
            if (Orientation == Orientation.Vertical)
            {
                scroll.VerticalScrollBarVisibility = along;
                scroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
            else
            {
                scroll.HorizontalScrollBarVisibility = along;
                scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
            // Children that are already in the stack are stretched for the new mode.
            foreach (FrameworkElement child in panel.Children.OfType<ISilverFormComponent>().OfType<FrameworkElement>())
                Stretch(child);
        }

        /// <summary>
        /// In Scroll mode the alignment is left as it is. In the other two modes the child fills
        /// the stack's cross direction.
        /// </summary>
        private void Stretch(FrameworkElement child)
        {
            if (fillMode == SilverStackFillMode.Scroll)
                return;
            if (Orientation == Orientation.Vertical)
                child.HorizontalAlignment = HorizontalAlignment.Stretch;
            else
                child.VerticalAlignment = VerticalAlignment.Stretch;
        }

        [PropertyHidden]
        public override IEnumerable<ISilverFormComponent> Children
        {
            // The feedback bar is filtered out, and the array is a snapshot of the current order.
            get { return panel.Children.OfType<ISilverFormComponent>().ToArray(); }
        }

        /// <summary>
        /// Inserts the child at the given position among the components of the stack.
        /// </summary>
        public bool AddChild(ISilverFormComponent child, UIElement element, int index)
        {
            // Stretching sets alignment, so a FrameworkElement is required. Anything else is
            // refused with false.
            FrameworkElement e = child as FrameworkElement;
            if (e == null)
                return false;

            // Removed first so a child that is moved within the stack is not held twice, and so
            // the index below counts only the other components.
            if (panel.Children.Contains(e))
                panel.Children.Remove(e);
            List<UIElement> components = panel.Children.OfType<ISilverFormComponent>().OfType<UIElement>().ToList();
            // The index counts components only, so it is turned into a slot in the full list,
            // which may hold the feedback bar. Example: children A, bar, B with index 1 give
            // position 2, before B. An index of -1 or one past the end appends.
            int position = index < 0 || index >= components.Count ? panel.Children.Count : panel.Children.IndexOf(components[index]);
            panel.Children.Insert(position, e);
            Stretch(e);
            return base.AddChild(child, new GlobalPoint(this, new Point(0, 0)), new Point(0, 0));
        }

        public override bool AddChild(ISilverFormComponent child, GlobalPoint location, Point offset)
        {
            if (child == null)
                return false;
            // The offset is ignored; only the pointer position picks the slot.
            return AddChild(child, child as UIElement, GetInsertIndex(location, child));
        }

        public override void RemoveChild(ISilverFormComponent child)
        {
            UIElement e = child as UIElement;
            if (e != null && panel.Children.Contains(e))
                panel.Children.Remove(e);
            base.RemoveChild(child);
        }

        /// <summary>
        /// Returns the index, among components other than the moving one, of the first component
        /// whose middle lies beyond the pointer, or -1 to append. Example, vertical: two children
        /// 40 high at Y 0 and Y 40 have middles at 20 and 60, so a pointer at Y 50 gives index 1. A
        /// null location appends.
        /// </summary>
        private int GetInsertIndex(GlobalPoint location, ISilverFormComponent moving)
        {
            if (location == null)
                return -1;
            Point p = location.GetPoint(panel);
            int index = 0;
            foreach (FrameworkElement e in panel.Children.OfType<ISilverFormComponent>().OfType<FrameworkElement>())
            {
                // Skipping the dragged child keeps its own middle from deciding where it goes. It
                // also matches the list AddChild builds after removing that child.
                if (e == moving)
                    continue;
                // The element's corner and the pointer are both in the panel's coordinates, so the
                // comparison holds however far the stack is scrolled.
                Point topLeft = e.TransformToVisual(panel).Transform(new Point(0, 0));
                double middle = Orientation == Orientation.Vertical ? topLeft.Y + e.ActualHeight / 2 : topLeft.X + e.ActualWidth / 2;
                if ((Orientation == Orientation.Vertical ? p.Y : p.X) < middle)
                    return index;
                index++;
            }
            return -1;
        }

        public override bool ShowHoverFeedback(ISilverFormComponent component, GlobalPoint location, Point offset)
        {
            // Removing the bar first keeps it from being counted or inserted twice. It is then
            // reinserted at the new slot on each call.
            if (panel.Children.Contains(feedback))
                panel.Children.Remove(feedback);
            int index = GetInsertIndex(location, component);
            // The dragged component is left out here too, so the index from GetInsertIndex matches
            // this list.
            List<UIElement> components = panel.Children.OfType<ISilverFormComponent>().OfType<UIElement>().Where(e => e != component).ToList();
            int position = index < 0 || index >= components.Count ? panel.Children.Count : panel.Children.IndexOf(components[index]);
            panel.Children.Insert(position, feedback);
            return true;
        }

        public override void HideHoverFeedback()
        {
            if (panel.Children.Contains(feedback))
                panel.Children.Remove(feedback);
        }

        /// <summary>
        /// Only the order is recorded. The stack keeps no layout values per child, so SaveChildInfo
        /// is not extended.
        /// </summary>
        public void BeforeWrite()
        {
            ChildrenInfo = Children.Select(c => (SilverContainerChildInfo)new SilverStackChildInfo(c)).ToArray();
        }

        /// <summary>
        /// Saved children are read in order, so each is appended to the end of the stack.
        /// </summary>
        protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            base.ReadChildInfo(stream, child, prefix);
            AddChild(child as ISilverFormComponent, child as UIElement, -1);
        }
    }

    /// <summary>
    /// Children run top to bottom, with vertical scrolling unless the fill mode is FitChildren.
    /// </summary>
    public sealed class SilverVerticalStack : SilverStackBase
    {
        public SilverVerticalStack()
            : base(Orientation.Vertical)
        {
        }
    }

    /// <summary>
    /// Children run left to right, with horizontal scrolling unless the fill mode is FitChildren.
    /// </summary>
    public sealed class SilverHorizontalStack : SilverStackBase
    {
        public SilverHorizontalStack()
            : base(Orientation.Horizontal)
        {
        }
    }
}
