/*
 * Hosts a two-panel split container in a form designer, where each panel holds at most one form
 * component. Subclasses supply the splitter, the two panels and how a percent is mapped onto the
 * grid. This class sizes each child to its panel and shows drop feedback in empty panels. When
 * RememberPercent is set outside design mode, it stores and reloads the first panel's percent in
 * local settings, keyed by component id. BeforeWrite snapshots both children for Save, and Read
 * raises ChildRead, whose handler places each restored child into the panel its index names.
 */
using Welnotec.Designers.Forms.Containers.Internals;
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using System.Linq;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Designers.Forms.Containers
{
	[WritableAttribute()]
    public abstract class SilverSplitPanelBase : SilverContainerBase, IBeforeWrite, IWritable
	{
        /// <summary>
        /// Current share of the first panel as a percent, taken from live layout; it is persisted
        /// whenever panel 1 resizes.
        /// </summary>
        protected abstract double GetFirstPanelPercent();
        protected abstract GridSplitter Splitter { get; }
        protected abstract ContentControl Panel1 { get; }
        protected abstract ContentControl Panel2 { get; }
        /// <summary>
        /// Applies the result of GetFirstPanelPercentToUse to the layout grid.
        /// </summary>
        protected abstract void UpdateGridSize();

        /// <summary>
        /// One feedback control is reused and moved between panels; lastFeedbackParent is the panel
        /// currently showing it.
        /// </summary>
        private SilverFeedback feedback = null;
        private ContentControl lastFeedbackParent = null;
        
        
        public SilverSplitPanelBase()
        {
            // Read does nothing unless ChildRead has a handler, so this subscription is what lets
            // loaded children reach the panels.
            ChildRead += OnSilverSplitPanelBaseChildRead;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Runs both size handlers once with null arguments so the children match their panels on
        /// load; the handlers never read the event argument.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            OnPanel1SizeChanged(sender, null);
            OnPanel2SizeChanged(sender, null);
        }

        public override void Initialize()
        {
            base.Initialize();
            // In design mode the splitter is made hit-test invisible, so it cannot be dragged in
            // the designer.
            if (IsInDesignMode && Splitter != null) Splitter.IsHitTestVisible = false;
            if (Panel1 != null) Panel1.SizeChanged += OnPanel1SizeChanged;
            if (Panel2 != null) Panel2.SizeChanged += OnPanel2SizeChanged;

            // At runtime with RememberPercent set, this reapplies the grid so a stored percent
            // replaces the designed one.
            if (!IsInDesignMode && RememberPercent)
            {
                UpdateGridSize();
            }
        }

        /// <summary>
        /// Gives the panel 1 child an explicit width and height equal to the panel's rectangle, and
        /// assigns a dimension only when it differs.
        /// </summary>
        private void OnPanel1SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            var child = Panel1Child as FrameworkElement;
            if (child != null)
            {
                var rect = new GlobalRectangle(Panel1);
                var rounded = rect.GetRect(this);

                if (child.Width != rounded.Width) child.Width = rounded.Width;
                if (child.Height != rounded.Height) child.Height = rounded.Height;
            }

            // Only the panel 1 handler saves the percent, e.g. component id "abc" stores under
            // "split:abc".
            if (!IsInDesignMode && RememberPercent)
            {
                double percent = GetFirstPanelPercent();
                LocalServicesHelper.LocalSettingsService.SaveSettings(String.Format("split:{0}", ComponentId), percent);
            }
        }

        /// <summary>
        /// A stored value is used only if it is a number above zero; a missing, NaN or 0 value
        /// falls back to InitialPercent, which defaults to 50.
        /// </summary>
        protected double GetFirstPanelPercentToUse()
        {
            if (!IsInDesignMode && RememberPercent)
            {
                double percent = LocalServicesHelper.LocalSettingsService.LoadSettings<double>(String.Format("split:{0}", ComponentId));
                if (!double.IsNaN(percent) && percent > 0)
                    return percent;
            }

            return initialPercent;
        }
        
        private void OnPanel2SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            var child = Panel2Child as FrameworkElement;
            if (child != null)
            {
                var rect = new GlobalRectangle(Panel2);
                var rounded = rect.GetRect(this);

                if (child.Width != rounded.Width) child.Width = rounded.Width;
                if (child.Height != rounded.Height) child.Height = rounded.Height;
            }
        }

        /// <summary>
        /// Children that are not ISilverFormComponent are ignored, index 1 goes to Panel1, index 2
        /// to Panel2, and any other index is dropped.
        /// </summary>
        private void OnSilverSplitPanelBaseChildRead(SilverSplitPanelChildInfo childInfo)
        {
            if (childInfo != null && childInfo.Child != null && childInfo.Child is ISilverFormComponent)
            {
                if (childInfo.PanelIndex == 1 && Panel1 != null) AddChild((ISilverFormComponent)childInfo.Child, Panel1);
                else if (childInfo.PanelIndex == 2 && Panel2 != null) AddChild((ISilverFormComponent)childInfo.Child, Panel2);
            }
        }


        #region Methods

        /// <summary>
        /// The feedback placeholder is excluded, so a panel showing hover feedback still counts as
        /// empty.
        /// </summary>
        private ISilverFormComponent Panel1Child
        {
            get
            {
                return Panel1 != null && Panel1.Content is ISilverFormComponent && !(Panel1.Content is SilverFeedback)
                    ? (ISilverFormComponent)Panel1.Content
                    : null;
            }
        }

        private ISilverFormComponent Panel2Child
        {
            get
            {
                return Panel2 != null && Panel2.Content is ISilverFormComponent && !(Panel2.Content is SilverFeedback)
                    ? (ISilverFormComponent)Panel2.Content
                    : null;
            }
        }

        /// <summary>
        /// Returns up to two children, panel 1's first.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<ISilverFormComponent> Children
        {
            get
            {
                List<ISilverFormComponent> children = new List<ISilverFormComponent>();
                ISilverFormComponent panel1Child = Panel1Child;
                if (panel1Child != null) children.Add(panel1Child);
                ISilverFormComponent panel2Child = Panel2Child;
                if (panel2Child != null) children.Add(panel2Child);
                return children.ToArray();
            }
        }

        /// <summary>
        /// Feedback appears only in an empty panel under the pointer, with panel 1 checked first;
        /// otherwise any feedback is hidden and false is returned.
        /// </summary>
        public override bool ShowHoverFeedback(ISilverFormComponent component, GlobalPoint location, Point offset)
        {
            if (Panel1 != null && location.IsInside(Panel1) && Panel1Child == null)
            {
                EnsureFeedback(Panel1);
                return true;
            }
            else if (Panel2 != null && location.IsInside(Panel2) && Panel2Child == null)
            {
                EnsureFeedback(Panel2);
                return true;
            }
            HideHoverFeedback();
            return false;
        }

        /// <summary>
        /// Takes the feedback out of the previous panel before reusing it, because a WPF element
        /// can have only one parent. It is then sized to the new panel's rectangle and set as its
        /// content.
        /// </summary>
        private void EnsureFeedback(ContentControl panel)
        {
            if (panel != lastFeedbackParent) HideHoverFeedback();

            if (feedback == null)
            {
                feedback = new SilverFeedback() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch };
            }

            lastFeedbackParent = panel;
            var rect = new GlobalRectangle(lastFeedbackParent);
            var rounded = rect.GetRect(this);
            feedback.RequestedWidth = rounded.Width;
            feedback.RequestedHeight = rounded.Height;
            feedback.Container = this;
            lastFeedbackParent.Content = feedback;
        }

        public override void HideHoverFeedback()
        {
            // The panel is cleared only while it still holds the feedback, so a child placed there
            // in the meantime is left alone.
            if (feedback != null && lastFeedbackParent != null && lastFeedbackParent.Content == feedback)
            {
                lastFeedbackParent.Content = null;
                lastFeedbackParent = null;
                feedback.Container = null;
            }
        }

        /// <summary>
        /// A drop is accepted only into an empty panel that contains the location; false tells the
        /// caller the child was not placed.
        /// </summary>
        public override bool AddChild(ISilverFormComponent child, GlobalPoint location, Point offset)
        {
            if (Panel1 != null && location.IsInside(Panel1) && Panel1Child == null)
            {
                AddChild(child, Panel1);
                return true;
            }
            else if (Panel2 != null && location.IsInside(Panel2) && Panel2Child == null)
            {
                AddChild(child, Panel2);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the child as the panel's content and sizes it to the panel. Non-positive sizes are
        /// skipped, so a panel not yet laid out (0 by 0) leaves the child's size unchanged. The
        /// child is then registered with the base container at a zero offset.
        /// </summary>
        private void AddChild(ISilverFormComponent child, ContentControl panel)
        {
            panel.Content = child;
            if (child is FrameworkElement)
            {
                var element = (FrameworkElement)child;
                var rect = new GlobalRectangle(panel);
                var rounded = rect.GetRect(this);

                if (element.Width != rounded.Width && rounded.Width > 0) element.Width = rounded.Width;
                if (element.Height != rounded.Height && rounded.Height > 0) element.Height = rounded.Height;
            }
            base.AddChild(child, null, new Point(0, 0));
        }

        /// <summary>
        /// The child is removed from whichever panel holds it, and base removal runs even if
        /// neither panel does.
        /// </summary>
        public override void RemoveChild(ISilverFormComponent child)
        {
            if (Panel1Child == child) Panel1.Content = null;
            else if (Panel2Child == child) Panel2.Content = null;
            base.RemoveChild(child);
        }

        #endregion

        #region Properties
		
        /// <summary>
        /// Save writes child1 and child2 as captured here, so this must run before Save for the
        /// written children to match the panels.
        /// </summary>
        public void BeforeWrite()
        {
            ISilverFormComponent panel1Child = Panel1Child;
            ISilverFormComponent panel2Child = Panel2Child;
            child1 = panel1Child == null ? null : new SilverSplitPanelChildInfo(1, panel1Child);
            child2 = panel2Child == null ? null : new SilverSplitPanelChildInfo(2, panel2Child);
        }

        private double initialPercent = 50;
        [PropertyClassification(10, "Percent of First Panel", new string[] { "Split Container" })]
        [WritableValue()]
        public double InitialPercent
        {
            get { return initialPercent; }
            set { ChangeProperty(ref initialPercent, value, "InitialPercent"); }
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            // Changing InitialPercent reapplies the grid at once; at runtime with RememberPercent
            // set, a valid stored percent still takes priority.
            if (e.PropertyName == "InitialPercent")
            {
                UpdateGridSize();
            }
        }

    
        private bool rememberPercent = false;
        [PropertyClassification(20, "Remember Percent", new string[] { "Split Container" })]
        [WritableValue()]
        public bool RememberPercent
        {
            get { return rememberPercent; }
            set { ChangeProperty(ref rememberPercent, value); }
        }

        /// <summary>
        /// Set only by BeforeWrite, and null means the panel was empty.
        /// </summary>
        private SilverContainerChildInfo child1 = null;

        private SilverContainerChildInfo child2 = null;

        #endregion

        public override void Save(WriteStream stream)
		{
			base.Save(stream);
            											
            SavePanelContent(stream, child1, 1);
            SavePanelContent(stream, child2, 2);
		}

        private void SavePanelContent(WriteStream stream, SilverContainerChildInfo child, int panelIndex)
        {
            // An empty type string marks an empty panel; for panel 1 the keys are "child_1_type"
            // and "child_1_body".
            if (child == null || child.Child == null) stream.Add(String.Format("child_{0}_type", panelIndex), String.Empty);
            else
            {
                stream.Add(String.Format("child_{0}_type", panelIndex), child.ChildType.AssemblyQualifiedName);
                stream.Add(String.Format("child_{0}_body", panelIndex), child.Child);
            }
        }
        
        private event Action<SilverSplitPanelChildInfo> ChildRead;

		public override void Read(ReadStream stream)
		{
			base.Read(stream);
            // Without a ChildRead handler, nothing would receive the children, so reading them is
            // skipped.
            if (ChildRead == null) return;

            ReadPanelContent(stream, 1);
            ReadPanelContent(stream, 2);
		}

        /// <summary>
        /// The type is resolved by its stored name; an unresolved type or a null body skips the
        /// panel without error.
        /// </summary>
        private void ReadPanelContent(ReadStream stream, int panelIndex)
        {
            string childType = stream.GetValue<string>(String.Format("child_{0}_type", panelIndex), String.Empty);
            if (!String.IsNullOrEmpty(childType))
            {
                System.Type childTypeC = DecisionsFramework.Utilities.TypeUtilities.FindTypeByFullName(childType);
                if (childTypeC != null)
                {
                    object child = stream.GetValue(String.Format("child_{0}_body", panelIndex), childTypeC);
                    if (child != null)
                    {
                        ChildRead(new SilverSplitPanelChildInfo(panelIndex, child));  
                    }
                }
            }
        }
	}
    
	/// <summary>
	/// Pairs a serialized child with its panel index, 1 or 2, so Read can route it.
	/// </summary>
	public sealed class SilverSplitPanelChildInfo : SilverContainerChildInfo
	{
        public int PanelIndex { get; private set; }
        
		public SilverSplitPanelChildInfo(int panel, object child)
			: base(child)
		{
            PanelIndex = panel;
		}
	}
} 
