/*
 * Turns an IPlatformAction into a clickable button styled as a link. Setting PlatformAction,
 * directly or through a binding, runs the property callback, which calls SetPlatformAction. That
 * method picks one of three nested ICommand types from the action's PlatformActionType and shows
 * the action's Text as content. OpenUrlElementCommand navigates through
 * LocalServicesHelper.NavigationService, RunElementCommand hands a flow id to an IRunFlowHandler
 * found from the button, and DefaultElementCommand can never execute. IsInDesignTool must be set
 * before PlatformAction changes, because it is read only while the command is built; in the design
 * tool the commands get no owner and so stay disabled.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using Welnotec.Controls.Actions.Interfaces;
using System;
using NorbeTix.UI.Themes;

namespace Welnotec.Controls.ReportDesigner
{

    public class PlatformActionControl : Button
    {

        /// <summary>
        /// SetPlatformAction is reached only through this property's change callback; with a null
        /// default, a new control has no Command until a non-null action is set.
        /// </summary>
        public static readonly DependencyProperty PlatformActionProperty = DependencyProperty.Register("PlatformAction", typeof(IPlatformAction), typeof(PlatformActionControl), new PropertyMetadata(null, OnPlatformUrlPropertyChanged));
        private bool isInDesignTool;

        private static void OnPlatformUrlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PlatformActionControl;
            if (control != null)
            {
                control.SetPlatformAction(e.NewValue as IPlatformAction);
            }

        }

        public IPlatformAction PlatformAction
        {
            get { return (IPlatformAction)GetValue(PlatformActionProperty); }
            set { SetValue(PlatformActionProperty, value); }
        }

        public PlatformActionControl()
        {
            // The control starts with the link style, and SetPlatformAction replaces the style key
            // once an action is assigned.
            ThemeManager.SetStyleKey(this, "ButtonAsLink");
            this.Padding = new Thickness(0);
        }

        public bool IsInDesignTool
        {
            get { return isInDesignTool; }
            set { isInDesignTool = value; }
        }

        private void SetPlatformAction(IPlatformAction platformAction)
        {
            if (platformAction != null)
            {
                if (platformAction.PlatformActionType == PlatformActionType.OpenUrl)
                {
                    // In the design tool the parameterless constructor leaves owner null, so
                    // CanExecute returns false and clicking does nothing.
                    Command = IsInDesignTool ? new OpenUrlElementCommand() : new OpenUrlElementCommand(this, platformAction);
                }
                else if (platformAction.PlatformActionType == PlatformActionType.RunFlow)
                {
                    Command = IsInDesignTool ? new RunElementCommand() : new RunElementCommand(this, platformAction);
                }
                else if (platformAction.PlatformActionType == PlatformActionType.Default)
                {

                    // Default actions open a URL only when their Url is non-empty, otherwise the
                    // button is inert; the cast requires Default-typed actions to be
                    // DefaultPlatformAction instances.
                    if (!String.IsNullOrEmpty(((DefaultPlatformAction)platformAction).Url))
                    {
                        Command = IsInDesignTool ? new OpenUrlElementCommand() : new OpenUrlElementCommand(this, platformAction);
                    }
                    else
                    {
                        Command = new DefaultElementCommand();
                    }

                }
                else if (platformAction.PlatformActionType == PlatformActionType.Unkown)
                {
                    Command = new DefaultElementCommand();
                }

                // Text is shown whenever the action is non-null, even when the chosen command
                // leaves the button disabled.
                this.Content = platformAction.Text;
            }
            else
            {
                // A null action, which PlatformActionConverter returns for unrecognised strings,
                // gives an empty button that cannot be clicked.
                Command = new DefaultElementCommand();
                this.Content = null;
            }
            // Commands that can execute look like links, and the default command renders as plain
            // text; for example, a Default action with an empty Url gets DefaultElementCommand and
            // the ButtonAsPlainText style.
            string themeKey = Command is DefaultElementCommand ? "ButtonAsPlainText" : "ButtonAsLink";
            ThemeManager.SetStyleKey(this, themeKey);
        }

        /// <summary>
        /// CanExecute is always false, so a Button holding this command is disabled and a click
        /// never reaches Execute; CanExecuteChanged is never raised.
        /// </summary>
        private class DefaultElementCommand : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return false;
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
            }
        }

        private class OpenUrlElementCommand : ICommand
        {
            private DependencyObject owner;
            private string url;
            private bool showPopup;
            private IPlatformAction platformAction;

            public OpenUrlElementCommand()
            { }

            public OpenUrlElementCommand(DependencyObject owner, IPlatformAction platformAction)
            {
                this.owner = owner;
                this.PlatformAction = platformAction;
            }
            public bool CanExecute(object parameter)
            {
                // Both an owner and a URL are needed; url is filled only from an
                // OpenUrlPlatformAction, so any other action type yields a disabled command.
                return owner != null && !String.IsNullOrEmpty(url);
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                // Opens the stored URL with the action's showPopup flag; the second argument is
                // fixed to true.
                LocalServicesHelper.NavigationService.NavigateToUrl(url, true, showPopup);
            }

            private IPlatformAction PlatformAction
            {
                get { return platformAction; }
                set
                {
                    platformAction = value;
                    var openUrl = platformAction as OpenUrlPlatformAction;
                    if (openUrl != null)
                    {
                        url = openUrl.Url;
                        showPopup = openUrl.ShowPopup;
                    }
                    // Lets a Button already using this command re-query CanExecute; during
                    // construction no handler is attached yet, because the command is assigned to
                    // the button afterwards.
                    if (CanExecuteChanged != null)
                    {
                        CanExecuteChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        private class RunElementCommand : ICommand
        {
            private DependencyObject owner;
            private string flowId;//guid
            private bool showUI;
            private IPlatformAction platformAction;

            public RunElementCommand()
            { }

            public RunElementCommand(DependencyObject owner, IPlatformAction platformAction)
            {
                this.owner = owner;
                this.PlatformAction = platformAction;
            }
            public bool CanExecute(object parameter)
            {
                return owner != null && !String.IsNullOrEmpty(flowId);
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                // The handler is looked up from the owner when the button is clicked, not at
                // construction; when none is found the click is ignored.
                IRunFlowHandler flowHandler = owner.GetProvidedStuff<IRunFlowHandler>();
                if (flowHandler != null)
                {
                    flowHandler.RunFlowHandler(flowId, showUI);
                }

            }

            private IPlatformAction PlatformAction
            {
                get { return platformAction; }
                set
                {
                    platformAction = value;
                    // flowId and showUI are copied only from a RunFlowPlatformAction; any other
                    // type leaves flowId null and CanExecute false.
                    var runFlow = platformAction as RunFlowPlatformAction;
                    if (runFlow != null)
                    {
                        flowId = runFlow.FlowId;
                        showUI = runFlow.ShowUI;
                    }
                    if (CanExecuteChanged != null)
                    {
                        CanExecuteChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
    }
}
