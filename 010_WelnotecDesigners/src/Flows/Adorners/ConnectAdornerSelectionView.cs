/*
 * Panel shown by a connect adorner for one flow component. It offers to add a connection for each
 * output path that has no outbound link yet. It also hosts a property grid bound to the
 * component's context, and a menu with the component's standard items followed by object-editor
 * actions loaded in the background. The grid's context arrives through ContextCreated, which
 * stores it and signals a wait handle; LoadAsync, run off the UI thread, blocks on that handle
 * before asking the context for editors. While the view exists the flow designer's own context
 * builder is cleared, and Dispose puts it back if the component is still the selected step.
 */
namespace Welnotec.Designers.Flows.Adorners
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Collections.Generic;
    using System.Threading;
    
    using DecisionsFramework.Design.Properties;
    using DecisionsFramework.SL;
    using NorbeTix.UI;
    using NorbeTix.UI.Adorners;
    using NorbeTix.UI.Contexts;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Controls.PropertyGrid;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Providers;

    public partial class ConnectAdornerSelectionView : Grid, IDisposable, IContextMenuItemsLoader
    {
        /// <summary>
        /// Set by OnContextCreated; LoadAsync reads it after waiting on contextCreatedEvent.
        /// </summary>
        IContextProvider createdContext = null;
        /// <summary>
        /// Starts unsignalled and is only ever set, never reset, so any wait after the first
        /// context arrives returns at once.
        /// </summary>
        ManualResetEvent contextCreatedEvent = new ManualResetEvent(false);
        FlowComponent component;
        ConnectAdorner adorner;

        public ConnectAdornerSelectionView(ConnectAdorner adorner, FlowComponent component)
        {
            if (component == null)
                throw new ArgumentNullException("component");
            this.component = component;
            this.adorner = adorner;
            InitializeComponent();
            // Clearing the designer's context builder leaves the grid in this view as the editor
            // for this step; Dispose restores it.
            FlowDesigner flowDesigner = component.GetProvidedStuff<FlowDesigner>();
            if (flowDesigner != null)
            {
                flowDesigner.SetContextBuilder(null);
                if (!flowDesigner.AutoShowLayer)
                    lnkHide.Visibility = Visibility.Collapsed;
            }

            // Subscribed before SetContextBuilder so the handler is already in place when the grid
            // creates its context.
            grid.ContextCreated += OnContextCreated;
            grid.SetContextBuilder(new FlowComponentContextBuilder(component.FlowSessionId, component.FlowStepId, true, null));

            if (this.component.DisplayData != null
                && this.component.DisplayData.OutputPaths != null
                && this.component.DisplayData.OutputPaths.Length > 0)
            {
                List<string> options = new List<string>();

                // Without designer content every output path is offered; otherwise paths already
                // used by an outbound link are removed, skipping null links and links without
                // display data.
                FlowDesignerContent flowDesignerContent = component.GetProvidedStuff<FlowDesignerContent>();
                if (flowDesignerContent == null)
                    options.AddRange(this.component.DisplayData.OutputPaths);
                else
                {
                    string[] existing = ((flowDesignerContent.GetLinksForComponent(this.component.FlowStepId, FlowComponentLinkDirection.Outbound) ?? new FlowComponentLink[0])
                        .Where(l => l != null && l.DisplayData != null)
                        .Select(l => l.DisplayData.PathName)
                        .ToArray());
                    options.AddRange(this.component.DisplayData.OutputPaths.Where(p => !existing.Contains(p)));
                }

                // Example: outputs Done and Error with an existing Done link leave only Error, so
                // the add button shows but the path picker stays hidden, since it appears only for
                // two or more choices.
                if (options.Count > 0)
                {
                    this.btnAdd.Visibility = System.Windows.Visibility.Visible;
                    this.cmbPath.ItemsSource = options;
                    this.cmbPath.SelectedIndex = 0;
                    if (options.Count > 1)
                        this.pathStack.Visibility = System.Windows.Visibility.Visible;
                }
            }

            List<ContextMenuItem> standardItems = new List<ContextMenuItem>();
            standardItems.AddRange(component.GetStandardMenuItems());
            standardItems.Add(ContextMenuItem.SeparatorItem);
            // The placeholder gets this view as its items loader and stands in for the editor
            // actions until LoadAsync reports them.
            standardItems.Add(new ContextMenuPlaceholderItem(this, "loading actions..."));

            ContextMenuView menuView = new ContextMenuView(standardItems);
            menuView.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            menuView.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            menuView.HasTitle = false;
            menuView.MenuCorners = NorbeTix.UI.Controls.Corners.None;
            menuView.Highlighted = true;
            menuView.Margin = new Thickness(0);
            menuView.HasIcons = false;
            menuView.AutoCloseMenu = true;
            menuContainer.Child = menuView;

            menuView.Show();
        }

        private void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            string path = cmbPath.SelectedItem as string;
            if (String.IsNullOrWhiteSpace(path))
                return;

            if (component != null && component.DisplayData != null && adorner != null)
            {
                // The new connection's end is placed 200 units to the right of the component at
                // the same Y.
                adorner.FakeQuickAddConnection(path, new GlobalPoint(component.GetProvidedStuff<FlowDesignerContent>(), new Point(component.DisplayData.X + 200, component.DisplayData.Y)), null);
            }
        }

        public void Dispose()
        {
            // Only done when the grid actually received a context.
            if (grid != null && grid.Context != null)
            {
                grid.EndEdit(true);
                grid.SetContextBuilder(null); // lose the object instance
            }

            if (component != null)
            {
                FlowDesigner flowDesigner = component.GetProvidedStuff<FlowDesigner>();
                // Restores the designer's builder only when this component is still selected,
                // undoing the clearing done in the constructor.
                if (flowDesigner != null 
                    && flowDesigner.SelectedFlowStepId == component.FlowStepId)
                {
                    flowDesigner.SetContextBuilder(new FlowComponentContextBuilder(component.FlowSessionId, component.FlowStepId, true, null));
                }
                // After this the view holds no component, which EditorAction checks for.
                component = null;
            }

            if (adorner != null)
                adorner = null;
        }

        private void OnContextCreated(object sender, ContextCreatedEventArgs args)
        {
            // Unsubscribing keeps only the first context; the wait handle is then set from a new
            // thread.
            grid.ContextCreated -= OnContextCreated;
            this.createdContext = args.Context;
            SilverDispatcher.StartThread(() => {
                this.contextCreatedEvent.Set();
            });
        }

        public void LoadAsync()
        {
            // Re-runs itself on a background thread so the wait of up to 60 seconds below never
            // blocks the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(() => LoadAsync());
                return;
            }

            if (createdContext == null)
            {
                // If the context still has not arrived after the timeout, the check below throws
                // and the error goes out through ErrorLoadingItems.
                this.contextCreatedEvent.WaitOne(TimeSpan.FromSeconds(60));
            }

            try
            {
                if (createdContext == null)
                {
                    throw new InvalidOperationException("Context not found.");
                }

                ObjectEditorInformation eis = createdContext.GetObjectEditors();

                ContextMenuItem[] actionItems;

                if (eis != null && eis.Editors != null && eis.Editors.Length > 0)
                {
                    // The Edit Flow Step editor is left out; every other editor becomes a menu
                    // item tagged with the context and the editor, for EditorAction to use.
                    IEnumerable<EditorInformation> editors = eis.Editors.Where(x => x.Name != "Edit Flow Step");
                    actionItems = editors.Select(x => new ContextMenuItem(x.Name, "/welnotec.designer;component/flows/adorners/editor_icon.png", EditorAction, false) { 
                        Tag = new System.Tuple<IContextProvider, EditorInformation>(createdContext, x)
                    }).ToArray();
                }
                else
                    actionItems = new ContextMenuItem[0];

                // Results and errors are passed to listeners through SilverDispatcher.Send, and
                // only when a handler is attached.
                if (this.ItemsLoaded != null)
                    SilverDispatcher.Send<IContextMenuItemsLoader, ContextMenuItem[]>(this.ItemsLoaded, this, actionItems);
            }
            catch (Exception ex)
            {
                if (this.ErrorLoadingItems != null)
                    SilverDispatcher.Send<IContextMenuItemsLoader, Exception>(this.ErrorLoadingItems, this, ex);
            }
        }
        public event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;
        public event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;

        private void EditorAction(ContextMenuItem item)
        {
            try
            {
                Tuple<IContextProvider, EditorInformation> tuple = item.Tag as Tuple<IContextProvider, EditorInformation>;

                if (tuple == null)
                    throw new InvalidOperationException("Editor information not found.");

                // Read once into a local so the null check and the call below use the same value.
                FlowComponent comp = this.component;
                if (comp == null)
                    throw new InvalidOperationException("Flow component was disposed.");
                ObjectEditorHelper.Execute(tuple.Item2, comp.GetProvidedStuff<ISilverContext>(), tuple.Item1, null);
            }
            catch(Exception ex)
            {
                // Failures are shown to the user in a popup instead of being rethrown.
                SilverErrorPopup.ShowException("Error executing object editor", String.Empty, ex);
            }
        }

        private void OnNeverAgainButtonClick(object sender, RoutedEventArgs e)
        {
            FlowDesigner flowDesigner = component.GetProvidedStuff<FlowDesigner>();
            if (flowDesigner != null)
            {
                // Turns the selection layer off in the designer before closing this view.
                flowDesigner.ToggleSelectionLayer(false);
            }
            if (adorner != null)
                adorner.CloseSelectionView();
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            if (adorner != null)
                adorner.CloseSelectionView();
        }
    }
}
