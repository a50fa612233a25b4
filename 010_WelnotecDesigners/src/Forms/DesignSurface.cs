/*
 * Hosts the root layout container of a form being designed and keeps the surface's own bookkeeping
 * in step with it. Setting RootContainer or RootContainerType detaches the current root, running
 * removal callbacks for its children, then attaches a new one and wires ComponentAdded and
 * ComponentRemoved. Through that wiring each added subtree is initialized, registered with the
 * shared validationWatcher and watched for outcome-name changes. Selection adorners, hover
 * feedback and hit testing by point all work from the root held in the root field. Component setup
 * is held back until the surface has loaded and while deserialization runs; DesignSurface_Loaded
 * or Deserialie then replays it for the root's children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using DecisionsFramework.Utilities.Data;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Designers.Forms.Containers;
using Welnotec.Designers.Forms.Containers.Internals;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Properties;
using Welnotec.Designers.Common.Validation;
using DecisionsFramework;
using NorbeTix.UI.Adorners;

namespace Welnotec.Designers.Forms
{
    /// <summary>
    /// Design-time form surface that is also a validation source and supplies its selection adorner
    /// layer to anything asking for an IAdornerLayer provider.
    /// </summary>
    public sealed class DesignSurface : SilverFormSurfaceBase, IValidationSource, IProvider<IAdornerLayer>
    {
        /// <summary>
        /// Holds a ComponentValidationWatcher for each component set up by OnComponentAdded;
        /// OnComponentRemoved drops them and ReadComplete refreshes the whole set.
        /// </summary>
        internal ValidationWatcher validationWatcher;
        /// <summary>
        /// Set by DesignSurface_Loaded and never cleared; SetCurrentRoot and Deserialie only
        /// initialize components when it is true, because before load DesignSurface_Loaded does
        /// that work.
        /// </summary>
        bool loaded = false;

        /// <summary>
        /// Starts with a canvas root: with no root yet, setting RootContainerType to Canvas goes
        /// through ChangeToCanvas, and because loaded is still false no component setup runs here.
        /// </summary>
        public DesignSurface()
        {
            validationWatcher = new ValidationWatcher();
            this.RootContainerType = RootContainerType.Canvas;
            this.Loaded += DesignSurface_Loaded;

            SubscribeToNotificationBusEvents();
        }
        /// <summary>
        /// Replays the component setup deferred until load. Initializing and registering the
        /// children may change the designer's IsDirty flag, so its value is captured before and
        /// restored after; with no FormDesigner provided, the flag is left alone.
        /// </summary>
        void DesignSurface_Loaded(object sender, RoutedEventArgs e)
        {
            loaded = true;
            if (root != null)
            {
                bool? isDirty = null;
                FormDesigner dori = this.GetProvidedStuff<FormDesigner>();
                if (dori != null)
                    isDirty = dori.IsDirty;
                root.Initialize();
                // The root's own children: OnComponentAdded walks each one's subtree.
                foreach (ISilverFormComponent component in root.Children)
                    OnComponentAdded(component.Container, new SilverFormContainerEventArgs(component));
                UpdateSize();
                if (dori != null && isDirty.HasValue)
                    dori.IsDirty = isDirty.Value;
            }
        }

        /// <summary>
        /// Listens on the folder bus for entity changes, with delivery on the UI thread because the
        /// handler refreshes the visual background.
        /// </summary>
        public void SubscribeToNotificationBusEvents()
        {
            this.AddListener<DecisionsFramework.ServiceLayer.Services.Folder.FolderEntitiesChangedMessage>(KnownNotificationBuses.FolderNotificationBus, OnFolderEntitiesChanged, DecisionsFramework.Utilities.Messaging.MessageThreadOption.UIThread);
        }

        /// <summary>
        /// Only reacts when the changed entities include the current FormBackgroundId; a blank id,
        /// a null message or a null id list is ignored. Null is stored in the cache for that id
        /// before RefreshFormBackground runs.
        /// </summary>
        private void OnFolderEntitiesChanged(DecisionsFramework.ServiceLayer.Services.Folder.FolderEntitiesChangedMessage message)
        {
            if (!string.IsNullOrWhiteSpace(FormBackgroundId) &&
                message != null &&
                message.EntityIds != null &&
                message.EntityIds.Contains(FormBackgroundId))
            {
                NorbeTix.UI.LocalServices.LocalServicesHelper.CachingService.StoreFolderData(FormBackgroundId, null);

                RefreshFormBackground();
            }
        }

        /// <summary>
        /// A set design size replaces the space the parent offers on that axis, while NaN keeps the
        /// offer. For example, with DesignerWidth 800 and DesignerHeight NaN, an offer of 1200x900
        /// is measured as 800x900.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            if (!double.IsNaN(DesignerWidth))
                availableSize.Width = DesignerWidth;
            if (!double.IsNaN(DesignerHeight))
                availableSize.Height = DesignerHeight;
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Returns the ComponentId of a form component and null for any other object, including
        /// null.
        /// </summary>
        public static Guid? GetKey(object thingy)
        {
            var component = thingy as ISilverFormComponent;
            if (component == null)
                return null;
            return component.ComponentId;
        }

        /// <summary>
        /// Handler on the root's ComponentAdded event. It skips work while Deserialie runs, since
        /// Deserialie replays the added handling for the root's children once it ends.
        /// </summary>
        private void OnComponentAddedCallback(ISilverFormContainer source, SilverFormContainerEventArgs args)
        {
            if (isDeserializing)
                return;
            OnComponentAdded(source, args);
        }
        /// <summary>
        /// Prepares a newly added component and everything beneath it. Each one is initialized
        /// before the base handling, then gets a validation watcher on the VALIDATION adorner layer
        /// and a PropertyChanged subscription. The handler is removed before being added, so a
        /// component handled twice, as on replay after load, is not subscribed twice. If the
        /// subtree holds an outcome path provider, every provider on the surface revalidates.
        /// </summary>
        protected override void OnComponentAdded(ISilverFormContainer source, SilverFormContainerEventArgs args)
        {
            if (isDeserializing)
                return;
            foreach (var item in args.Target.EnumerateChildrenAndSelf())
                item.Initialize();
            base.OnComponentAdded(source, args);
            this.GetAdornerLayer();
            foreach (var item in args.Target.EnumerateChildrenAndSelf())
            {
                validationWatcher.AddSource(new ComponentValidationWatcher(item, this.GetAdornerLayer("VALIDATION")));
                item.PropertyChanged -= OnComponentPropertyChanged;
                item.PropertyChanged += OnComponentPropertyChanged;
            }
            if (args.Target.EnumerateChildrenAndSelf().Any(x => x is ISilverFormOutcomePathProvider))
                RefreshOutcomePathProvidersValidation();
        }

        /// <summary>
        /// Handler on the root's ComponentRemoved event; TakeChildren also calls it directly for
        /// each child while the root is being detached.
        /// </summary>
        private void OnComponentRemovedCallback(ISilverFormContainer source, SilverFormContainerEventArgs args)
        {
            OnComponentRemoved(args.Target);
        }
        /// <summary>
        /// Undoes OnComponentAdded for the removed subtree, dropping every watcher whose component
        /// lies in it. Only the target itself loses its PropertyChanged handler, and revalidation
        /// runs only when the target itself is an outcome path provider.
        /// </summary>
        protected override void OnComponentRemoved(ISilverFormComponent target)
        {
            base.OnComponentRemoved(target);
            var components = target.EnumerateChildrenAndSelf();
            validationWatcher.RemoveSources(s => s is ComponentValidationWatcher && components.Contains(((ComponentValidationWatcher)s).Component));
            target.PropertyChanged -= OnComponentPropertyChanged;
            if (target is ISilverFormOutcomePathProvider) // Going to remove anyway, no need to be careful about this
                RefreshOutcomePathProvidersValidation();
        }

        /// <summary>
        /// Only a change of PossibleOutcomeNames on an outcome path provider matters here, and it
        /// makes every provider on the surface revalidate, not only the sender.
        /// </summary>
        void OnComponentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is ISilverFormOutcomePathProvider && e.PropertyName == "PossibleOutcomeNames")
            {
                RefreshOutcomePathProvidersValidation();
            }
        }

        /// <summary>
        /// Revalidates each component on the surface that is both an outcome path provider and an
        /// ISilverFormComponentEx; providers lacking the latter are skipped.
        /// </summary>
        private void RefreshOutcomePathProvidersValidation()
        {
            foreach (ISilverFormComponentEx item in this.GetComponents().OfType<ISilverFormOutcomePathProvider>().OfType<ISilverFormComponentEx>())
                item.RefreshValidation();
        }

        /// <summary>
        /// Current root container: null between RemoveCurrentRoot and SetCurrentRoot, and read by
        /// hit testing, adorning, sizing and validation.
        /// </summary>
        ISilverFormContainer root = null;
        [PropertyHiddenAttribute]
        public override ISilverFormContainer RootContainer
        {
            get { return root; }
            set
            {
                // The current root, if any, is detached first: its children get their removal
                // callbacks, its handlers are dropped and it leaves the surface and the content.
                RemoveCurrentRoot();
                if (value != null)
                {
                    // Only the five known container types can become the root. Any other type
                    // throws after the old root has already been removed, so the surface is then
                    // left with no root.
                    if (value is SilverCanvas)
                        this.SetCurrentRoot<SilverCanvas>((SilverCanvas)value);
                    else if (value is SilverGrid)
                        this.SetCurrentRoot<SilverGrid>((SilverGrid)value);
                    else if (value is SilverHorizontalStack)
                        this.SetCurrentRoot<SilverHorizontalStack>((SilverHorizontalStack)value);
                    else if (value is SilverVerticalStack)
                        this.SetCurrentRoot<SilverVerticalStack>((SilverVerticalStack)value);
                    else if (value is SilverTabContainer)
                        this.SetCurrentRoot<SilverTabContainer>((SilverTabContainer)value);
                    else
                        throw new InvalidOperationException();
                    this.InvalidateArrange();
                    this.InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Always Design on this surface.
        /// </summary>
        [PropertyHiddenAttribute]
        public override NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState EnvironmentState
        {
            get { return NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Design; }
        }

        /// <summary>
        /// adornedChild is the selected component; adornedParent is the container it had when its
        /// adorners were shown, used to notice a move into another container; selectionRect is the
        /// dashed box, created once and reused.
        /// </summary>
        NorbeTix.UI.Core.FormDesignerModel.ISilverFormComponent adornedChild = null;
        ISilverFormContainer adornedParent;
        Rectangle selectionRect = null;
        /// <summary>
        /// Reselecting the same component in the same container does nothing. If the component has
        /// moved to another container, its adorners are hidden and shown again for the new one.
        /// Passing null removes the dashed selection box and still raises OnComponentAdorned with a
        /// null target.
        /// </summary>
        public void SetAdornedChild(NorbeTix.UI.Core.FormDesignerModel.ISilverFormComponent adornedChild)
        {
            // Nothing special when tabedit is on because there are no adorners in it, the ISilverFormSurface isn't its parent
            // Tabedit work as a branch sandbox editing, where it doesn't have adorners.
            FormDesigner designer = this.GetProvidedStuff<FormDesigner>();
            if (designer != null && designer.IsInTabEditMode)
                return;

            IAdornerLayer selectionLayer = this.GetAdornerLayer();

            // We don't want to detach/reattach frivolously
            if (this.adornedChild == adornedChild && adornedChild != null && adornedParent == adornedChild.Container)
            {
                // no change in selection has occurrred
            }
            else
            {
                if (this.adornedChild != null)
                {
                    // Detach adorners on container
                    if (this.adornedChild.Container is ISilverFormAdornerContainer)
                        ((ISilverFormAdornerContainer)this.adornedChild.Container).HideAdorners(selectionLayer, this.adornedChild);

                    // Detach adorners on child
                    if (this.adornedChild is ISilverFormAdornerComponent)
                        ((ISilverFormAdornerComponent)this.adornedChild).HideAdorners(selectionLayer);
                }

                this.adornedChild = adornedChild;
                // adornedParent is cleared here and set again only when a child is adorned, so
                // after a deselection the same-selection test cannot match.
                this.adornedParent = null;

                if (this.adornedChild != null)
                {
                    if (selectionLayer != null)
                    {
                        if (selectionRect == null)
                        {
                            // The dash array 2,2 gives dashes and gaps each two stroke thicknesses
                            // long; the rest of the look comes from the SelectionBox style.
                            DoubleCollection dashArray = new DoubleCollection();
                            dashArray.Add(2);
                            dashArray.Add(2);
                            selectionRect = new Rectangle()
                            {
                                StrokeDashArray = dashArray
                            };
                            selectionRect.SetStyleKey("SelectionBox");
                        }
                        selectionLayer.EnsureAdorner((UIElement)this.adornedChild, selectionRect, 0, 0);
                        selectionLayer.SetAdornerOffsets(selectionRect, -6, -6, 11, 11);
                    }

                    // Attach adorners to the container
                    adornedParent = adornedChild.Container;
                    if (this.adornedChild.Container is ISilverFormAdornerContainer)
                        ((ISilverFormAdornerContainer)this.adornedChild.Container).ShowAdorners(selectionLayer, this.adornedChild);

                    // Attach adorners to the child
                    if (this.adornedChild is ISilverFormAdornerComponent)
                        ((ISilverFormAdornerComponent)this.adornedChild).ShowAdorners(selectionLayer);
                }
                else
                {
                    if (selectionLayer != null && selectionRect != null)
                        selectionLayer.RemoveAdorner(selectionRect);
                }

                // Raised for every real change of selection, including a change to null, with the
                // root as the source.
                this.OnComponentAdorned(root, new SilverFormContainerEventArgs(this.adornedChild));
            }
        }
        
        /// <summary>
        /// The selection layer named here is also what SetAdornedChild and the
        /// IProvider&lt;IAdornerLayer&gt; implementation use; validation adorners go on the
        /// separate VALIDATION layer.
        /// </summary>
        public override IAdornerLayer GetAdornerLayer()
        {
            return this.GetAdornerLayer("selection layer");
        }
        
        /// <summary>
        /// Container and dragged element currently showing hover feedback, kept so
        /// HideHoverFeedback can undo both.
        /// </summary>
        ISilverFormContainer lastHoverContainer = null;
        UIElement lastHoverComponent = null;
        /// <summary>
        /// Finds the container under the point, asks it whether it accepts the component and
        /// returns that answer. When the point enters a different container, the old one's feedback
        /// is cleared first. The dragged element is dimmed to 0.75 opacity while accepted and set
        /// back to 1 otherwise; with no container under the point, the answer is false.
        /// </summary>
        public bool ShowHoverFeedback(ISilverFormComponent component, GlobalPoint location, Point offset)
        {
            ISilverFormContainer container = GetContainer(location, null);

            if (lastHoverContainer != container)
            {
                HideHoverFeedback();
                lastHoverContainer = container;
            }

            bool accepts = false; // default

            if (lastHoverContainer != null)
                accepts = lastHoverContainer.ShowHoverFeedback(component, location, offset);

            if (component is UIElement)
            {
                lastHoverComponent = (UIElement)component;
                lastHoverComponent.Opacity = accepts ? .75 : 1;
            }

            return accepts;
        }

        /// <summary>
        /// Clears feedback from the last container and restores the dragged element's opacity to 1;
        /// calling it with nothing shown does nothing.
        /// </summary>
        public void HideHoverFeedback()
        {
            if (lastHoverContainer != null)
            {
                lastHoverContainer.HideHoverFeedback();
                lastHoverContainer = null;
            }

            if (lastHoverComponent != null)
            {
                lastHoverComponent.Opacity = 1;
                lastHoverComponent = null;
            }
        }

        /// <summary>
        /// A hit on a plain component resolves to its parent container; a hit on a container is
        /// that container itself.
        /// </summary>
        internal ISilverFormContainer GetContainer(GlobalPoint location, ISilverFormContainer ignoreRoot = null)
        {
            ISilverFormComponent component = GetComponent(location, ignoreRoot);
            return component == null ? null : (
                component is ISilverFormContainer ? (ISilverFormContainer)component : component.Container);
        }

        /// <summary>
        /// Hit-tests the tree depth-first with an explicit stack. Containers whose bounds miss the
        /// point are skipped along with their children, and the first non-container element holding
        /// the point is returned. If no such element matches, the result is the container popped
        /// last among those holding the point. SilverFeedback children are never hit. ignoreRoot
        /// and all its descendants are left out, and if it is the root itself the result is null.
        /// </summary>
        internal ISilverFormComponent GetComponent(GlobalPoint location, ISilverFormContainer ignoreRoot = null)
        {
            if (root == null ||
                !(root is DependencyObject) ||
                root == (ignoreRoot))
                return null;
            ISilverFormContainer lastRoot = null;
            Stack<ISilverFormContainer> eligibleComponents = new Stack<ISilverFormContainer>();
            eligibleComponents.Push(root);
            while (eligibleComponents.Count > 0)
            {
                ISilverFormContainer thisRoot = eligibleComponents.Pop();

                // A container that is not a UIElement is never bounds-checked, so it always counts
                // as holding the point.
                if (thisRoot is UIElement && !location.IsInside((UIElement)thisRoot))
                    continue;

                lastRoot = thisRoot;

                // Again, only works if we want containers to take up the full width/height of their parents and draw with 
                // the same layout
                foreach (ISilverFormComponent component in thisRoot.Children)
                {
                    if (component is SilverFeedback)
                        continue;
                    else if (component is ISilverFormContainer)
                    {
                        if (component != ignoreRoot)
                            // not only do we want to ignore it, but we also do not want to consider examining
                            // any of its children.
                            eligibleComponents.Push((ISilverFormContainer)component);
                    }
                    else if (component is UIElement)
                    {
                        if (location.IsInside((UIElement)component))
                            return component;
                    }
                }
            }
            
            // If not within our bounds, why should we have responsibility?
            // and this even accounts for containers who handle their own bounds validation outside of just
            // whether something is inside their bounds or not.
            return lastRoot;
        }

        /// <summary>
        /// Reads the kind from the root's actual type and throws when there is no root or its type
        /// is not one of the five. Setting a value swaps the root only when it differs from the
        /// current kind; setting the current kind does nothing.
        /// </summary>
        [DecisionsFramework.Design.Properties.PropertyClassificationAttribute(1, "Container type", "Layout")]
        public override RootContainerType RootContainerType
        {
            get
            {
                if (root is SilverCanvas)
                    return RootContainerType.Canvas;
                else if (root is SilverGrid)
                    return RootContainerType.Grid;
                else if (root is SilverHorizontalStack)
                    return RootContainerType.HorizontalStack;
                else if (root is SilverVerticalStack)
                    return RootContainerType.VerticalStack;
                else if (root is SilverTabContainer)
                    return RootContainerType.Tabs;
                throw new InvalidOperationException();
            }
            set
            {
                if (!(root is SilverCanvas) && value == RootContainerType.Canvas)
                    ChangeToCanvas();
                else if (!(root is SilverGrid) && value == RootContainerType.Grid)
                    ChangeToGrid();
                else if (!(root is SilverHorizontalStack) && value == RootContainerType.HorizontalStack)
                    ChangeToHorizontalStack();
                else if (!(root is SilverVerticalStack) && value == RootContainerType.VerticalStack)
                    ChangeToVerticalStack();
                else if (!(root is SilverTabContainer) && value == RootContainerType.Tabs)
                    ChangeToTabs();
            }
        }
        /// <summary>
        /// Lazily yields the root's children from a snapshot list, running the removal callback on
        /// each one just before yielding it. No callback runs until the sequence is enumerated;
        /// RemoveCurrentRoot does that by copying it into a list.
        /// </summary>
        private IEnumerable<ISilverFormComponent> TakeChildren()
        {
            if (root == null)
                yield break;
            List<ISilverFormComponent> children = new List<ISilverFormComponent>(root.Children);
            foreach (var child in children)
            {
                OnComponentRemovedCallback(root, new SilverFormContainerEventArgs(child));
                yield return child;
            }
        }
        /// <summary>
        /// Detaches the root and hands it back with its children still inside, so a ChangeTo method
        /// can nest the old root in the new one. The children's removal callbacks run before the
        /// root's event handlers are unhooked. The old root is then collapsed, loses its surface
        /// and leaves Content. Returns null when there is no root.
        /// </summary>
        private ISilverFormContainer RemoveCurrentRoot()
        {
            if (root == null)
                return null;
            List<ISilverFormComponent> secretChildren = new List<ISilverFormComponent>(TakeChildren());
            root.ComponentAdded -= OnComponentAddedCallback;
            root.ComponentRemoved -= OnComponentRemovedCallback;
            root.Surface = null;
            ((UIElement)root).Visibility = Visibility.Collapsed;
            ISilverFormContainer oldRoot = root;
            root = null;
            this.Content = null;
            return oldRoot;
        }
        /// <summary>
        /// Installs a root: a null argument gets a fresh T, the root becomes Content and its add
        /// and remove events are wired. Requested width and height are cleared to NaN. Before load,
        /// child setup is left to DesignSurface_Loaded; OnRootContainerChanged is raised in both
        /// cases.
        /// </summary>
        private void SetCurrentRoot<T>(T potentialRoot)
            where T : FrameworkElement, ISilverFormContainer, new()
        {
            T crtRoot = potentialRoot ?? new T();
            crtRoot.Surface = this;
            this.Content = crtRoot;
            root = crtRoot;
            root.ComponentAdded += OnComponentAddedCallback;
            root.ComponentRemoved += OnComponentRemovedCallback;
            ((ISilverFormComponent)root).RequestedWidth = Double.NaN;
            ((ISilverFormComponent)root).RequestedHeight = Double.NaN;
            if (loaded)
            {
                root.Initialize(); // This is necessary for the deserialization of designer surface properties.
                foreach (ISilverFormComponent component in root.Children)
                    OnComponentAdded(root, new SilverFormContainerEventArgs(component));
                UpdateSize();
            }
            OnRootContainerChanged();
        }
        /// <summary>
        /// Replaces the root with a new canvas. An old root with children is kept whole by placing
        /// it inside the canvas at 10,10, sized to the design size less 20: 800x600 becomes
        /// 780x580, or 400x300 with no design size set. An old root with no children is dropped.
        /// </summary>
        private void ChangeToCanvas()
        {
            ISilverFormContainer oldRoot = RemoveCurrentRoot();
            SetCurrentRoot(new SilverCanvas());
            if (oldRoot != null && oldRoot.Children.Count() > 0 && oldRoot is UIElement)
            {
                SilverCanvas canvas = (SilverCanvas)root;
                ((ISilverFormComponent)oldRoot).RequestedWidth = double.IsNaN(DesignerWidth) ? 400 : DesignerWidth - 20; // offset by left and top, 10 each.
                ((ISilverFormComponent)oldRoot).RequestedHeight = double.IsNaN(DesignerHeight) ? 300 : DesignerHeight - 20;
                ((UIElement)oldRoot).Visibility = Visibility.Visible;
                canvas.AddChild(oldRoot, (UIElement)oldRoot, 10, 10);
            }
        }

        /// <summary>
        /// Replaces the root with a tab container. A non-empty old root goes on a new first page
        /// headed Old Root, placed ahead of the container's own pages; that page is selected and
        /// receives the old root at point 0,0.
        /// </summary>
        private void ChangeToTabs()
        {
            ISilverFormContainer oldRoot = RemoveCurrentRoot();
            SetCurrentRoot(new SilverTabContainer());
            if (oldRoot != null && oldRoot.Children.Count() > 0 && oldRoot is UIElement)
            {
                SilverTabContainer tabContainer = (SilverTabContainer)root;
                tabContainer.Pages = new TabPageInformation[] { new TabPageInformation { Header = "Old Root" }}.Concat(tabContainer.Pages).ToArray();
                tabContainer.tabs.SelectedIndex = 0;
                ((UIElement)oldRoot).Visibility = Visibility.Visible;
                tabContainer.AddChild(oldRoot, new GlobalPoint(this,new Point(0,0)), new Point(0,0), tabContainer.tabs.Items[0] as TabItem);
            }
        }

        /// <summary>
        /// Places a non-empty old root into a new grid as a one-cell child, in the first row and
        /// first column whose layout type is not Fixed. For example, rows Fixed, Fixed and then a
        /// non-Fixed one give row 2. If every row is Fixed, or there are no rows, row 0 is used,
        /// and columns follow the same rule.
        /// </summary>
        private void ChangeToGrid()
        {
            ISilverFormContainer oldRoot = RemoveCurrentRoot();
            SetCurrentRoot(new SilverGrid());
            if (oldRoot != null && oldRoot.Children.Count() > 0 && oldRoot is UIElement)
            {
                SilverGrid grid = (SilverGrid)root;
                int row = 0;
                foreach (SilverGridRow r in grid.Rows ?? new SilverGridRow[0])
                    if (r.LayoutType != Containers.Internals.LayoutElementType.Fixed)
                        break;
                    else
                        row++;
                if (row == (grid.Rows ?? new SilverGridRow[0]).Length)
                    row = 0;
                int col = 0;
                foreach (SilverGridColumn c in grid.Columns ?? new SilverGridColumn[0])
                    if (c.LayoutType != Containers.Internals.LayoutElementType.Fixed)
                        break;
                    else
                        col++;
                if (col == (grid.Columns ?? new SilverGridColumn[0]).Length)
                    col = 0;
                ((UIElement)oldRoot).Visibility = Visibility.Visible;
                grid.AddChild(oldRoot, (UIElement)oldRoot, row, col, 1, 1);
            }
        }
        /// <summary>
        /// Nests a non-empty old root as the first item of a new horizontal stack. Its width is set
        /// to the design width less 10, or 400 when unset, and its height is not changed here.
        /// </summary>
        private void ChangeToHorizontalStack()
        {
            ISilverFormContainer oldRoot = RemoveCurrentRoot();
            SetCurrentRoot(new SilverHorizontalStack());
            if (oldRoot != null && oldRoot.Children.Count() > 0 && oldRoot is UIElement)
            {
                SilverHorizontalStack horizontalStack = (SilverHorizontalStack)root;
                ((ISilverFormComponent)oldRoot).RequestedWidth = double.IsNaN(DesignerWidth) ? 400 : DesignerWidth - 10; // offset of left amnd top 10 each. 
                ((UIElement)oldRoot).Visibility = Visibility.Visible;
                horizontalStack.AddChild(oldRoot, (UIElement)oldRoot, 0);
            }
        }
        /// <summary>
        /// Nests a non-empty old root as the first item of a new vertical stack. Its height is set
        /// to the design height less 10, or 300 when unset, and its width is not changed here.
        /// </summary>
        private void ChangeToVerticalStack()
        {
            ISilverFormContainer oldRoot = RemoveCurrentRoot();
            SetCurrentRoot(new SilverVerticalStack());
            if (oldRoot != null && oldRoot.Children.Count() > 0 && oldRoot is UIElement)
            {
                SilverVerticalStack verticalStack = (SilverVerticalStack)root;
                ((ISilverFormComponent)oldRoot).RequestedHeight = double.IsNaN(DesignerHeight) ? 300 : DesignerHeight - 10; // subtracting from the offset of 10
                ((UIElement)oldRoot).Visibility = Visibility.Visible;
                verticalStack.AddChild(oldRoot, (UIElement)oldRoot, 0);
            }
        }
        internal ISilverFormComponent GetAdornedChild()
        {
            return adornedChild;
        }

        /// <summary>
        /// NaN means no design width, so the surface's Width stays automatic. A new value raises
        /// change notification and is applied through UpdateSize, while an equal value is ignored.
        /// Because NaN never equals itself, assigning NaN again runs UpdateSize each time.
        /// </summary>
        double designerWidth = double.NaN;
        [DecisionsFramework.Design.Properties.PropertyClassificationAttribute(0, "Designer Width", "Design Size")]
        public double DesignerWidth
        {
            get { return designerWidth; }
            set
            {
                if (designerWidth == value)
                    return;
                designerWidth = value;
                OnPropertyChanged("DesignerWidth");
                UpdateSize();
            }
        }

        /// <summary>
        /// Follows the same rules as DesignerWidth, for the height axis.
        /// </summary>
        double designerHeight = double.NaN;
        [DecisionsFramework.Design.Properties.PropertyClassificationAttribute(1, "Designer Height", "Design Size")]
        public double DesignerHeight
        {
            get { return designerHeight; }
            set
            {
                if (designerHeight == value)
                    return;
                designerHeight = value;
                OnPropertyChanged("DesignerHeight");
                UpdateSize();
            }
        }
        /// <summary>
        /// Union of PossibleOutcomeNames across the providers under the root, without duplicates; a
        /// null name list counts as empty. The union is only evaluated when the result is
        /// enumerated.
        /// </summary>
        private IEnumerable<string> GetOutcomesNames()
        {
            IEnumerable<string> names = new string[] { };
            foreach (ISilverFormComponent item in RootContainer.EnumerateChildren())
            {
                ISilverFormOutcomePathProvider provider = item as ISilverFormOutcomePathProvider;
                if (provider != null)
                {
                    names = names.Union(provider.PossibleOutcomeNames ?? new string[0]);
                }
            }
            return names;
        }
        public override void Read(ReadStream stream)
        {
            // A missing key yields NaN, so older saved data loads with an unset design size
            // rather than a zero one.
            designerWidth = stream.GetValue<double>("designerWidth", double.NaN);
            designerHeight = stream.GetValue<double>("designerHeight", double.NaN);
            base.Read(stream);
        }
        /// <summary>
        /// Writes the design size ahead of the base data, under the same keys Read looks up; an
        /// unset size is written as NaN.
        /// </summary>
        public override void Save(WriteStream stream)
        {
            stream.Add("designerWidth", designerWidth);
            stream.Add("designerHeight", designerHeight);
            base.Save(stream);
        }
        /// <summary>
        /// Raised by every UpdateSize call, whether or not Width or Height actually changed.
        /// </summary>
        public event EventHandler DesignerSizeChanged;
        /// <summary>
        /// Copies the design size onto Width and Height, where NaN gives WPF automatic sizing.
        /// Because NaN != NaN, an unset size is assigned again on every call.
        /// </summary>
        protected override void UpdateSize()
        {
            if (Width != this.DesignerWidth)
                Width = this.DesignerWidth;
            if (Height != this.DesignerHeight)
                Height = this.DesignerHeight;
            if (DesignerSizeChanged != null)
                DesignerSizeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sizes the root to the given size on each axis that has no design size, and to the design
        /// size otherwise. For example, 1000x700 with DesignerWidth 800 and no design height gives
        /// 800x700. Does nothing without a root.
        /// </summary>
        internal void UpdateRootContainerSize(Size size)
        {
            ISilverFormComponent component = root;
            if (component == null)
                return;
            component.SetSize(
                double.IsNaN(DesignerWidth) ?
                    size.Width : DesignerWidth,
                double.IsNaN(DesignerHeight) ?
                    size.Height : DesignerHeight
                );
        }
        /// <summary>
        /// Collects the base issues plus those from each validation source enumerated under the
        /// root; a null base result counts as empty.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            foreach (ISilverFormComponent item in RootContainer.EnumerateChildren())
            {
                if (item is IValidationSource)
                {
                    issues.AddRange(((IValidationSource)item).GetValidationIssues());
                }
            }
            return issues.ToArray();
        }
        /// <summary>
        /// Read writes the size fields directly, bypassing the setters, so the stored design size
        /// first takes effect here; every watched component then revalidates before the base
        /// completes.
        /// </summary>
        public override void ReadComplete()
        {
            UpdateSize();
            validationWatcher.RefreshValidation();
            base.ReadComplete();
        }
        /// <summary>
        /// Hands the selection layer to anything that asks this surface for an IAdornerLayer.
        /// </summary>
        IAdornerLayer IProvider<IAdornerLayer>.GetProvidedStuff()
        {
            return this.GetAdornerLayer();
        }

        /// <summary>
        /// True only while Deserialie runs; the add handlers check it so components are not set up
        /// partway through loading.
        /// </summary>
        bool isDeserializing = false;
        /// <summary>
        /// Loads the surface from a serialized buffer with add handling suppressed. Even if loading
        /// throws, the flag is cleared, and once loaded the setup for the new root's children is
        /// replayed and the size reapplied. Before load, DesignSurface_Loaded does that replay
        /// instead.
        /// </summary>
        internal void Deserialie(byte[] buffer)
        {
            try
            {
                isDeserializing = true;
                ObjectGraphSerializer.Deserialize(buffer, this);
            }
            finally
            {
                isDeserializing = false;
                if (root != null && this.loaded)
                {
                    root.Initialize();
                    foreach (var component in root.Children)
                        OnComponentAdded(root, new SilverFormContainerEventArgs(component));
                    UpdateSize();
                }
            }
        }

        /// <summary>
        /// Element type cached from the FormDesigner. It stays null until a designer is provided,
        /// so each IsPage or IsForm read retries the lookup until then.
        /// </summary>
        ElementType? elementType = null;
        /// <summary>
        /// True for the Page element type and also while the type is unknown.
        /// </summary>
        public override bool IsPage
        {
            get
            {
                // Refresh type just in case
                if (!elementType.HasValue)
                    RefreshPageAndFormFlags();

                return !this.elementType.HasValue || this.elementType.Value == ElementType.Page;
            }
        }

        /// <summary>
        /// True for Form, for the enum's default value and while the type is unknown; so with no
        /// designer, IsPage and IsForm are both true.
        /// </summary>
        public override bool IsForm
        {
            get
            {
                // Refresh type just in case
                if (!elementType.HasValue)
                    RefreshPageAndFormFlags();

                return !this.elementType.HasValue || this.elementType.Value == default(ElementType) || this.elementType.Value == ElementType.Form;
            }
        }

        /// <summary>
        /// Leaves the cache null when no FormDesigner is provided; once a value is set, IsPage and
        /// IsForm no longer call this.
        /// </summary>
        private void RefreshPageAndFormFlags()
        {
            FormDesigner designer = this.GetProvidedStuff<FormDesigner>();

            // Pages in their definition protect themselfs to expect this IProvider<IFormComponent>
            if (designer != null)
            {
                elementType = designer.DesignerInformation.ElementType;
            }
        }
    }
}
