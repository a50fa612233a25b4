/*
 * A dialog for editing a mapping context, with an input view and an output view side by side in a
 * three-column grid. The output view loads first. Its callback then starts the input view, and
 * each callback records that its side is ready and re-enables OK and Cancel once both are. When a
 * view has no root nodes, its pane is hidden. Closing the window without a decision is turned into
 * a prompt, and the `closing` flag makes sure each close is prompted for only once. The expand and
 * collapse handlers swap column widths and share one snapshot of the widths, so the layout can be
 * restored later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Common.Mapping
{
    /// <summary>
    /// Interaction logic for MappingEditor.xaml
    /// </summary>
    public partial class MappingEditor : SilverChildWindow, IAdornerLayerProvider, IPersistPopupSize, IProvider<IMappingContext>, IProvider<ISilverContext>
    {
       
        /// <summary>
        /// Becomes null after the window closes, because the Closed handler clears the backing
        /// field.
        /// </summary>
        internal IMappingContext MappingContext
        {
            get { return this.context; }
        }

        private IMappingContext context;

        private ISilverContext silverContext;

        /// <summary>
        /// Set once by its provider callback. Both this flag and the output flag must be true
        /// before OK and Cancel are enabled and before the close prompt offers to save.
        /// </summary>
        private bool inputContextCreated = false;

        private bool outputContextCreated = false;

        /// <summary>
        /// Three states for a close in progress. Null means the next close attempt prompts. True
        /// means the prompt is already showing or Cancel was chosen, so Closing lets the window go.
        /// False means the prompt was answered Yes or No and the OK or Cancel handler is about to
        /// set the result.
        /// </summary>
        private bool? closing = null;

        /// <summary>
        /// Adorner layers keyed by id. Each layer is created once and added once to LayoutRoot.
        /// </summary>
        private Dictionary<String, IAdornerLayer> adornerLayers = new Dictionary<String, IAdornerLayer>();

        public MappingEditor(IMappingContext context, ISilverContext silverContext)
        {
            if(context == null) throw new ArgumentNullException("context");
            if(silverContext == null) throw new ArgumentNullException("silverContext");

            this.context = context;
            this.silverContext = silverContext;

            this.InitializeComponent();

            // The handlers are attached before either view is initialized, so a provider that is
            // ready at once still reaches them.
            this.viewInput.ContextProviderCreated += this.OnInputContextProviderCreated;

            this.viewOutput.ContextProviderCreated += this.OnOutputContextProviderCreated;

            this.panelInputTitle.Text = this.context.InitialStepName;
            this.panelOutputTitle.Text = this.context.InitialStepName;
            // With no output mappings, the output view is never initialized. The callback is run
            // directly with a null provider instead, which still starts the input view and hides
            // the empty output pane.
            if (this.context.HasOutputMappings) this.viewOutput.Initialize(this.context);
            else this.OnOutputContextProviderCreated(null);

            // This default size is set before the window is maximized in the next step.
            this.DefaultWindowSize = new Size(1280, 800);
            this.CanMaximize = true;

            SilverWindow.MaximizeWindow(this);


            // Both flags are still false at this point, so the buttons start out disabled until
            // both callbacks have run.
            this.RefreshButtonStates();

            this.Closing += this.OnWindowClosing;
            this.Closed += this.OnMappingEditorClosed;
        }

        /// <summary>
        /// Detaches every handler, closes both views and drops both contexts. After this, the
        /// IProvider members return null.
        /// </summary>
        private void OnMappingEditorClosed(object sender, EventArgs e)
        {
            if (this.viewInput != null)
            {
                this.viewInput.ContextProviderCreated -= this.OnInputContextProviderCreated;
                this.viewInput.Close();
            }

            if (this.viewOutput != null)
            {
                this.viewOutput.ContextProviderCreated -= this.OnOutputContextProviderCreated;
                this.viewOutput.Close();
            }

            this.Closing -= this.OnWindowClosing;
            this.Closed -= this.OnMappingEditorClosed;

            this.context = null;
            this.silverContext = null;
        }

        private void RefreshButtonStates()
        {
            if (!this.inputContextCreated || !this.outputContextCreated)
            {
                this.btnOk.IsEnabled = false;
                this.btnCancel.IsEnabled = false;
            }
            else
            {
                this.btnOk.IsEnabled = true;
                this.btnCancel.IsEnabled = true;
            }
        }

        private void OnInputContextProviderCreated(IContextProvider provider)
        {
            // The callback may come from another thread. It is re-sent to the UI thread and then
            // returns, because the code after this touches controls.
            if (!DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                DecisionsFramework.SL.SilverDispatcher.Send(this.OnInputContextProviderCreated,provider);

                return;
            }

            // Unlike the output callback, this one assumes it gets a non-null provider.
            var rootNodes = provider.GetRootNodes();
            if (rootNodes == null || rootNodes.Length == 0)
            {
                this.CollapseInputPart(true);
            }

            this.inputContextCreated = true;
            this.RefreshButtonStates();
        }

        private void OnOutputContextProviderCreated(IContextProvider provider)
        {
            if (!DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                DecisionsFramework.SL.SilverDispatcher.Send(this.OnOutputContextProviderCreated, provider);

                return;
            }

            // The input view is only initialized here, so it always loads after the output
            // provider is ready.
            this.viewInput.Initialize(this.context);

            // A null provider is treated as having no root nodes, so the output pane is hidden.
            var rootNodes = provider == null ? new ContextNode[0] : provider.GetRootNodes();
            if (rootNodes == null || rootNodes.Length == 0)
            {
                this.CollapseOutputPart(true);
            }

            this.outputContextCreated = true;
            this.RefreshButtonStates();
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            // Both views commit their edits before the result is set. Setting DialogResult to true
            // then closes the window, and Closing lets it through.
            this.viewInput.EndEdit(true);
            this.viewOutput.EndEdit(true);

            this.DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.CancelContexts();

            // Setting this first means OnWindowClosing sees a decision already made and does not
            // prompt.
            this.closing = true;
            this.DialogResult = false;
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // Runs only for a close that has no true result and no decision yet, for example the
            // window's own close button.
            if (!this.DialogResult.GetValueOrDefault() && !this.closing.HasValue)
            {
                // While either context is still loading, the prompt offers only Cancel, with a
                // message saying the editor cannot close yet.
                bool confirmClose = this.inputContextCreated && this.outputContextCreated;
                MessageDialog.Question(
                    confirmClose ? "Do you want to save your changes?" : "You cannot close mapping editor before edit contexts finish loading."
                    , confirmClose ? MessageDialogButton.YesNoCancel : MessageDialogButton.Cancel, this.DialogCloseConfirmation);

                // The close is always stopped here. It happens later, through the OK or Cancel
                // handler that the prompt's answer triggers.
                e.Cancel = true;

                this.closing = true;
            }
        }

        /// <summary>
        /// Yes saves through the OK handler and No discards through the Cancel handler, each after
        /// setting closing to false. Any other answer, including the lone Cancel shown while
        /// loading, resets closing to null so the next close prompts again.
        /// </summary>
        private void DialogCloseConfirmation(MessageDialogBase sender, MessageDialogEventArgs args)
        {
            if (args.MessageDialogResult == MessageDialogButton.Yes)
            {
                this.closing = false;

                this.OnOkButtonClick(this.btnOk, null);
            }
            else if (args.MessageDialogResult == MessageDialogButton.No)
            {
                this.closing = false;

                this.OnCancelButtonClick(this.btnCancel, null);
            }
            else
            {
                this.closing = null;
            }
        }

        private void CancelContexts()
        {
            this.viewInput.EndEdit(false);
            this.viewOutput.EndEdit(false);
        }

        #region IAdornerLayerProvider

        /// <summary>
        /// Returns the existing layer when the id is already taken by a layer of type T, and throws
        /// when the id is taken by a layer of another type. A new layer spans every row and column
        /// of LayoutRoot so it covers the whole grid.
        /// </summary>
        public T CreateAdornerLayer<T>(string id) where T : FrameworkElement, IAdornerLayer, new()
        {
            if (this.adornerLayers.ContainsKey(id))
            {
                if (this.adornerLayers[id] is T)
                    return (T)this.adornerLayers[id];
                else
                    throw new ArgumentException("An adorner layer with the same id and a different type already exists.");
            }

            T adornerLayer = new T();

            Grid.SetColumn(adornerLayer, 0);
            Grid.SetColumnSpan(adornerLayer, this.LayoutRoot.ColumnDefinitions.Count);
            Grid.SetRow(adornerLayer, 0);
            Grid.SetRowSpan(adornerLayer, this.LayoutRoot.RowDefinitions.Count);

            this.LayoutRoot.Children.Add(adornerLayer);
            this.adornerLayers.Add(id, adornerLayer);

            return adornerLayer;
        }

        public IAdornerLayer GetAdornerLayer(String id)
        {
            if (this.adornerLayers.ContainsKey(id))
                return this.adornerLayers[id];
            else
            {
                // A missing id gets a plain AdornerLayer, so this never returns null.
                this.CreateAdornerLayer<AdornerLayer>(id);

                return this.adornerLayers[id];
            }
        }

        #endregion IAdornerLayeProvider

        #region IPersistPopupSize

        /// <summary>
        /// A fixed identifier that this window reports through IPersistPopupSize.
        /// </summary>
        public String WindowId { get { return "flow designer.mapping.new"; } }

        #endregion IPersistPopupSize

        #region IProvider

        IMappingContext IProvider<IMappingContext>.GetProvidedStuff()
        {
            return this.context;
        }

        ISilverContext IProvider<ISilverContext>.GetProvidedStuff()
        {
            return this.silverContext;
        }

        #endregion IProvider

        #region Expand/Collapse handling

        /// <summary>
        /// Collapsing one pane first expands the other, so at most one pane is collapsed. The
        /// widths that CollapseInputPart saves are then the restored full layout, not a collapsed
        /// one.
        /// </summary>
        private void OnCollapseInputButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.gridInput.Visibility == Visibility.Collapsed)
                this.ExpandInputPart();
            else
            {
                this.ExpandOutputPart();
                this.CollapseInputPart();
            }
        }

        private void ExpandInputPart()
        {
            if (this.gridInput.Visibility == Visibility.Visible) return;

            this.gridInput.Visibility = Visibility.Visible;
            this.gridInputCollapsed.Visibility = Visibility.Collapsed;

            // Widths are restored only from a three-entry snapshot, one each for input, splitter
            // and output. Before any collapse the snapshot is null and the widths stay as they
            // are.
            if (this.savedColumnSizes != null && this.savedColumnSizes.Length == 3)
            {
                this.LayoutRoot.ColumnDefinitions[0].Width = this.savedColumnSizes[0];
                this.LayoutRoot.ColumnDefinitions[1].Width = this.savedColumnSizes[1];
                this.LayoutRoot.ColumnDefinitions[2].Width = this.savedColumnSizes[2];
                this.splitter.Visibility = Visibility.Visible;
            }
        }

        private void CollapseInputPart(bool hide = false)
        {
            // Returning early here keeps a second collapse from overwriting the saved widths with
            // already-collapsed ones.
            if (this.gridInput.Visibility == Visibility.Collapsed) return;

            this.gridInput.Visibility = Visibility.Collapsed;
            this.gridInputCollapsed.Visibility = Visibility.Visible;

            this.savedColumnSizes = this.LayoutRoot.ColumnDefinitions.Select(cd => cd.Width).ToArray();

            this.splitter.Visibility = Visibility.Collapsed;

            // With the input collapsed, the columns become 25, 5 and star, leaving a 25-pixel
            // strip for the collapsed input header.
            this.LayoutRoot.ColumnDefinitions[0].Width = new GridLength(25);

            this.LayoutRoot.ColumnDefinitions[1].Width = new GridLength(5);

            this.LayoutRoot.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);

            // Hiding is meant for a side with nothing to show. It removes all four toggle links
            // and the collapsed strip, and it zeroes columns 0 and 1, so the output takes the full
            // width.
            if (hide)
            {
                this.lnkExpandOutput.Visibility = Visibility.Collapsed;
                this.lnkExpandInput.Visibility = Visibility.Collapsed;
                this.lnkCollapseOutput.Visibility = Visibility.Collapsed;
                this.lnkCollapseInput.Visibility = Visibility.Collapsed;

                this.gridInputCollapsed.Visibility = Visibility.Collapsed;

                this.LayoutRoot.ColumnDefinitions[0].Width = new GridLength(0);

                this.LayoutRoot.ColumnDefinitions[1].Width = new GridLength(0);

                this.inputHidden = true;

                this.TestForNoInputsOrOutputs();
            }
        }

        /// <summary>
        /// Mirrors the input toggle: the input pane is expanded first, then the output pane is
        /// collapsed.
        /// </summary>
        private void OnCollapseOutputButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.gridOutput.Visibility == Visibility.Collapsed)
                this.ExpandOutputPart();
            else
            {
                this.ExpandInputPart();
                this.CollapseOutputPart();
            }
        }

        private void ExpandOutputPart()
        {
            if (this.gridOutput.Visibility == Visibility.Visible) return;

            this.gridOutput.Visibility = Visibility.Visible;
            this.gridOutputCollapsed.Visibility = Visibility.Collapsed;

            if (this.savedColumnSizes != null && this.savedColumnSizes.Length == 3)
            {
                this.LayoutRoot.ColumnDefinitions[0].Width = this.savedColumnSizes[0];
                this.LayoutRoot.ColumnDefinitions[1].Width = this.savedColumnSizes[1];
                this.LayoutRoot.ColumnDefinitions[2].Width = this.savedColumnSizes[2];
                this.splitter.Visibility = Visibility.Visible;
            }
        }

        private void CollapseOutputPart(bool hide = false)
        {
            if (this.gridOutput.Visibility == Visibility.Collapsed) return;

            this.gridOutput.Visibility = Visibility.Collapsed;
            this.gridOutputCollapsed.Visibility = Visibility.Visible;

            this.savedColumnSizes = this.LayoutRoot.ColumnDefinitions.Select(cd => cd.Width).ToArray();

            this.splitter.Visibility = Visibility.Collapsed;

            // With the output collapsed, the columns become star, 5 and 25, so the 25-pixel strip
            // is now on the right.
            this.LayoutRoot.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);

            this.LayoutRoot.ColumnDefinitions[1].Width = new GridLength(5);

            this.LayoutRoot.ColumnDefinitions[2].Width = new GridLength(25);

            if (hide)
            {
                this.lnkExpandOutput.Visibility = Visibility.Collapsed;
                this.lnkExpandInput.Visibility = Visibility.Collapsed;
                this.lnkCollapseOutput.Visibility = Visibility.Collapsed;
                this.lnkCollapseInput.Visibility = Visibility.Collapsed;

                this.gridOutputCollapsed.Visibility = Visibility.Collapsed;
                
                // Zeroes the splitter and output columns, so the input takes the full width.
                this.LayoutRoot.ColumnDefinitions[1].Width = new GridLength(0);

                this.LayoutRoot.ColumnDefinitions[2].Width = new GridLength(0);
                this.outputHidden = true;

                this.TestForNoInputsOrOutputs();
            }
        }

        /// <summary>
        /// One snapshot shared by both panes. It is written by whichever pane collapses most
        /// recently.
        /// </summary>
        private GridLength[] savedColumnSizes = null;

        /// <summary>
        /// Set only by a hide collapse and never cleared. The input and output flags together
        /// decide whether both warning panels are shown.
        /// </summary>
        private bool inputHidden = false;

        private bool outputHidden = false;

        /// <summary>
        /// When both sides are hidden, both grids are shown again but each view is swapped for its
        /// warning panel. The columns become star, 10 and star with no splitter, so the two
        /// warnings sit side by side.
        /// </summary>
        private void TestForNoInputsOrOutputs()
        {
            if (this.inputHidden && this.outputHidden)
            {
                this.gridInput.Visibility = Visibility.Visible;
                this.viewInput.Visibility = Visibility.Collapsed;
                this.panelInputWarning.Visibility = Visibility.Visible;
                this.LayoutRoot.ColumnDefinitions[0].Width = new GridLength(1.0, GridUnitType.Star);

                this.gridOutput.Visibility = Visibility.Visible;
                this.viewOutput.Visibility = Visibility.Collapsed;
                this.panelOutputWarning.Visibility = Visibility.Visible;
                this.LayoutRoot.ColumnDefinitions[2].Width = new GridLength(1.0, GridUnitType.Star);

                this.splitter.Visibility = Visibility.Collapsed;
                this.LayoutRoot.ColumnDefinitions[1].Width = new GridLength(10);
            }
        }
        #endregion Expand/Collapse handling
    }
}
