/*
 * Edits a page in place over a PreviewSurface. The constructor loads the preview's last loaded
 * data into the editing surface, attaches mouse handlers and starts a validation watcher. Show
 * then opens the editor in its own layer with a floating tool window whose tabs hold the toolbox,
 * properties, messages and explorer. Components are moved by lifting them out of their container
 * into LayoutRoot and dropping them into the container under the pointer, or back where they came
 * from; toolbox nodes are dragged the same way to create new components. Selection from the
 * surface, the explorer tree or the right-click menu sets the surface's adorned child, and the
 * surface's ComponentSelected event sets the property grid's context builder. Done stores the
 * serialized surface as a local page, Revert removes that page and Cancel only closes; every close
 * raises Closed through the layer's AfterClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Workers;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using Welnotec.Designers.Common.Validation;
using Welnotec.Designers.Forms.Toolbox;
using Welnotec.Designers.Forms.Inspector;
using NorbeTix.UI.Logging;

namespace Welnotec.Designers.Forms
{
    public partial class InlinePageDesigner : UserControl, IDisposable, IFormDesignerContext, ISilverContext, IAdornerLayerProvider, IProvider<ISilverFormSurface>
    {
        /// <summary>
        /// Set only by Show; Done, Cancel and Revert call layer.Close on it directly, so those
        /// buttons rely on Show having run first.
        /// </summary>
        private SilverLayer layer = null;
        /// <summary>
        /// The preview surface being edited in place; its screen rectangle sets the editing
        /// surface's position and size in ArrangeOverride, and its DesignerInformation and
        /// LastLoadedData seed the editor.
        /// </summary>
        private PreviewSurface pageSurface;
        /// <summary>
        /// Chooses between the cutout clip and the positioned editing surface in ArrangeOverride,
        /// and makes Hide do nothing while true.
        /// </summary>
        private bool editMode = false;

        /// <summary>
        /// Calling the Edit button handler here enters edit mode at once, so the surface is loaded,
        /// handlers are attached and watcher exists before Show runs; ShowValidationMessages reads
        /// watcher.NotificationBusId and depends on that.
        /// </summary>
        public InlinePageDesigner(PreviewSurface pageSurface)
        {
            this.pageSurface = pageSurface;
            InitializeComponent();
            OnEditButtonClick(this, null);
        }

        public void Show()
        {
            // The AfterClose subscription turns every close of the layer, whichever button caused
            // it, into one Closed event on this control.
            InlinePageDesignerLayer layer = new InlinePageDesignerLayer(this);
            layer.Show();
            this.layer = layer;
            this.layer.AfterClose += new SilverLayerEventHandler(layer_AfterClose);

            // Creating both adorner layers here puts them into LayoutRoot before the decorator, so
            // the tool window added by ShowComponentToolbox comes after them among the children.
            // The "validation" layer is the one handed to each ComponentValidationWatcher.
            GetAdornerLayer("selection layer");
            GetAdornerLayer("validation");

            ShowComponentToolbox();
            ShowContextEditor(null);
            ShowValidationMessages(null);
            ShowComponentExplorer(null);
            
            // Tabs were added in the order add, properties, validation, explorer;
            // ShowComponentExplorer marks its new tab selected, and this line moves the selection
            // back to the first tab, the toolbox.
            GetDecoratorTabs().SelectedIndex = 0;
        }

        /// <summary>
        /// Raised with empty arguments for every close path, so listeners cannot tell Done from
        /// Cancel or Revert by this event alone.
        /// </summary>
        private void layer_AfterClose(object sender, SilverLayerEventArgs args)
        {
            if (Closed != null) Closed(this, EventArgs.Empty);
        }
        /// <summary>
        /// Created lazily by GetDecorator and reset to null when it closes, so the next
        /// GetDecorator call builds a fresh tool window and its tabs are recreated on demand.
        /// </summary>
        private SilverDecorator decorator = null;

        /// <summary>
        /// Keeps the editor aligned with the preview page on every arrange: the page's rectangle is
        /// mapped into this control's coordinates, then used either as a hole in a clip or as the
        /// editing surface's placement.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            GlobalRectangle page = new GlobalRectangle(pageSurface);
            Rect pageArea = page.GetRect(this);

            //gives a cutout shape
            if (!editMode)
            {
                // The clip has two figures, the whole control and the page rectangle; with
                // FillRule.EvenOdd the area inside both is left out, so the control paints
                // everywhere except over the page. On an 800 by 600 control with the page from
                // 100,50 to 500,350, only that 400 by 300 area is not drawn.
                PathFigure pf1 = new PathFigure();
                pf1.StartPoint = new Point(0, 0);

                PolyLineSegment seg1 = new PolyLineSegment();
                seg1.Points.Add(new Point(finalSize.Width, 0));
                seg1.Points.Add(new Point(finalSize.Width, finalSize.Height));
                seg1.Points.Add(new Point(0, finalSize.Height));
                seg1.Points.Add(new Point(0, 0));
                pf1.Segments.Add(seg1);

                PathFigure pf2 = new PathFigure();
                pf2.StartPoint = new Point(pageArea.Left, pageArea.Top);
                PolyLineSegment seg2 = new PolyLineSegment();
                seg2.Points.Add(new Point(pageArea.Right, pageArea.Top));
                seg2.Points.Add(new Point(pageArea.Right, pageArea.Bottom));
                seg2.Points.Add(new Point(pageArea.Left, pageArea.Bottom));
                seg2.Points.Add(new Point(pageArea.Left, pageArea.Top));
                pf2.Segments.Add(seg2);

                PathGeometry collective = new PathGeometry();
                collective.Figures.Add(pf1);
                collective.Figures.Add(pf2);
                collective.FillRule = FillRule.EvenOdd;

                Clip = collective;
            }
            else
            {
                // In edit mode nothing is cut out, so any earlier cutout clip is dropped.
                if (Clip != null)
                    Clip = null;

                // Margins place surfaceHolder exactly over the page: left and top are the page's
                // offsets, right and bottom the distance from the page's far edges to the
                // control's edges. With an 800 by 600 control and a page from 100,50 to 500,350
                // this gives 100, 50, 300, 250, and the surface gets 400 by 300.
                Thickness margins = new Thickness(pageArea.Left, pageArea.Top, finalSize.Width - pageArea.Right, finalSize.Height - pageArea.Bottom);

                // Margin and size are only assigned when they differ, so an arrange pass does not
                // write the same layout values again.
                if (surfaceHolder.Margin.Left != margins.Left ||
                    surfaceHolder.Margin.Top != margins.Top ||
                    surfaceHolder.Margin.Right != margins.Right ||
                    surfaceHolder.Margin.Bottom != margins.Bottom)
                    surfaceHolder.Margin = margins;

                if (surface.Width != pageArea.Width)
                    surface.Width = pageArea.Width;
                if (surface.Height != pageArea.Height)
                    surface.Height = pageArea.Height;

            }

            return base.ArrangeOverride(finalSize);
        }

        #region Events
        /// <summary>
        /// Makes the editor controls visible and gives the editing surface its mouse handlers. The
        /// left-button-down handler is added with handledEventsToo set to true, so presses already
        /// handled by components inside the surface still start a drag or selection.
        /// </summary>
        private void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            surfaceHolder.Visibility = Visibility.Visible;
            btnDone.Visibility = Visibility.Visible;
            btnCancel.Visibility = Visibility.Visible;
            btnRevert.Visibility = Visibility.Visible;


            // The editor reports the same designer information as the preview it covers.
            this.DesignerInformation = pageSurface.DesignerInformation;
            
            surfaceHolder.AddHandler(Border.MouseLeftButtonDownEvent,
                                     new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
            surfaceHolder.MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
            surfaceHolder.MouseRightButtonDown += new MouseButtonEventHandler(OnPresenterMouseRightButtonDown);
            surfaceHolder.MouseRightButtonUp += new MouseButtonEventHandler(OnPresenterMouseRightButtonUp);
            surfaceHolder.MouseMove += new MouseEventHandler(OnMouseMove);

            editMode = true;
            this.TabNavigation = KeyboardNavigationMode.Cycle;
            Focus();
            // The watcher is created before the component events are wired, since
            // surface_ComponentAdded adds sources to it.
            watcher = new Common.Validation.ValidationWatcher();
            // Added and removed handlers are attached before Deserialie, so any ComponentAdded
            // raised while loading LastLoadedData gets a validation source; ComponentSelected is
            // attached only after loading.
            surface.ComponentAdded += new SilverFormContainerEventHandler(surface_ComponentAdded);
            surface.ComponentRemoved += new SilverFormContainerEventHandler(surface_ComponentRemoved);

            surface.Deserialie(pageSurface.LastLoadedData);

            surface.ComponentSelected += new SilverFormContainerEventHandler(OnSurfaceComponentSelected);
            // Makes ArrangeOverride run again with editMode true, placing surfaceHolder over the
            // page.
            InvalidateArrange();

        }
        /// <summary>
        /// Builds a new property grid context for the selected component through reflection; a null
        /// target clears it. The ContextBuilder setter pushes the result into the properties tab.
        /// </summary>
        private void OnSurfaceComponentSelected(ISilverFormContainer sender, SilverFormContainerEventArgs args)
        {
            if (args.Target != null)
            {
                this.ContextBuilder = new KnownContextBuilder(new ReflectionContextProvider(args.Target));
            }
            else
                this.ContextBuilder = null;

        }

        /// <summary>
        /// Each added component gets its own validation source that reports into the shared
        /// "validation" adorner layer.
        /// </summary>
        private void surface_ComponentAdded(ISilverFormContainer sender, SilverFormContainerEventArgs args)
        {
            watcher.AddSource(new ComponentValidationWatcher(args.Target, GetAdornerLayer("validation")));
        }
        private void surface_ComponentRemoved(ISilverFormContainer sender, SilverFormContainerEventArgs args)
        {
            // Removal matches by component identity, dropping the watcher created for that
            // component in surface_ComponentAdded.
            watcher.RemoveSources(x => x is ComponentValidationWatcher && ((ComponentValidationWatcher) x).Component == args.Target);
        }

        /// <summary>
        /// Detaches the left-button and move handlers from surfaceHolder, and sets ContextBuilder
        /// to null only when one is set, which also clears it from any property grid still showing
        /// it.
        /// </summary>
        public void Dispose()
        {
            surfaceHolder.RemoveHandler(Border.MouseLeftButtonDownEvent,
                                        new MouseButtonEventHandler(OnMouseLeftButtonDown));
            surfaceHolder.MouseLeftButtonUp -= new MouseButtonEventHandler(OnMouseLeftButtonUp);
            surfaceHolder.MouseMove -= new MouseEventHandler(OnMouseMove);

            if (currentContextBuilder != null)
                ContextBuilder = null;
        }

        /// <summary>
        /// While in edit mode Hide leaves the layer open; the button handlers close it instead.
        /// </summary>
        public void Hide()
        {
            if (editMode)
                return;

            if (layer != null)
                layer.Close();
        }

        public event EventHandler Closed;
        #endregion

        #region Button Event Handlers
        /// <summary>
        /// The whole editing surface is serialized and stored as a local page keyed by the
        /// preview's ElementRegistrationId, then the layer is closed, which raises Closed.
        /// </summary>
        private void OnDoneButtonClick(object sender, RoutedEventArgs e)
        {
            var serializedData = ObjectGraphSerializer.Serialize(surface);
            LocalServicesHelper.LocalPagesService.StoreLocalPage(pageSurface.DesignerInformation.ElementRegistrationId, serializedData);
            layer.Close();
        }

        /// <summary>
        /// Removes any stored local page for this element and closes without saving the surface;
        /// the menu item argument is not read, which lets OnRevertButtonClick pass null.
        /// </summary>
        private void RevertToShared(ContextMenuItem item)
        {
            LocalServicesHelper.LocalPagesService.RemoveLocalPage(pageSurface.DesignerInformation.ElementRegistrationId);
            layer.Close();
        }

        /// <summary>
        /// Closes without storing anything, so edits made on the surface are not saved.
        /// </summary>
        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            layer.Close();
        }
        #endregion

        #region Decorator handling
        /// <summary>
        /// Returns the single tool window, creating it on first use: 250 by 400 in the top-left
        /// corner with a 10 pixel margin, minimizable but not closable by the user, and added to
        /// LayoutRoot.
        /// </summary>
        private SilverDecorator GetDecorator()
        {
            if (decorator != null)
                return decorator;

            decorator = new InlinePageDesignerDecorator();
            decorator.Width = 250;
            decorator.Height = 400;
            decorator.Margin = new Thickness(10, 10, 10, 10);
            decorator.HorizontalAlignment = HorizontalAlignment.Left;
            decorator.VerticalAlignment = VerticalAlignment.Top;
            decorator.CanClose = false;
            decorator.CanMinimize = true;
            decorator.Closed += new EventHandler(decorator_Closed);
            decorator.Title = "Toolbox";
            LayoutRoot.Children.Add(decorator);
            return decorator;
        }
        /// <summary>
        /// Makes sure the tool window holds a tab control, replacing any other content with a
        /// themed SilverTabControl; every tab-showing method finds its tab through here.
        /// </summary>
        private TabControl GetDecoratorTabs()
        {
            SilverDecorator dec = GetDecorator();

            if (!(dec.Content is TabControl))
            {
                dec.Content = new SilverTabControl();
                ThemeManager.SetStyleKey((DependencyObject)dec.Content, "SilverTabControl");
            }
            return (TabControl)dec.Content;
        }

        /// <summary>
        /// Removing and clearing the field lets GetDecorator and GetDecoratorTabs start over with
        /// an empty window.
        /// </summary>
        void decorator_Closed(object sender, EventArgs e)
        {
            LayoutRoot.Children.Remove(decorator);
            decorator = null;
        }
        #endregion

        #region Showing Components
        private void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            ShowComponentToolbox();
        }

        private ISilverNodeModel rootToolbox = null;
        /// <summary>
        /// Tabs are found by their string Tag, so calling this again reuses the "add" tab and only
        /// rebuilds its tree when the content is not a SilverTree. The tree's drag events drive the
        /// toolbox drag handlers further down.
        /// </summary>
        private void ShowComponentToolbox()
        {
            TabControl dec = GetDecoratorTabs();
            TabItem ti = dec.Items.OfType<TabItem>().FirstOrDefault(t => t.Tag is string && (string)(t.Tag) == "add");

            if (ti == null)
            {
                ti = new TabItem() { Tag = "add" };
                TranslationHelper.SetTranslationKey(ti, "Add Items");
                dec.Items.Add(ti);
            }

            if (!(ti.Content is SilverTree))
            {
                SilverTree tree = new SilverTree() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
                tree.DragStart += new SilverTreeDragEventHandler(OnToolboxDragStart);
                tree.DragMove += new SilverTreeDragEventHandler(OnToolboxDragMove);
                tree.DragEnd += new SilverTreeDragEventHandler(OnToolboxDragEnd);
                ThemeManager.SetStyleKey(tree, "ModernTree_OnDark");

                ti.Content = tree;
                tree.RootModelNode = GetToolboxRootNode();
            }
        }

        /// <summary>
        /// The toolbox root is built once, for elementType and the folder current at that time, and
        /// reused afterwards even when the tree is rebuilt.
        /// </summary>
        private ISilverNodeModel GetToolboxRootNode()
        {
            if (rootToolbox != null)
                return rootToolbox;

            rootToolbox = new ToolboxRootNode(elementType, LocalServicesHelper.NavigationService.CurrentFolderId);

            return rootToolbox;
        }

        #endregion

        #region Surface Dragging
        /// <summary>
        /// State for a surface drag: a non-null mouseDownLocation marks a press in progress,
        /// mouseDownOffset is the grab point inside the component, mouseDownContainer is where the
        /// component came from, and feedbackOnInitialLocation says hover feedback is shown on that
        /// original container.
        /// </summary>
        private GlobalPoint mouseDownLocation = null;
        private Point? mouseDownOffset = null;
        private ISilverFormComponent mouseDownSource = null;
        private ISilverFormContainer mouseDownContainer = null;
        private bool moveStarted = false;
        private bool feedbackOnInitialLocation = false;
        /// <summary>
        /// Key for the copy-paste store and the toolbox root, so copies made here are only pasted
        /// where the same key is used.
        /// </summary>
        private string elementType = "pageelement";

        /// <summary>
        /// A press on a component starts a drag and marks the event handled; presses on empty areas
        /// do nothing here.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ISilverFormComponent source = surface.GetComponent(e);

            if (source != null)
            {
                StartComponentDrag(source, ((GlobalPoint)e).GetPointOnElement(this));
                e.Handled = true;
            }
        }

        #region Stupid Icky Hack
        /// <summary>
        /// Records the press without moving anything; the component is only detached on the first
        /// mouse move. The grab offset is the press point in the component's own coordinates plus
        /// one pixel each way, so a press at 30,20 inside it gives 31,21. If the source is not a
        /// FrameworkElement only mouseDownSource is set and mouseDownLocation is left as it was.
        /// </summary>
        internal void StartComponentDrag(ISilverFormComponent source, GlobalPoint location)
        {
            mouseDownSource = source;

            FrameworkElement el = source as FrameworkElement;

            if (el != null)
            {
                // Capturing on surfaceHolder keeps move and up events arriving while the pointer
                // leaves the surface during the drag.
                bool capture = surfaceHolder.CaptureMouse();
                mouseDownLocation = location;
                Point p = location.GetPoint(el);
                mouseDownOffset = new Point(p.X + 1, p.Y + 1);
                moveStarted = false;
            }
        }
        #endregion
        /// <summary>
        /// Does nothing unless a press was recorded; the root container is never dragged.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDownLocation == null)
                return;

            ISilverFormComponent source = mouseDownSource;

            if (source != null && source != surface.RootContainer)
            {
                FrameworkElement faSource = source as FrameworkElement;
                if (faSource == null)
                    return;

                // On the first move the component is taken out of its container and parented to
                // LayoutRoot, spanning all rows and columns and aligned top-left, so its render
                // transform positions it from LayoutRoot's origin. The selection adorner is
                // cleared first and the original container remembered for a possible return.
                if (!moveStarted)
                {
                    moveStarted = true;
                    feedbackOnInitialLocation = false;
                    surface.SetAdornedChild(null);
                    mouseDownContainer = source.Container;
                    source.Container.RemoveChild(source);

                    Panel panel = LayoutRoot;

                    if (panel != null)
                    {
                        panel.Children.Add(faSource);

                        if (panel is Grid)
                        {
                            Grid g = (Grid)panel;
                            Grid.SetColumnSpan(faSource, Math.Max(1, g.ColumnDefinitions.Count));
                            Grid.SetRowSpan(faSource, Math.Max(1, g.RowDefinitions.Count));
                        }
                    }

                    faSource.HorizontalAlignment = HorizontalAlignment.Left;
                    faSource.VerticalAlignment = VerticalAlignment.Top;
                }

                // The component follows the pointer minus the grab offset: with the pointer at
                // 200,150 in LayoutRoot and an offset of 31,21 it is drawn at 169,129.
                Point loc = e.GetPosition(LayoutRoot);
                faSource.RenderTransform = new TranslateTransform()
                {
                    X = loc.X - mouseDownOffset.Value.X,
                    Y = loc.Y - mouseDownOffset.Value.Y
                };
                // When the surface returns false for the current spot, feedback is shown on the
                // original container at the original press point and the flag records this; once
                // the surface returns true again, that fallback feedback is hidden.
                if (!surface.ShowHoverFeedback(source, e, mouseDownOffset ?? new Point()))
                {
                    feedbackOnInitialLocation = true;
                    mouseDownContainer.ShowHoverFeedback(mouseDownSource, mouseDownLocation, mouseDownOffset ?? new Point());
                }
                else if (feedbackOnInitialLocation)
                {
                    mouseDownContainer.HideHoverFeedback();
                    feedbackOnInitialLocation = false;
                }
            }
        }

        /// <summary>
        /// Releases capture and, if the component was moved, puts it into a container: the original
        /// one at the original point when the fallback feedback was active, otherwise the container
        /// under the pointer. It is removed from LayoutRoot before AddChild, since an element can
        /// have only one visual parent.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mouseDownLocation == null)
                return;

            ISilverFormComponent comp = mouseDownSource;

            if (comp == null)
                return;

            surfaceHolder.ReleaseMouseCapture();
            if (moveStarted)
            {
                FrameworkElement source = comp as FrameworkElement;

                if (source == null)
                    return;

                source.RenderTransform = null;
                surface.SetAdornedChild(null);
                GlobalPoint loc = ((GlobalPoint)e).GetPointOnElement(this);
                ISilverFormContainer container = null;
                if (feedbackOnInitialLocation)
                {
                    container = mouseDownContainer;
                    loc = mouseDownLocation;
                    mouseDownContainer.HideHoverFeedback();
                }
                else
                {
                    container = surface.GetContainer(loc);
                    surface.HideHoverFeedback();
                }
                Panel panel = LayoutRoot;

                if (panel != null)
                {
                    if (panel.Children.Contains(source))
                    {
                        panel.Children.Remove(source);
                    }
                }

                if (container != null)
                {
                    container.AddChild(comp, loc, mouseDownOffset.Value);
                }
            }

            // All drag state is reset and the component is selected, so a press and release
            // without movement just selects it.
            mouseDownLocation = null;
            mouseDownContainer = null;
            mouseDownOffset = null;
            mouseDownSource = null;
            moveStarted = false;
            feedbackOnInitialLocation = false;

            surface.SetAdornedChild(comp);

            e.Handled = true;
        }

        #endregion

        #region Context Menu
        private GlobalPoint mouseRightButtonLocation = null;

        /// <summary>
        /// Records a position only when the press lands on a component, in root-visual coordinates
        /// so it can be mapped into this control on release.
        /// </summary>
        private void OnPresenterMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (surface.GetComponent(e) != null)
            {
                mouseRightButtonLocation = ((GlobalPoint)e).GetRootVisualPoint();
                e.Handled = true;
            }
        }

        private void OnPresenterMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mouseRightButtonLocation == null)
                return;

            Point loc = mouseRightButtonLocation.GetPoint(this);
            mouseRightButtonLocation = null;
            Point up = e.GetPosition(this);

            // The menu opens only for a click without movement; any difference between press and
            // release positions, even a fraction of a pixel, cancels it.
            if (loc.X != up.X || loc.Y != up.Y)
                return;

            ISilverFormComponent target = surface.GetComponent(e);

            if (target != null)
            {
                ShowComponentContextMenu(target);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Builds the actions menu for one component: a parent-selection item, Delete, Copy, Cut,
        /// Paste for pasteable containers, and the component's own instance and menu actions found
        /// by reflection. A null target hides any open menu.
        /// </summary>
        private void ShowComponentContextMenu(ISilverFormComponent target)
        {
            if (target == null)
            {
                ContextMenuView.HideMenu();
            }
            else
            {
                ContextMenuItem parentItem = new ContextMenuItem();
                ISilverFormContainer parent = target.Container;

                // The first item depends on nesting: a component with no container offers "Select
                // Surface", one whose container has no container of its own offers "Select Root
                // Container", and deeper ones name their parent.
                if (parent == null)
                {
                    parentItem.Label = "Select Surface";
                    parentItem.Disabled = false;
                    parentItem.Click += new Action<ContextMenuItem>(OnMenuItemSelectSurfaceClick);
                }
                else
                {
                    if (parent.Container != null)
                        parentItem.Label = string.Format("Select Parent [{0}]", parent.ToString());
                    else
                        parentItem.Label = "Select Root Container";

                    parentItem.Disabled = false;
                    parentItem.Click += new Action<ContextMenuItem>(OnMenuItemSelectParentClick);
                    parentItem.Tag = parent;
                }

                ContextMenuItem deleteItem = new ContextMenuItem();
                deleteItem.Label = "Delete";

                if (target != null && target.Container == null)
                {
                    deleteItem.Disabled = true; // Can't remove root
                }
                else
                {
                    deleteItem.Disabled = false;
                    deleteItem.Tag = target;
                    deleteItem.Click += new Action<ContextMenuItem>(OnMenuItemDeleteClick);
                }

                ContextMenuItem copyItem = new ContextMenuItem();
                copyItem.Label = "Copy";
                copyItem.Disabled = false;
                copyItem.Tag = target;
                copyItem.Click += new Action<ContextMenuItem>(OnMenuItemCopyClick);

                ContextMenuItem cutItem = new ContextMenuItem();
                cutItem.Label = "Cut";
                cutItem.Disabled = false;
                cutItem.Tag = target;
                cutItem.Click += new Action<ContextMenuItem>(OnMenuItemCutClick);

                List<ContextMenuItem> items = new List<ContextMenuItem>(new ContextMenuItem[]{
                    parentItem,
                    deleteItem,
                    ContextMenuItem.SeparatorItem,
                    copyItem,
                    cutItem});

                // Paste appears only on containers that accept pastes, and is enabled only while
                // the copy-paste store holds a component under elementType.
                if (target is ISilverFormContainer && ((ISilverFormContainer)target).CanPaste)
                {
                    ContextMenuItem pasteItem = new ContextMenuItem();
                    pasteItem.Label = "Paste";
                    if (CopyPasteProvider.HasStoredComponent(elementType))
                    {
                        pasteItem.Disabled = false;
                        pasteItem.Tag = target;
                        pasteItem.Click += new Action<ContextMenuItem>(OnMenuItemPasteClick);
                    }
                    else
                    {
                        pasteItem.Disabled = true;
                    }
                    items.Add(pasteItem);
                }

                IContextProvider provider = new ReflectionContextProvider(target);
                ObjectEditorInformation info = provider.GetObjectEditors();

                if (info != null && info.Editors != null && info.Editors.Length > 0)
                {
                    items.Add(ContextMenuItem.SeparatorItem);

                    foreach (EditorInformation item in info.Editors)
                    {
                        // Only InstanceAction and MenuAction editors become menu entries; each
                        // entry carries the provider and editor together in its Tag for
                        // OnMenuItemObjectActionClick.
                        if (item.EditorType != ObjectEditorType.InstanceAction
                            && item.EditorType != ObjectEditorType.MenuAction)
                            continue;

                        items.Add(new ContextMenuItem(item.Name, string.Empty, OnMenuItemObjectActionClick, false) { Tag = new Storage<IContextProvider, EditorInformation>(provider, item) });
                    }
                }

                // The menu is shown when at least one item is enabled; it sticks to the target
                // with a 10 pixel offset and keeps the provider in its Tag so hiding it ends the
                // edit. Otherwise the edit is cancelled at once and any open menu hidden.
                if (!items.All(item => item.Disabled))
                {
                    ContextMenuView menu = new ContextMenuView(items);
                    menu.HorizontalAlignment = HorizontalAlignment.Right;
                    menu.VerticalAlignment = VerticalAlignment.Center;
                    menu.StickTo = GlobalRelativePoint.Create((UIElement)target, -10, double.NaN, double.NaN, double.NaN);
                    menu.HasRightConnector = true;
                    menu.HasCloseButton = true;
                    menu.AutoCloseMenu = true;
                    menu.AutoHideMenu = true;
                    menu.Title = "Actions";
                    menu.Tag = provider;
                    menu.MenuHidden += new ContextMenuHiddenEventHandler(OnComponentContextMenuHidden);
                    menu.Show();
                }
                else
                {
                    provider.EditComplete(EditCompleteType.Cancel);
                    ContextMenuView.HideMenu();
                }
            }
        }

        /// <summary>
        /// Every hidden menu calls EditComplete with Cancel on the provider it carries, so the
        /// reflection context opened for the menu is closed however the menu went away.
        /// </summary>
        private void OnComponentContextMenuHidden(object sender, EventArgs e)
        {
            if (sender is ContextMenuView)
            {
                ContextMenuView menu = (ContextMenuView)sender;

                if (menu.Tag is IContextProvider)
                {
                    ((IContextProvider)menu.Tag).EditComplete(EditCompleteType.Cancel);
                }
            }
        }

        private void OnMenuItemSelectSurfaceClick(ContextMenuItem item)
        {
            SelectSurface();
        }

        /// <summary>
        /// Runs the chosen action through ObjectEditorHelper with this control's ISilverContext and
        /// the provider built when the menu opened.
        /// </summary>
        private void OnMenuItemObjectActionClick(ContextMenuItem item)
        {
            if (item != null && item.Tag is Storage<IContextProvider, EditorInformation>)
            {
                Storage<IContextProvider, EditorInformation> material = (Storage<IContextProvider, EditorInformation>)item.Tag;
                ObjectEditorHelper.ExecuteObjectEditor(material.Second, this.GetProvidedStuff<ISilverContext>(), material.First, null);
            }
        }

        /// <summary>
        /// The container is selected before the component is removed, so the selection does not
        /// stay on a component that is no longer on the surface.
        /// </summary>
        private void OnMenuItemDeleteClick(ContextMenuItem item)
        {
            if (item != null && item.Tag is ISilverFormComponent)
            {
                ISilverFormComponent component = (ISilverFormComponent)item.Tag;

                if (component.Container == null)
                    return; // Can't remove root container

                surface.SetAdornedChild(component.Container);
                component.Container.RemoveChild(component);
            }
        }

        private void OnMenuItemCopyClick(ContextMenuItem item)
        {
            if (item.Tag is ISilverFormComponent)
            {
                CopyPasteProvider.SetStoredComponent(elementType, (ISilverFormComponent)item.Tag);
            }
        }

        /// <summary>
        /// Cut is Copy followed by Delete on the same Tag, so the store keeps the component that
        /// was removed.
        /// </summary>
        private void OnMenuItemCutClick(ContextMenuItem item)
        {
            OnMenuItemCopyClick(item);
            OnMenuItemDeleteClick(item);
        }

        /// <summary>
        /// The conditions from menu building are checked again at click time, so a click does
        /// nothing if the target no longer accepts pastes or the store is empty.
        /// </summary>
        private void OnMenuItemPasteClick(ContextMenuItem item)
        {
            if (item.Tag is ISilverFormContainer && ((ISilverFormContainer)item.Tag).CanPaste && CopyPasteProvider.HasStoredComponent(elementType))
            {
                ((ISilverFormContainer)item.Tag).Paste(CopyPasteProvider.GetStoredComponent(elementType));
            }
        }

        /// <summary>
        /// The Tag holds the parent container; a parent with no container of its own is the root
        /// and goes through SelectRootContainer.
        /// </summary>
        private void OnMenuItemSelectParentClick(ContextMenuItem item)
        {
            if (item != null && item.Tag is ISilverFormComponent)
            {
                ISilverFormComponent component = (ISilverFormComponent)item.Tag;

                if (component is ISilverFormContainer && ((ISilverFormContainer)component).Container == null)
                    SelectRootContainer();
                else
                    surface.SetAdornedChild(component);
            }
        }

        #endregion

        #region ISilverFormSurfaceHandler members
        /// <summary>
        /// Clears the adorned child and points the property grid at the surface object itself.
        /// </summary>
        internal void SelectSurface()
        {
            surface.SetAdornedChild(null);
            ContextBuilder = new KnownContextBuilder(new ReflectionContextProvider(surface));
        }

        internal void SelectRootContainer()
        {
            surface.SetAdornedChild(surface.RootContainer);
        }
        #endregion

        #region Handling Toolbox Drags
        /// <summary>
        /// Only nodes implementing ISilverFormToolboxNode produce a drag view; the element they
        /// create is the component that gets dropped.
        /// </summary>
        private FrameworkElement CreateToolboxNodeDragView(ISilverNodeModel nodeModel)
        {


            if (nodeModel is ISilverFormToolboxNode)
                return ((ISilverFormToolboxNode)nodeModel).CreateElement(this);
            else
                return null;
        }

        /// <summary>
        /// Half of the drag element's rendered size, updated on every move and reused at the drop,
        /// so the component is placed with its centre at the pointer; a 100 by 40 element gives
        /// 50,20.
        /// </summary>
        private Point lastToolboxDragOffset = new Point(0, 0);

        private void OnToolboxNodeDragMove(FrameworkElement dragElement, Point dragLocation)
        {
            if (dragElement is ISilverFormComponent)
            {
                lastToolboxDragOffset = new Point(dragElement.RenderSize.Width / 2, dragElement.RenderSize.Height / 2);
                surface.ShowHoverFeedback((ISilverFormComponent)dragElement, new GlobalPoint(this, dragLocation), lastToolboxDragOffset);
            }
        }

        /// <summary>
        /// The new component is added only when a container lies under the drop point and the
        /// surface's hover check returns true there; it is then selected. Hover feedback is hidden
        /// in every case.
        /// </summary>
        private void OnToolboxNodeDragEnd(FrameworkElement dragElement, ISilverNodeModel nodeModel, Point dragLocation)
        {
            if (dragElement is ISilverFormComponent)
            {
                GlobalPoint loc = new GlobalPoint(this, dragLocation);
                ISilverFormContainer container = surface.GetContainer(loc);

                if (container != null && surface.ShowHoverFeedback((ISilverFormComponent)dragElement, new GlobalPoint(this, dragLocation), lastToolboxDragOffset))
                {
                    ISilverFormComponent component = (ISilverFormComponent)dragElement;
                    container.AddChild(component, loc, lastToolboxDragOffset);
                    surface.SetAdornedChild(component);
                }
            }


            surface.HideHoverFeedback();
        }

        /// <summary>
        /// Subclasses can turn off the yellow frame drawn around toolbox drag views.
        /// </summary>
        protected virtual bool ShowAddBorderOnDrag
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// drag is the element placed in LayoutRoot, either the frame or the view itself, and
        /// dragChild is always the component view; both are null when no toolbox drag is running.
        /// </summary>
        private FrameworkElement drag = null;
        private FrameworkElement dragChild = null;
        /// <summary>
        /// The drag view is parented to LayoutRoot over all rows and columns, aligned top-left and
        /// translated so its centre sits at the pointer; a pointer at 300,200 with a 100 by 40 view
        /// gives a translation of 250,180.
        /// </summary>
        private void OnToolboxDragStart(object sender, SilverTreeDragEventArgs args)
        {
            if (args.Node == null)
                return;

            FrameworkElement dragView = CreateToolboxNodeDragView(args.NodeModel);

            if (dragView == null)
                return;

            if (ShowAddBorderOnDrag)
            {
                Border border = new Border();
                border.Child = dragChild = dragView;
                border.Background = new SolidColorBrush(Colors.Transparent);
                border.BorderBrush = new SolidColorBrush(Colors.Yellow);
                border.BorderThickness = new Thickness(2);
                border.HorizontalAlignment = HorizontalAlignment.Left;
                border.VerticalAlignment = VerticalAlignment.Top;
                Grid.SetColumnSpan(border, Math.Max(1, LayoutRoot.ColumnDefinitions.Count));
                Grid.SetRowSpan(border, Math.Max(1, LayoutRoot.RowDefinitions.Count));
                drag = border;
            }
            else
            {
                dragView.HorizontalAlignment = HorizontalAlignment.Left;
                dragView.VerticalAlignment = VerticalAlignment.Top;
                Grid.SetColumnSpan(dragView, Math.Max(1, LayoutRoot.ColumnDefinitions.Count));
                Grid.SetRowSpan(dragView, Math.Max(1, LayoutRoot.RowDefinitions.Count));
                drag = dragChild = dragView;
            }

            TranslateTransform t = new TranslateTransform();
            Point p = args.GetCurrentLocation(LayoutRoot);
            t.X = p.X - dragView.RenderSize.Width / 2;
            t.Y = p.Y - dragView.RenderSize.Height / 2;

            drag.RenderTransform = t;
            LayoutRoot.Children.Add(drag);
        }

        /// <summary>
        /// The element follows the pointer centred, and hover feedback is computed from the pointer
        /// position relative to this control.
        /// </summary>
        private void OnToolboxDragMove(object sender, SilverTreeDragEventArgs args)
        {
            if (drag == null)
                return;

            TranslateTransform t = new TranslateTransform();
            Point p = args.GetCurrentLocation(LayoutRoot);
            t.X = p.X - drag.RenderSize.Width / 2;
            t.Y = p.Y - drag.RenderSize.Height / 2;
            drag.RenderTransform = t;

            OnToolboxNodeDragMove(dragChild, args.GetCurrentLocation(this));
        }

        private void OnToolboxDragEnd(object sender, SilverTreeDragEventArgs args)
        {
            if (drag == null)
                return;

            // The view is taken out of its frame, or its grid spans cleared, before the drop
            // handler runs, so it can be added to a form container.
            if (drag is Border && ShowAddBorderOnDrag)
            {
                ((Border)drag).Child = null;
            }
            else
            {
                drag.ClearValue(Grid.ColumnSpanProperty);
                drag.ClearValue(Grid.RowSpanProperty);
            }

            // Errors from the drop are logged rather than rethrown, so the drag element is still
            // removed from LayoutRoot and both fields reset.
            try
            {
                OnToolboxNodeDragEnd(dragChild, args.NodeModel, args.GetCurrentLocation(this));
            }
            catch (Exception e)
            {
                e.LogFatal();
            }
            LayoutRoot.Children.Remove(drag);

            drag = null;
            dragChild = null;
        }

        #endregion
        private void OnRevertButtonClick(object sender, RoutedEventArgs e)
        {
            RevertToShared(null);
        }
        
        #region Showing Information
        #region Explorer
        private ISilverNodeModel rootExplorer = null;
        /// <summary>
        /// Same find-or-create pattern as the other tabs, keyed "explorer"; a newly created tab is
        /// selected, and its tree lists the surface's components from a cached InspectorRootNode.
        /// </summary>
        private void ShowComponentExplorer(ContextMenuItem item)
        {
            TabControl decorator = GetDecoratorTabs();
            TabItem ti = decorator.Items.OfType<TabItem>().FirstOrDefault(t => t.Tag is string && (string)(t.Tag) == "explorer");
            if (ti == null)
            {
                ti = new TabItem() { Tag = "explorer" };
                TranslationHelper.SetTranslationKey(ti, "Explorer");
                decorator.Items.Add(ti);
                ti.IsSelected = true;
            }
            if (!(ti.Content is SilverTree))
            {
                SilverTree tree = new SilverTree() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
                tree.SelectedNodeChanged += new SilverTreeNodeEventHandler(OnSelectedExplorerNodeChanged);
                ThemeManager.SetStyleKey(tree, "ClassicTree_OnDark");
                ti.Content = tree;
                tree.RootModelNode = GetComponentRootNode();
            }
        }

        /// <summary>
        /// Maps explorer nodes to surface selection: a component node selects its component, the
        /// surface node clears the selection and the root container node selects the root
        /// container.
        /// </summary>
        private void OnSelectedExplorerNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            if (args.NodeModel is ISilverComponentNode)
            {
                ISilverFormComponent component = ((ISilverComponentNode)args.NodeModel).Component;
                surface.SetAdornedChild(component);
            }
            else if (args.NodeModel is InspectorSurfaceNode)
            {
                surface.SetAdornedChild(null);
            }
            else if (args.NodeModel is InspectorRootContainerNode)
            {
                surface.SetAdornedChild(surface.RootContainer);
            }
        }

        private ISilverNodeModel GetComponentRootNode()
        {
            if (rootExplorer != null)
                return rootExplorer;

            rootExplorer = new InspectorRootNode(surface);
            return rootExplorer;
        }
        #endregion

        #region Validation messages
        /// <summary>
        /// The messages list listens on the watcher's notification bus, so it needs the watcher
        /// created in OnEditButtonClick.
        /// </summary>
        private void ShowValidationMessages(ContextMenuItem item)
        {
            TabControl decorator = GetDecoratorTabs();
            TabItem ti = decorator.Items.OfType<TabItem>().FirstOrDefault(t => t.Tag is string && (string)(t.Tag) == "validation");

            if (ti == null)
            {
                ti = new TabItem() { Tag = "validation" };
                TranslationHelper.SetTranslationKey(ti, "Messages");
                decorator.Items.Add(ti);
            }

            if (!(ti.Content is Welnotec.Designers.Common.MessageList))
            {
                Common.MessageList msgs = new Welnotec.Designers.Common.MessageList();
                ti.Content = msgs;
                msgs.NotificationBusId = watcher.NotificationBusId;
            }
        }
        #endregion

        #region Context editing
        /// <summary>
        /// If a context builder was set before this tab existed, the new property grid receives it
        /// straight away.
        /// </summary>
        private void ShowContextEditor(ContextMenuItem item)
        {
            TabControl decorator = GetDecoratorTabs();
            TabItem ti = decorator.Items.OfType<TabItem>().FirstOrDefault(t => t.Tag is string && (string)(t.Tag) == "properties");

            if (ti == null)
            {
                ti = new TabItem() { Tag = "properties" };
                TranslationHelper.SetTranslationKey(ti, "Properties");
                decorator.Items.Add(ti);
            }

            if (!(ti.Content is ContextEditor))
            {
                ContextEditor propGrid = new ContextEditor();
                propGrid.ShowOkCancelButtons = false; // We just selectively apply changes, so it'll cancel it out.
                ti.Content = propGrid;
                if (currentContextBuilder != null)
                    propGrid.SetContextBuilder(currentContextBuilder);
            }
        }

        /// <summary>
        /// Kept even when no property grid exists, so ShowContextEditor can apply it later.
        /// </summary>
        private ContextBuilder currentContextBuilder = null;
        /// <summary>
        /// The setter pushes the builder into every ContextEditor in the tool window's tabs and
        /// selects each one's tab; with no decorator it only stores the value.
        /// </summary>
        private ContextBuilder ContextBuilder
        {
            set
            {
                currentContextBuilder = value;
                if (decorator != null)
                {
                    TabControl tabs = decorator != null ? decorator.Content as TabControl : null;
                    if (tabs != null)
                    {
                        foreach (ContextEditor propGrid in tabs.Items.OfType<TabItem>().Select(ti => ti.Content).OfType<ContextEditor>())
                        {
                            propGrid.SetContextBuilder(currentContextBuilder);
                            TabItem ti = propGrid.GetProvidedStuff<TabItem>();
                            if (ti != null)
                                ti.IsSelected = true;
                        }
                    }
                }
            }
        }
        #endregion

        #endregion

        #region interface members

        /// <summary>
        /// Nothing is done with the worker.
        /// </summary>
        public void Initialize(IBackgroundWorker worker)
        {
        }
        #endregion
        #region IFormDesignerContext Members

        /// <summary>
        /// LayoutRoot also hosts dragged components, toolbox drag views, adorner layers and the
        /// tool window.
        /// </summary>
        public Panel RootPanel
        {
            get
            {
                return LayoutRoot;
            }
        }

        public bool IsDesigner
        {
            get
            {
                return true;
            }
        }

        public DesignerInformation DesignerInformation { get; set; }
        #endregion
        #region IAdornerLayerProvider Members

        /// <summary>
        /// Returns default(T), which is null for these class types, and creates nothing; layers are
        /// obtained through GetAdornerLayer.
        /// </summary>
        public T CreateAdornerLayer<T>(string id) where T : FrameworkElement, IAdornerLayer, new()
        {
            return default(T);
        }

        /// <summary>
        /// Adorner layers are looked up by id among LayoutRoot's children and created on first
        /// request. The id is kept in Tag, as "selection layer" is no valid WPF Name.
        /// The same id always gives back the same layer.
        /// </summary>
        public IAdornerLayer GetAdornerLayer(string id)
        {
            AdornerLayer al = LayoutRoot.Children.OfType<AdornerLayer>().FirstOrDefault(a => Equals(a.Tag, id));
            if (al == null)
            {
                al = new AdornerLayer();
                al.HorizontalAlignment = HorizontalAlignment.Stretch;
                al.VerticalAlignment = VerticalAlignment.Stretch;
                al.Tag = id;
                LayoutRoot.Children.Add(al);
            }
            return al;
        }

        #endregion
        #region IFormDesignerContext Members

        private ValidationWatcher watcher = null;

        /// <summary>
        /// No quick-add handler is provided; the getter returns null.
        /// </summary>
        public IFormQuickAddHandler QuickAddHandler
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Selection is the surface's adorned child, which is also what SelectedComponent reads
        /// back.
        /// </summary>
        public void SelectComponent(ISilverFormComponent component)
        {
            surface.SetAdornedChild(component);
        }

        public ISilverFormComponent SelectedComponent
        {
            get
            {
                return surface.GetAdornedChild();
            }
        }

        /// <summary>
        /// Rebuilds the property grid context for the current selection by replaying the selection
        /// handler.
        /// </summary>
        public void RefreshContextEditor()
        {
            OnSurfaceComponentSelected(null, new SilverFormContainerEventArgs(SelectedComponent));
        }

        #endregion


        #region ISilverContext Members

        /// <summary>
        /// Returns the preview surface passed to the constructor, not the editing surface named
        /// surface.
        /// </summary>
        public ISilverFormSurface GetProvidedStuff()
        {
            return pageSurface;
        }

        #endregion
    }
}
