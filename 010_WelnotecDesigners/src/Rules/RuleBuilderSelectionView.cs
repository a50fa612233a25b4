/*
 * Shows the editor for the rule designer's current editable step in a floating layer, with an
 * arrow that points at the element the editor belongs to. When the designer's CurrentEditableStep
 * changes, InitializeView swaps the step's header view, moves its change subscription to the new
 * step and rebuilds the command buttons. It then replaces the item editor and opens the layer. A
 * step's EditableItem notification forces a new editor, and its Commands notification rebuilds the
 * buttons. Provider lookups go to the designer by reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using NorbeTix.UI;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules
{
    public partial class RuleBuilderSelectionView : UserControl, IProviderContainer
    {
        /// <summary>
        /// The step whose header, buttons and change events are attached; compared with each new
        /// step and with event senders to spot changes and stale events.
        /// </summary>
        private IEditableRuleStep currentStep = null;
        private IEditableRuleItem currentItem = null;
        private UIElement currentItemView = null;
        private UIElement currentStepView = null;
        private RuleDesigner designer;
        /// <summary>
        /// Null while no layer is open; created on demand in Show and cleared in
        /// OnWindowAfterClose.
        /// </summary>
        private RuleBuilderSelectionLayer window = null;
        /// <summary>
        /// Set from the current item's StickToTarget when its editor is created and reset on every
        /// InitializeView call; when set it wins over the designer's step target for both the arrow
        /// and a new layer.
        /// </summary>
        private UIElement overrideStickToTarget = null;

        public RuleBuilderSelectionView(RuleDesigner designer)
        {
            if (designer == null)
                throw new ArgumentNullException("designer");

            this.designer = designer;
            this.designer.PropertyChanged += OnDesignerPropertyChanged;
            InitializeComponent();
        }

        /// <summary>
        /// Places the arrow at the vertical middle of the target, in this control's coordinates,
        /// less 9: a target 40 high whose top maps to 100 gives 100 + 20 - 9 = 111.
        /// </summary>
        internal void UpdateTranform()
        {
            double tailTop = double.NaN;
            try
            {
                UIElement stick = this.overrideStickToTarget ?? designer.GetCurrentEditableStepStickToTarget();
                if (stick != null)
                {
                    GeneralTransform transform = stick.TransformToVisual(this);
                    tailTop = transform.Transform(new Point(0, stick.RenderSize.Height / 2)).Y - 9;
                }
            }
            catch
            {
                tailTop = double.NaN;
            }

            // Visibility and Y are written only when they differ, which avoids needless property
            // changes.
            if (!double.IsNaN(tailTop) && arrowContainer.Visibility != Visibility.Visible)
                arrowContainer.Visibility = Visibility.Visible;
            else if (double.IsNaN(tailTop) && arrowContainer.Visibility != Visibility.Collapsed)
                arrowContainer.Visibility = Visibility.Collapsed;

            if (!double.IsNaN(tailTop) && arrowTransform.Y != tailTop)
                arrowTransform.Y = tailTop;
        }

        private void OnDesignerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events from any other source than this designer are ignored.
            if (designer != sender)
                return;
            if (e.PropertyName == "CurrentEditableStep")
            {
                this.InitializeView(this.designer.CurrentEditableStep);
            }
        }

        internal void Show()
        {
            // Height is 70% of the host but at least 500: a host 900 high gives 630, one 600 high
            // gives 500.
            this.Width = 560;
            this.Height = Math.Max(500, SilverServices.Host.ActualHeight * 0.7);
            // The layer is reused while open, so its stick target is fixed when it is first
            // created.
            if (window == null)
            {
                this.window = new RuleBuilderSelectionLayer(this, this.overrideStickToTarget ?? designer.GetCurrentEditableStepStickToTarget());
                this.window.AfterClose += OnWindowAfterClose;
            }
            this.window.Show();
        }

        private void OnWindowAfterClose(object sender, SilverLayerEventArgs args)
        {
            // Each layer is unhooked from this handler on close, but state is cleared only if it
            // is the layer currently tracked.
            args.Layer.AfterClose -= OnWindowAfterClose;
            if (args.Layer == window)
            {
                this.window.Content = null;
                this.window = null;

                // Closing the layer removes and disposes the item editor; currentItem keeps its
                // value.
                this.CleanupCurrentItemView();
            }
        }

        internal void Hide()
        {
            if (this.window != null)
                this.window.Close();
        }

        private void OnCurrentStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A step that is no longer current loses this handler the first time it raises an
            // event.
            if (sender != currentStep)
            {
                if (sender is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)sender).PropertyChanged -= OnCurrentStepPropertyChanged;
                return;
            }

            if (e.PropertyName == "EditableItem")
            {
                this.InitializeView(this.currentStep, true);
            }
            else if (e.PropertyName == "Commands")
            {
                this.InitializeButtons();
            }
        }

        /// <summary>
        /// Steps run in order: the old step's header is torn down by the step that created it, the
        /// new one is hooked and its header added, buttons are rebuilt, and then the item editor is
        /// replaced. forceViewRefresh rebuilds the editor even when the item is unchanged.
        /// </summary>
        private void InitializeView(IEditableRuleStep step, bool forceViewRefresh = false)
        {
            if (step != currentStep)
            {
                if (currentStepView != null)
                {
                    LayoutRoot.Children.Remove(currentStepView);
                    if (currentStep != null)
                        currentStep.DisposeHeaderView(currentStepView);
                    currentStepView = null;
                    // Switching away from a step that had a header closes any open layer.
                    Hide();
                }
                if (currentStep != null)
                {
                    currentStep.PropertyChanged -= OnCurrentStepPropertyChanged;
                }
                currentStep = step;
                if (currentStep != null)
                {
                    currentStep.PropertyChanged += OnCurrentStepPropertyChanged;

                    // The header goes in row 0, columns 1 to 3, stretched with a 14 margin; a null
                    // header adds nothing.
                    if ((currentStepView = currentStep.CreateHeaderView()) != null)
                    {
                        if (currentStepView is FrameworkElement)
                        {
                            FrameworkElement element = (FrameworkElement)currentStepView;
                            element.HorizontalAlignment = HorizontalAlignment.Stretch;
                            element.VerticalAlignment = VerticalAlignment.Stretch;
                            element.Margin = new Thickness(14);

                            Grid.SetColumn(element, 1);
                            Grid.SetColumnSpan(element, 3);
                            Grid.SetRow(element, 0);
                        }

                        LayoutRoot.Children.Add(currentStepView);
                    }
                }
                else
                    Hide();

                // Buttons are rebuilt here only on a step change; later command changes arrive
                // through the Commands notification.
                this.InitializeButtons();
            }

            IEditableRuleItem item = currentStep == null ? null : currentStep.EditableItem;
            // Cleared first so the arrow falls back to the designer's target unless a new editor
            // sets it below.
            this.overrideStickToTarget = null;

            if (item != this.currentItem || forceViewRefresh)
            {
                // The old editor is disposed before currentItem is replaced, so DisposeEditor
                // reaches the item that created it.
                CleanupCurrentItemView();

                if (this.currentItem != null)
                {
                    this.currentItem = null;
                }

                if ((this.currentItem = item) != null)
                {
                    // The editor goes in row 3, columns 1 to 3, and the layer opens only when
                    // CreateEditor returns a view; an item with no editor leaves the layer as it
                    // was.
                    if ((this.currentItemView = item.CreateEditor()) != null)
                    {
                        if (currentItemView is FrameworkElement)
                        {
                            Grid.SetColumn((FrameworkElement)currentItemView, 1);
                            Grid.SetColumnSpan((FrameworkElement)currentItemView, 3);
                            Grid.SetRow((FrameworkElement)currentItemView, 3);
                        }
                        this.overrideStickToTarget = currentItem.StickToTarget;
                        LayoutRoot.Children.Add(currentItemView);
                        Show();
                    }
                }
            }
        }

        private void CleanupCurrentItemView()
        {
            if (this.currentItemView != null)
            {
                LayoutRoot.Children.Remove(currentItemView);
                if (this.currentItem != null)
                    this.currentItem.DisposeEditor(this.currentItemView);
                this.currentItemView = null;
            }
        }

        /// <summary>
        /// Buttons built earlier are found by a command in their Tag in any StackPanel child of
        /// LayoutRoot, unhooked and removed; other buttons stay. The array is taken first because
        /// the panel's children change inside the loop.
        /// </summary>
        private void InitializeButtons()
        {
            foreach (StackPanel panel in LayoutRoot.Children.OfType<StackPanel>())
            {
                ButtonBase[] clickableControls = panel.Children.OfType<ButtonBase>().Where(
                    b => b.Tag is EditableRuleItemCommand).ToArray();

                for (int i = 0; i < clickableControls.Length; ++i)
                {
                    ButtonBase button = clickableControls[i];
                    button.Tag = null;
                    button.Click -= OnCommandButtonClick;
                    panel.Children.Remove(button);
                }
            }

            if (this.currentStep == null)
                return;

            // Null Commands counts as empty, and null or blank-labelled commands get no button.
            EditableRuleItemCommand[] commands = currentStep.Commands ?? new EditableRuleItemCommand[0];
            for (int i = 0; i < commands.Length; ++i)
            {
                EditableRuleItemCommand command = commands[i];
                if (command == null || String.IsNullOrWhiteSpace(command.Label))
                    continue;

                Button button = new Button();
                button.Content = command.Label;
                button.Tag = command;
                // A button is enabled only if clicking it can do something: an action or a special
                // type.
                button.IsEnabled = command.CommandAction != null || command.SpecialType.HasValue;
                button.ClickMode = ClickMode.Release;
                button.Click += OnCommandButtonClick;
                ThemeManager.SetStyleKey(button, "Button");
                StackPanel panel = null;

                // A Top command goes to the top row and any other vertical alignment to the bottom
                // row; Left and Right pick the side panels and any other horizontal value the
                // centre, so Bottom with Stretch lands in hostBC.
                if (command.VerticalAlignment == VerticalAlignment.Top)
                {
                    if (command.HorizontalAlignment == HorizontalAlignment.Left)
                        panel = this.hostTL;
                    else if (command.HorizontalAlignment == HorizontalAlignment.Right)
                        panel = this.hostTR;
                    else
                        panel = this.hostTC;
                }
                else
                {
                    if (command.HorizontalAlignment == HorizontalAlignment.Left)
                        panel = this.hostBL;
                    else if (command.HorizontalAlignment == HorizontalAlignment.Right)
                        panel = this.hostBR;
                    else
                        panel = this.hostBC;
                }

                button.Margin = new Thickness(5);
                panel.Children.Add(button);
            }
        }

        /// <summary>
        /// An action takes priority over a special type. With a confirm message, the command rides
        /// on the dialog's Tag so the callback can find it.
        /// </summary>
        private void OnCommandButtonClick(object sender, RoutedEventArgs e)
        {
            ButtonBase button = sender as ButtonBase;
            if (button != null)
            {
                EditableRuleItemCommand command = button.Tag as EditableRuleItemCommand;
                if (command != null && command.CommandAction != null)
                {
                    if (string.IsNullOrWhiteSpace(command.ConfirmMessage))
                    {
                        command.CommandAction();
                    }
                    else
                    {
                        MessageDialog.Question(command.ConfirmMessage, MessageDialogButton.OKCancel, OnButtonConfirmation).Tag = command;
                    }
                }
                else if (command != null && command.SpecialType.HasValue)
                {
                    switch (command.SpecialType)
                    {
                        // Only CloseLayer is handled; other special types do nothing.
                        case EditableRuleItemCommandType.CloseLayer:
                            this.OnCloseButtonClick(sender, e);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The command runs only when the dialog closes with OK; Cancel or a dialog without a
        /// command does nothing.
        /// </summary>
        private void OnButtonConfirmation(MessageDialogBase sender, MessageDialogEventArgs args)
        {
            EditableRuleItemCommand command = sender == null ? null : sender.Tag as EditableRuleItemCommand;
            if (command != null && command.CommandAction != null)
            {
                if (args.MessageDialogResult == MessageDialogButton.OK)
                {
                    command.CommandAction();
                }
            }
        }

        public void Dispose()
        {
            // Passing null detaches the current step, disposes its header and editor and hides the
            // layer before the designer is unhooked.
            this.InitializeView(null);
            if (currentStep != null)
            {
                currentStep.PropertyChanged -= this.OnCurrentStepPropertyChanged;
                this.currentStep = null;
            }
            if (this.designer != null)
            {
                this.designer.PropertyChanged -= this.OnDesignerPropertyChanged;
                this.designer = null;
            }
            if (this.window != null)
            {
                this.window.Close();
                this.window = null;
            }
        }

        public bool HasProvidedObject(Type type)
        {
            object o = this.GetProvidedObject(type);
            return o != null;
        }

        public T GetProvidedObject<T>()
        {
            object o = this.GetProvidedObject(typeof(T));
            return o is T ? (T)o : default(T);
        }

        /// <summary>
        /// Builds Extenders.GetProvidedStuff for the requested type and calls it statically with
        /// the designer as its only argument. Any failure, including a type the method cannot take,
        /// yields null, so HasProvidedObject returns false and the generic form returns default.
        /// </summary>
        public object GetProvidedObject(Type type)
        {
            object o = null;
            try
            {
                var extensions = typeof(NorbeTix.UI.Providers.Extenders)
                .GetMethod("GetProvidedStuff")
                .MakeGenericMethod(type);
                o = extensions.Invoke(null, new[] { this.designer });
            }
            catch
            {
                o = null;
            }

            return o;
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }
    }
}
