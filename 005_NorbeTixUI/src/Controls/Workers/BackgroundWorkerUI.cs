/*
 * Hosts the progress and error UI for a running operation. Log elements go into a details panel,
 * and user-supplied interactive content goes into a separate host. Three visual state groups are
 * driven from the control's own flags. OnApplyTemplate binds the template parts and forces every
 * state once. After that, the Exception setter, the TitleAndDetailsVisible setter and the details
 * toggle call RefreshVisualState, which only moves groups whose state changed. Callers add content
 * through SafeShowControl on the UI thread and clear it with HideInteractiveControl. The Close
 * button raises CloseButtonClick, and setters raise PropertyChanged for bindings.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DecisionsFramework.SL;

namespace NorbeTix.UI.Controls.Workers
{
    /// <summary>
    /// The UI shown while a server-side operation is running.
    /// </summary>
    [TemplatePart(Name = "CloseButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "CopyDetailsButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "DetailsButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "DetailsPanel", Type = typeof(Panel))]
    [TemplatePart(Name = "InteractiveHost", Type = typeof(ContentControl))]
    [TemplateVisualState(GroupName = "Common", Name = "Crashed")]
    [TemplateVisualState(GroupName = "Common", Name = "Normal")]
    [TemplateVisualState(GroupName = "Details", Name = "DetailsCollapsed")]
    [TemplateVisualState(GroupName = "Details", Name = "DetailsExpanded")]
    [TemplateVisualState(GroupName = "TitleAndDetails", Name = "Hidden")]
    [TemplateVisualState(GroupName = "TitleAndDetails", Name = "Shown")]
    public sealed class BackgroundWorkerUI : ContentControl, INotifyPropertyChanged
    {
        #region Data members
        string windowTitle = string.Empty;

        // Panel used to record log messages when standard UI is shown.
        Panel detailsPanel;
        // ContentControl for hosting user-defined interactive UI.
        ContentControl interactiveHost;
        ButtonBase copyDetailsButton;
        ButtonBase closeButton;
        ToggleButton detailsButton;
        /// <summary>
        /// Last state names passed to VisualStateManager for each group; they start null, so the
        /// first refresh always applies every group.
        /// </summary>
        string lastDetailsState;
        string lastCommonState;
        string lastTitleAndDetailsState;
        Exception exception;
        EventHandler closeButtonClickHandler;
        PropertyChangedEventHandler propertyChangedHandler;
        string failedTitle = string.Empty;
        /// <summary>
        /// canClose starts false and changes only through CanClose or the Exception setter.
        /// </summary>
        bool canClose = false;
        bool detailsVisible = false;
        bool titleAndDetailsVisible = true;
        bool isRunning = true;
        bool canCloseWhenCrashed;
        #endregion

        #region Construction
        public BackgroundWorkerUI()
        {
            // Initial titles; the getters still fall back to string.Empty if null is assigned
            // later.
            this.WindowTitle = "Initializing...";
            this.FailedTitle = "Initialization Failed!";
        }
        #endregion

        #region Properties
        public string WindowTitle
        {
            get { return this.windowTitle ?? string.Empty; }
            set
            {
                if (this.windowTitle == value)
                    return;
                this.windowTitle = value;
                this.OnPropertyChanged("WindowTitle");
            }
        }

        public string FailedTitle
        {
            get { return this.failedTitle ?? string.Empty; }
            set
            {
                if (this.failedTitle == value)
                    return;
                this.failedTitle = value;
                this.OnPropertyChanged("FailedTitle");
            }
        }

        public bool CanClose
        {
            get { return this.canClose; }
            set
            {
                if (this.canClose == value)
                    return;
                this.canClose = value;
                this.OnPropertyChanged("CanClose");
                // HasCloseButton reads the same field, so bindings on it are notified here as
                // well.
                this.OnPropertyChanged("HasCloseButton");
            }
        }

        /// <summary>
        /// Read-only mirror of CanClose; it has no setter of its own and is announced from
        /// CanClose's setter.
        /// </summary>
        public bool HasCloseButton
        {
            get { return this.canClose; }
        }

        public bool CanCloseWhenCrashed
        {
            get => canCloseWhenCrashed;
            set => canCloseWhenCrashed = value;
        }

        public Exception Exception
        {
            get { return this.exception; }
            set
            {
                // Off the UI thread the assignment is passed to SilverDispatcher.Send, which calls
                // this setter again with the same value; the state work below runs only when
                // IsOnUIThread is true, since it touches visual states.
                if (!SilverDispatcher.IsOnUIThread)
                {
                    SilverDispatcher.Send<Exception>(x => Exception = x, value);
                    return;
                }
                if (this.exception == value)
                    return;
                this.exception = value;
                // An exception allows closing only when CanCloseWhenCrashed is true, and clearing
                // it back to null always sets CanClose false. Example: with CanCloseWhenCrashed
                // true, Exception = ex gives CanClose true, and Exception = null then gives false.
                // CanCloseWhenCrashed is read at this moment, so set it before assigning the
                // exception.
                this.CanClose = this.exception != null ? this.CanCloseWhenCrashed : false;
                // Moves the Common group to Crashed, or back to Normal.
                this.RefreshVisualState(false);
                this.OnPropertyChanged("Exception");
            }
        }

        public bool TitleAndDetailsVisible
        {
            get { return this.titleAndDetailsVisible; }
            set
            {
                // No equality check: every assignment refreshes the visual states and raises
                // PropertyChanged, even when the value is unchanged.
                this.titleAndDetailsVisible = value;
                this.RefreshVisualState(false);
                this.OnPropertyChanged("TitleAndDetailsVisible");
            }
        }

        public bool IsRunning
        {
            get { return this.isRunning; }
            set
            {
                if (this.isRunning == value)
                    return;
                this.isRunning = value;
                this.OnPropertyChanged("IsRunning");
            }
        }
        #endregion

        #region Events
        public event EventHandler CloseButtonClick
        {
            add { closeButtonClickHandler = (EventHandler)System.Delegate.Combine(closeButtonClickHandler, value); }
            remove { closeButtonClickHandler = (EventHandler)System.Delegate.Remove(closeButtonClickHandler, value); }
        }

        /// <summary>
        /// Each template part is compared with the one held before, and click handlers move from
        /// the old part to the new one only when the part changed, so repeat calls do not subscribe
        /// twice. A missing part leaves its field null, and later code checks for that.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var newDetailsPanel = this.GetTemplateChild("DetailsPanel") as Panel;
            if (newDetailsPanel != detailsPanel)
            {
                this.detailsPanel = newDetailsPanel;
            }

            var newDetailsButton = this.GetTemplateChild("DetailsButton") as ToggleButton;
            if (newDetailsButton != detailsButton)
            {
                if (detailsButton != null)
                    detailsButton.Click -= this.OnDetailsToggleButtonClick;
                this.detailsButton = newDetailsButton;
                if (detailsButton != null)
                    detailsButton.Click += this.OnDetailsToggleButtonClick;
            }

            var newCopyDetailsButton = this.GetTemplateChild("CopyDetailsButton") as ButtonBase;
            if (newCopyDetailsButton != copyDetailsButton)
            {
                if (copyDetailsButton != null)
                    copyDetailsButton.Click -= this.OnDetailsCopyButtonClick;
                this.copyDetailsButton = newCopyDetailsButton;
                if (copyDetailsButton != null)
                    copyDetailsButton.Click += this.OnDetailsCopyButtonClick;
            }

            var newCloseButton = this.GetTemplateChild("CloseButton") as ButtonBase;
            if (newCloseButton != closeButton)
            {
                if (closeButton != null)
                    closeButton.Click -= this.OnCloseButtonClick;
                this.closeButton = newCloseButton;
                if (closeButton != null)
                    closeButton.Click += this.OnCloseButtonClick;
            }

            var newInteractiveHost = this.GetTemplateChild("InteractiveHost") as ContentControl;
            if (newInteractiveHost != interactiveHost)
            {
                // Interactive content survives a template change: it is detached from the old host
                // first, because an element can have only one parent, then placed in the new host.
                // If the new template has no InteractiveHost, the old content is not placed
                // anywhere.
                var oldContent = interactiveHost != null ? interactiveHost.Content : null;
                if (interactiveHost != null)
                    interactiveHost.Content = null;
                this.interactiveHost = newInteractiveHost;
                if (interactiveHost != null)
                    interactiveHost.Content = oldContent;
            }

            // force is true because a freshly applied template starts in its default states, so
            // the cached last states may no longer match what is shown.
            this.RefreshVisualState(true);
        }

        #endregion

        #region Private functions
        private void OnDetailsCopyButtonClick(object sender, RoutedEventArgs e)
        {
            this.CopyLog();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            if (closeButtonClickHandler != null)
                closeButtonClickHandler(this, EventArgs.Empty);
        }

        private void OnDetailsToggleButtonClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable for three-state toggles; when it is null, or the button is
            // missing, the flag is flipped instead of copied.
            var result = this.detailsButton == null ? null : this.detailsButton.IsChecked;
            this.detailsVisible = result != null ? result.Value : !this.detailsVisible;
            this.RefreshVisualState(false);
        }

        private void RefreshVisualState(bool force)
        {
            // Marshalled the same way as the Exception setter, since VisualStateManager has to be
            // called on the UI thread.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<bool>(this.RefreshVisualState, force);
                return;
            }
            // Each group's target name comes from one flag: detailsVisible, whether exception is
            // null, and titleAndDetailsVisible.
            var detailsState = this.detailsVisible ? "DetailsExpanded" : "DetailsCollapsed";
            var commonState = this.exception == null ? "Normal" : "Crashed";
            var titleAndDetailsState = this.titleAndDetailsVisible ? "Shown" : "Hidden";

            // A group moves only when its name differs from the last one sent, unless force is
            // set; the assignment inside the call records the new name. Example: setting an
            // exception while lastCommonState is Normal gives Crashed, which differs, so only the
            // Common group transitions.
            if (detailsState != this.lastDetailsState || force)
                VisualStateManager.GoToState(this, this.lastDetailsState = detailsState, true);
            if (commonState != this.lastCommonState || force)
                VisualStateManager.GoToState(this, this.lastCommonState = commonState, true);
            if (titleAndDetailsState != this.lastTitleAndDetailsState || force)
                VisualStateManager.GoToState(this, this.lastTitleAndDetailsState = titleAndDetailsState, true);
        }

        private void CopyLog()
        {
            var builder = new StringBuilder();
            // Only TextBlock children are copied, one line each; any other element added to the
            // panel through SafeShowControl is skipped.
            if (this.detailsPanel != null)
            {
                foreach (var element in this.detailsPanel.Children)
                {
                    var textBlock = element as TextBlock;
                    if (textBlock == null)
                        continue;
                    builder.AppendLine(textBlock.Text);
                }
            }
            // With nothing to copy, the clipboard is left untouched.
            if (builder.Length == 0)
                return;
            // Uses the browser window's clipboardData object through the HTML bridge; when the
            // window has no such property, the method returns without copying.
            var dataProvider = (ScriptObject)HtmlPage.Window.GetProperty("clipboardData");
            if (dataProvider == null)
                return;
            dataProvider.Invoke("setData", "text", builder.ToString());
        }

        #endregion

        #region Internal functions
        internal void SafeShowControl(UIElement element, bool interactive, bool hideTitleAndDetails = false)
        {
            // Unlike the property setters, this method does not marshal to the UI thread; it
            // throws when called from another thread.
            if (!SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("You can only call BackgroundWorkerUI.SafeShowControl on the UI thread.");

            var fElement = element as FrameworkElement;
            if (fElement != null)
            {
                // Pins the element to the top and stretches it across the width of its container.
                fElement.VerticalAlignment = VerticalAlignment.Top;
                fElement.HorizontalAlignment = HorizontalAlignment.Stretch;
            }

            // && binds tighter than ||, so the element goes to the details panel when it is not
            // interactive, or when it is interactive but there is no interactive host. If neither
            // target exists (no panel for a non-interactive element, or no host and no panel for
            // an interactive one), the element is not shown.
            if (!interactive && this.detailsPanel != null || interactive && this.interactiveHost == null && this.detailsPanel != null)
            {
                // Log-style content accumulates: each call appends another child.
                detailsPanel.Children.Add(element);
            }
            else if (interactive && this.interactiveHost != null)
            {
                // Interactive content replaces whatever the host held before.
                this.interactiveHost.Content = element;
                // Setting this control's own Content height to NaN gives it automatic height, so
                // it can grow to fit the new interactive element.
                if (this.Content != null && this.Content is FrameworkElement)
                    ((FrameworkElement) this.Content).Height = double.NaN;
            }
            // Runs on every call, including calls that showed nothing, so a later call without
            // hideTitleAndDetails shows the title and details again.
            this.TitleAndDetailsVisible = !hideTitleAndDetails;
        }

        internal void HideInteractiveControl()
        {
            // Restores the title and details before clearing the host, undoing a SafeShowControl
            // call that hid them.
            TitleAndDetailsVisible = true;
            if (interactiveHost != null)
                interactiveHost.Content = null;
        }
        #endregion

        #region INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyChangedHandler = (PropertyChangedEventHandler)System.Delegate.Combine(this.propertyChangedHandler, value); }
            remove { this.propertyChangedHandler = (PropertyChangedEventHandler)System.Delegate.Remove(this.propertyChangedHandler, value); }
        }

        /// <summary>
        /// Does nothing without subscribers; the event is raised on whichever thread ran the
        /// setter.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.propertyChangedHandler != null)
                this.propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
