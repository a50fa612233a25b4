/*
 * Hosts a wizard of quick-add steps inside a floating flow-builder view. It swaps each step's UI
 * into this grid and rebuilds the bottom toolbar from that step's button labels. A step moves
 * forward by raising MoveNext, which pushes the outgoing step on a stack, and moves back by
 * raising MoveBack, which pops one; backing out past the first step completes the wizard.
 * HandleButton maps a button label for a newly added component to one outcome: closing, a property
 * page, the component's default editor, a connection from an output path, or a menu of paths.
 * Closed is raised when the parent view closes or a step completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Tree;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Themes;
using DecisionsFramework.SL;
using System.ComponentModel;
using Welnotec.Designers.Flows.Adorners;
using DecisionsFramework.Design.Flow;
using Welnotec.Designers.Flows.Editors;
using NorbeTix.UI.Controls;
using System.ServiceModel;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Controls.Layers;
using System.Threading;

namespace Welnotec.Designers.Flows.QuickAdd
{
    public partial class QuickAddHost : Grid, IMiniWizardPanel
    {
        /// <summary>
        /// Fired when the whole panel is done with its whole life and
        /// can go away because the user cancelled, or the step is complete
        /// Can be a cancel event, or just the submission of a step
        /// </summary>
        public event EventHandler Closed;
        /// <summary>
        /// Fires this event every time a step is done with, becoming complete, for whatever reason, 
        /// doesn't mean that Closed will fire
        /// </summary>
        public event EventHandler StepCreated = null;

        /// <summary>
        /// Holds the steps left behind by MoveNext, with the most recent on top. It is created on
        /// the first forward move, so it stays null until then, and MoveBack treats null the same
        /// as an empty stack.
        /// </summary>
        private Stack<IQuickAddStep> previousSteps = null;
        private IQuickAddStep currentStep = null;
        private IQuickAddStep firstStep = null;
        private FlowQuickAddContext context = null;
        private FlowBuilderExtraView parentView = null;

        public QuickAddHost(FlowQuickAddContext context, IQuickAddStep firstStep, FlowBuilderExtraView parentView)
        {
            if (parentView == null)
                throw new ArgumentNullException("parentView");

            this.parentView = parentView;

            if (context == null)
                throw new ArgumentNullException("context");

            this.context = context;

            // Context.Host is set before the first step is initialized, so that step can already
            // reach this host through the context it receives.
            this.context.Host = this;
            this.firstStep = firstStep;

            // InitializeComponent runs before the first step is set up, so that bottomToolbar and
            // btnCancel are in place when SetupButtons reads them; SetupButtons skips either one
            // while it is null.
            InitializeComponent();
            currentStep = this.firstStep;
            InitializeStep();
            // Lets the host raise Closed when the floating view is closed from outside; the
            // handler unsubscribes itself.
            parentView.Closed += OnParentViewClosed;
        }

        void OnParentViewClosed(FlowBuilderExtraView parentView)
        {
            // The event passes the view that closed, and only this host's own view leads to
            // Closed.
            if (this.parentView == parentView)
            {
                this.parentView.Closed -= OnParentViewClosed;
                if (Closed != null)
                    Closed(this, EventArgs.Empty);
            }
        }

        UIElement content = null;

        void InitializeStep()
        {
            // Each step gets the shared context every time it becomes current, including when
            // MoveBack returns to it after CameBack.
            currentStep.Initialize(context);

            // The previous step's UI is removed first, so the grid holds at most one step UI at a
            // time.
            if (content != null)
                Children.Remove(content);

            content = currentStep == null ? null : currentStep.CreateUI();

            if (content != null)
            {
                // This is a little dumb
                if (content is FrameworkElement)
                {
                    FrameworkElement fe = (FrameworkElement)content;
                    // The step UI spans two columns and stretches with an 8-pixel margin, so it
                    // fills the host's layout area.
                    Grid.SetColumnSpan(fe, 2);
                    fe.HorizontalAlignment = HorizontalAlignment.Stretch;
                    fe.VerticalAlignment = VerticalAlignment.Stretch;
                    fe.Margin = new Thickness(8);
                }

                // Children.Add throws if the element already has a parent, so a reused element is
                // first detached from a Panel or ContentControl parent; other kinds of parent are
                // left as they are.
                DependencyObject current = VisualTreeHelper.GetParent(content);

                if (current != null)
                {
                    if (current is Panel)
                        ((Panel)current).Children.Remove(content);
                    else if (current is ContentControl && ((ContentControl)current).Content == content)
                        ((ContentControl)current).Content = null;
                }

                Children.Add(content);
            }

            // Any property change on the step, such as IsValid, rebuilds the buttons so their
            // enabled state follows the step.
            if (currentStep != null && currentStep is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)currentStep).PropertyChanged += OnCurrentStepPropertyChanged;
            }

            SetupButtons();

            if (currentStep != null)
            {
                // Every move path detaches these three handlers before it switches steps, so only
                // the current step can drive the host.
                currentStep.MoveNext += OnCurrentStepMoveNext;
                currentStep.MoveBack += OnCurrentStepMoveBack;
                currentStep.Completed += OnCurrentStepCompleted;
            }
        }

        void OnCurrentStepMoveBack()
        {
            if (currentStep != null)
            {
                if (currentStep is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)currentStep).PropertyChanged -= OnCurrentStepPropertyChanged;

                currentStep.MoveNext -= OnCurrentStepMoveNext;
                currentStep.MoveBack -= OnCurrentStepMoveBack;
                currentStep.Completed -= OnCurrentStepCompleted;
            }

            // An empty or never-created stack gives null, which means the user is backing out of
            // the first step.
            IQuickAddStep backStep = previousSteps == null || previousSteps.Count <= 0 ? null : previousSteps.Pop();

            // The assignment inside the condition leaves currentStep null when there is nothing to
            // return to, and the wizard then completes.
            if ((currentStep = backStep) != null)
            {
                currentStep.CameBack();
                InitializeStep();
            }
            else
            {
                OnCurrentStepCompleted();
            }
        }

        void OnCurrentStepCompleted()
        {
            // Completion hides the floating view and raises Closed, whether it comes from the step
            // itself or from backing out.
            if (parentView != null)
                parentView.Hide();

            if (Closed != null)
                Closed(this, EventArgs.Empty);
        }

        void OnCurrentStepMoveNext(IQuickAddStep step)
        {
            if (previousSteps == null)
                previousSteps = new Stack<IQuickAddStep>();

            if (currentStep != null)
            {
                // The outgoing step is pushed so that MoveBack can return to it later.
                previousSteps.Push(currentStep);

                if (currentStep is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)currentStep).PropertyChanged -= OnCurrentStepPropertyChanged;

                currentStep.MoveNext -= OnCurrentStepMoveNext;
                currentStep.MoveBack -= OnCurrentStepMoveBack;
                currentStep.Completed -= OnCurrentStepCompleted;
            }

            currentStep = step;
            InitializeStep();
        }

        void OnCurrentStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetupButtons();
        }

        void ClearButtons()
        {
            if (bottomToolbar == null)
                return;

            // Each generated button's Click handler is detached before the toolbar is emptied, so
            // removed buttons no longer call into the host.
            foreach (Button button in bottomToolbar.Children.OfType<Button>())
            {
                button.Click -= OnNextButtonClick;
            }

            bottomToolbar.Children.Clear();
        }

        void SetupButtons()
        {
            ClearButtons();

            if (bottomToolbar == null || currentStep == null)
                return;

            // A null NextStepButtons counts as no buttons. Each label becomes one button, and its
            // text serves as both caption and Tag, which is the key later passed to Submit.
            string[] buttons = currentStep.NextStepButtons ?? new string[0];

            if (btnCancel != null)
            {
                btnCancel.Margin = new Thickness(5, 0, 5, 0);

                // Only the Visible and Collapsed states are switched here, so a cancel button set
                // to Hidden stays hidden.
                if (btnCancel.Visibility == Visibility.Visible && !currentStep.CanCancel)
                    btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                else if (btnCancel.Visibility == System.Windows.Visibility.Collapsed && currentStep.CanCancel)
                    btnCancel.Visibility = Visibility.Visible;
            }

            foreach (string button in buttons)
            {
                Button textButton = new Button();
                ThemeManager.SetStyleKey(textButton, "Button");
                textButton.Tag = button;
                textButton.Content = button;
                textButton.Margin = new Thickness(0, 0, 8, 0);
                textButton.ClickMode = ClickMode.Release;
                textButton.Click += OnNextButtonClick;
                // Enabled state is a snapshot of IsValid; it is refreshed because PropertyChanged
                // calls SetupButtons again.
                textButton.IsEnabled = currentStep.IsValid;
                bottomToolbar.Children.Add(textButton);
            }

            if (bottomToolbar != null)
            {
                // The toolbar is shown when the step can cancel or has at least one button. For
                // example, CanCancel false with no buttons collapses it.
                bool visible = currentStep.CanCancel || !ArrayUtilities.IsEmpty(buttons);

                if (bottomToolbar.Visibility == System.Windows.Visibility.Visible && !visible)
                    bottomToolbar.Visibility = System.Windows.Visibility.Collapsed;
                else if (bottomToolbar.Visibility == System.Windows.Visibility.Collapsed && visible)
                    bottomToolbar.Visibility = System.Windows.Visibility.Visible;
            }
        }

        void OnNextButtonClick(object sender, RoutedEventArgs args)
        {
            Button littleTeaButton = sender as Button;

            // The label stored in Tag is submitted as the button key, and the clicked button is
            // passed as the view.
            if (littleTeaButton != null && currentStep != null)
                currentStep.Submit(littleTeaButton.Tag as string, littleTeaButton);
        }

        void OnCancelButtonClick(object sender, RoutedEventArgs args)
        {
            InvokeCancel();
        }

        /// <summary>
        /// Cancels the current step and then hides the view; Closed is not raised directly here.
        /// </summary>
        internal void InvokeCancel()
        {
            currentStep.Cancel();
            parentView.Hide();
        }

        internal void InvokeButton(string buttonKey, UIElement view)
        {
            if (currentStep != null)
                currentStep.Submit(buttonKey, view);
        }


        internal static QuickAddHost ShowQuickAddHost(FlowQuickAddContext context, FlowDesigner designer, GlobalPoint stickTo, System.Windows.HorizontalAlignment initialPosition = HorizontalAlignment.Left)
        {
            // Scrolls the source step into view with an offset of 400 whose sign follows the side
            // the view opens on: +400 for Left and −400 otherwise.
            designer.BringStepIntoView(context.FromStepId, initialPosition == HorizontalAlignment.Left ? 400 : -400);

            FlowBuilderExtraView extraView = new FlowBuilderExtraView(designer, null, stickTo, true);

            QuickAddHost newQuickAddHost = new QuickAddHost(context, context.FirstPage, extraView);

            extraView.HorizontalAlignment = initialPosition;
            // The host is built before InitializeView, so the view receives an already initialized
            // first step.
            extraView.InitializeView(newQuickAddHost);
            extraView.Show(true);
            return newQuickAddHost;
        }

        internal void HandleButton(string button, UIElement view, NewFlowEntityInfo entity, FlowQuickAddContext context, bool ignoreDefaultEditor = false, bool showFullEditorPage = true)
        {
            // Missing display data is looked up from the designer's component through the
            // dispatcher. If it is still missing, the checks below find no default editor and no
            // output paths.
            if (entity.StepDisplayData == null)
            {
                // Re-get the component info
                SilverDispatcher.Send(() =>
                {
                    FlowComponent component = context.Designer.GetComponentById(entity.EntityId);
                    if (component != null)
                        entity.StepDisplayData = component.DisplayData;
                });
            }

            // Labels are compared as exact strings, and "Create & Setup Step" wins over every
            // other case.
            bool doCreateAndSetup = button == "Create & Setup Step";

            // The step has a default editor
            bool hasDefaultEditor = !ignoreDefaultEditor && entity.StepDisplayData != null && !String.IsNullOrWhiteSpace(entity.StepDisplayData.DefaultEditorClass);

            bool justAdd = button == "Add" || button == "Add Default";

            // Decision order: "Create & Setup Step" opens a property page; otherwise a default
            // editor, unless ignoreDefaultEditor is set, is shown. Otherwise "Add" or "Add
            // Default" goes to path handling, and any other label completes the wizard. For
            // example, "Add" with two output paths shows a menu, while "Add Default" with two
            // paths uses the first one.
            if (!doCreateAndSetup && !hasDefaultEditor)
            {
                if (!justAdd)
                {
                    SilverDispatcher.Send(OnCurrentStepCompleted);
                }
                else if (justAdd)
                {
                    // With no output paths, the full property page opens, or the view is only
                    // hidden when showFullEditorPage is false.
                    if (entity.StepDisplayData == null || entity.StepDisplayData.OutputPaths == null || entity.StepDisplayData.OutputPaths.Length == 0)
                    {
                        if (showFullEditorPage)
                        {
                            SilverDispatcher.Send(EditAddedStep, context, entity);
                        }
                        else if (parentView != null)
                        {
                            parentView.Hide();
                        }
                    }
                    else if (entity.StepDisplayData.OutputPaths.Length == 1 || button == "Add Default")
                    {
                        // With one path, or with "Add Default", OutputPaths[0] is used.
                        SilverDispatcher.Send(AddNewOnPath, context, entity.StepDisplayData.OutputPaths[0], entity);
                    }
                    else
                    {
                        SilverDispatcher.Send((Action<NewFlowEntityInfo, FlowQuickAddContext>)((e, c) =>
                        {
                            // Builds one menu item per path, labelled "Add on: 'name'". Each
                            // item's Tag carries the context, the entity and the path for
                            // AddStepContextMenuItemClick.
                            ContextMenuView contextMenu = new ContextMenuView(e.StepDisplayData.OutputPaths.Select(p => new ContextMenuItem(String.Format("Add on: '{0}'", p), AddStepContextMenuItemClick)
                            {
                                Tag = new Tuple<FlowQuickAddContext, NewFlowEntityInfo, string>(context, e, p)
                            }))
                            {
                                AutoCloseMenu = true,
                                AutoHideMenu = true,
                                Highlighted = true
                            };

                            contextMenu.ShowAtBottom(view);
                        }), entity, context);
                    }
                }
            }
            else if (doCreateAndSetup)
            {
                SilverDispatcher.Send(EditAddedStep, context, entity);
            }
            else if (hasDefaultEditor)
            {
                SilverDispatcher.Send(ShowDefaultEditor, context, entity);
            }

            // StepCreated is raised on every call, whichever branch ran, after its work has been
            // handed to the dispatcher.
            if (this.StepCreated != null)
                this.StepCreated(this, EventArgs.Empty);
        }

        void AddStepContextMenuItemClick(ContextMenuItem item)
        {
            // Items whose Tag is not this tuple are ignored.
            Tuple<FlowQuickAddContext, NewFlowEntityInfo, string> t = item == null ? null : item.Tag as Tuple<FlowQuickAddContext, NewFlowEntityInfo, string>;

            if (t == null)
                return;

            AddNewOnPath(t.Item1, t.Item3, t.Item2);
        }


        void EditAddedStep(FlowQuickAddContext context, NewFlowEntityInfo entity)
        {
            // The page edits the added entity in the flow session. It is entered through the
            // forward path, so Back returns to the current step.
            FlowComponentContextBuilder builder = new FlowComponentContextBuilder(context.Designer.FlowSessionId, entity.EntityId, true, null);
            OnCurrentStepMoveNext(new PropertyGridPage(context, entity.EntityId, builder, false));
        }

        void ShowDefaultEditor(FlowQuickAddContext context, NewFlowEntityInfo entity)
        {
            // The editor type is looked up by full name; if it is not found, nothing happens and
            // the wizard stays on the current step.
            Type t = TypeUtilities.FindTypeByFullName(entity.StepDisplayData.DefaultEditorClass);

            if (t != null)
            {
                object o = Activator.CreateInstance(t);
                // An editor that implements IFlowStepDefaultEditorCustomUI runs on its own and the
                // wizard is then cancelled. A plain UIElement becomes a wizard page, and any other
                // object cancels the wizard.
                if (o is IFlowStepDefaultEditorCustomUI)
                {
                    IFlowStepDefaultEditorCustomUI w = (IFlowStepDefaultEditorCustomUI)o;

                    w.Initialize(context.FlowSessionId, entity.StepDisplayData);
                    w.Execute(context.Designer.GetProvidedStuff<ISilverContext>(), this.context);
                    InvokeCancel();
                }
                else
                {
                    UIElement ui = o as UIElement;

                    if (ui != null)
                        OnCurrentStepMoveNext(new DefaultEditorPage(context, entity, ui));
                    else
                        InvokeCancel();

                }
            }
        }

        void AddNewOnPath(FlowQuickAddContext context, string pathName, NewFlowEntityInfo entity)
        {
            // Completes the wizard first, then asks the designer's connect adorner to start a
            // connection from the path, passing context.FirstPage and a point 200 to the right of
            // the step. For example, a step at (300,120) gives the point (500,120).
            this.OnCurrentStepCompleted();
            GlobalPoint fakedPoint = new GlobalPoint((UIElement)context.Designer, new System.Windows.Point((entity.StepDisplayData.X + 200), entity.StepDisplayData.Y));
            FlowDesigner designer = context.Designer.GetProvidedStuff<FlowDesigner>();

            if (designer != null)
            {
                designer.SetAdornedComponent(entity.EntityId);

                ConnectAdorner adorner = designer.GetCurrentAdorner() as ConnectAdorner;

                if (adorner != null)
                    adorner.FakeQuickAddConnection(pathName, fakedPoint, context.FirstPage);
            }
        }

        /// <summary>
        /// Opens a designer; when autoResume is set, the added component is updated after the designer window closes
        /// </summary>
        internal void OpenDesigner(StepDisplayData stepInfo, string registrationId, ElementType elementType, bool autoResume, params KeyValuePair<string, string>[] designerParameters)
        {
            // A null result means no window was opened; AfterClose is hooked only when autoResume
            // is set.
            var x = ElementRegistrationEditHelper.OpenDesigner(elementType, this.context.FlowSessionId, stepInfo.StepID, registrationId, designerParameters);

            if (x != null && autoResume)
                x.AfterClose += (s, a) =>
                {
                    // Runs on a background thread so the service call and the wait do not block
                    // the UI.
                    SilverDispatcher.StartSafeThread(OnDesignerWindowClosed, registrationId, stepInfo);
                };
        }

        /// <summary>
        /// Runs, from background thread, after designer window closes; 
        /// </summary>
        void OnDesignerWindowClosed(string registrationId, StepDisplayData stepInfo)
        {
            // Runs twice. The first pass is off the UI thread: it calls UpdateWrapperSteps,
            // processes server events, pauses 500 ms and re-dispatches itself. The second pass is
            // on the UI thread and takes the else branch.
            if (!SilverDispatcher.IsOnUIThread)
            {
                FlowEditServiceClient client = new FlowEditServiceClient();
                client.UpdateWrapperSteps(SilverServices.Context, context.FlowSessionId, registrationId);
                ClientEventsHandler.GetNow(); // process server messages
                Thread.Sleep(500); // wait for 500 ms; most processing will occur on server

                SilverDispatcher.Send(this.OnDesignerWindowClosed, registrationId, stepInfo);
            }
            else
            {
                GlobalPoint fakedPoint = new GlobalPoint((UIElement)context.Designer, new System.Windows.Point((stepInfo.X + 200), stepInfo.Y));
                FlowDesigner designer = context.Designer.GetProvidedStuff<FlowDesigner>();

                if (designer != null)
                {
                    designer.SetAdornedComponent(stepInfo.StepID);

                    // The component is read again after the update, and a connection starts from
                    // its first output path only if it has any paths.
                    FlowComponent component = designer.SelectedComponent as FlowComponent;
                    if (component != null && component.DisplayData != null && ArrayUtilities.IsNotEmpty(component.DisplayData.OutputPaths))
                    {
                        ConnectAdorner adorner = designer.GetCurrentAdorner() as ConnectAdorner;

                        if (adorner != null)
                            adorner.FakeQuickAddConnection(component.DisplayData.OutputPaths[0], fakedPoint, context.FirstPage);
                    }
                }
            }

        }
    }
    static class QuickAddHostExtenders
    {
        /// <summary>
        /// Finds the host among the items the view provides; a null view gives null.
        /// </summary>
        internal static QuickAddHost GetQuickAddHost(this UIElement view)
        {
            return view == null ? null : view.GetProvidedStuff<QuickAddHost>();
        }
    }
}
