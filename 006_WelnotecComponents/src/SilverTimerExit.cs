/*
 * Provides a form component that selects its own outcome path once a configured time has passed,
 * with an optional on-screen countdown and an optional checkbox to cancel the exit. When loaded at
 * runtime it hooks key and mouse-button events on the application's root visual and starts
 * absoluteTimer, which fires the outcome after Time, and messageTimer, which ticks once per second
 * to update the countdown. With AfterInActive set, each key or click restarts the full wait and
 * hides the countdown; after a second without input, messageTimer hands off to idleTimer, which
 * shows the countdown. All the handlers share counter, lastInputTime and turnedOff, and Unloaded
 * detaches the root-visual handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Windows.Threading;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Core;
using NorbeTix.UI.Forms;
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Providers;
using System.Windows.Input;
using Welnotec.Components.Test;

namespace Welnotec.Components
{
    [SilverComponent("Timer Exit")]
    public class SilverTimerExit : ContentBase<TimerExit>, ISilverFormOutcomePathProvider
    {
        #region Properties

        
        /// <summary>
        /// Backing field; it may hold Default, which the getter reports as NoTimer.
        /// </summary>
        AutoExitDisplayMode displayMode;
        
        [WritableValue]
        [PropertyClassification(4, "DisplayMode", new string[] { "View" })]
        public AutoExitDisplayMode DisplayMode
        {
            get
            {
                // Mapping Default to NoTimer means every mode check in this class treats an unset
                // mode as no countdown display.
                return (displayMode == AutoExitDisplayMode.Default) ? AutoExitDisplayMode.NoTimer : displayMode;
            }
            set
            {
                displayMode = value;
                // The OnPropertyChanged override reacts to this name by refreshing the designer
                // preview through UpdateTypedContent.
                this.OnPropertyChanged("DisplayMode");
            }
        }


        /// <summary>
        /// Copied into absoluteTimer.Interval and counter only in SilverTimerExit_Loaded, so a
        /// change made after loading does not alter a running timer.
        /// </summary>
        TimeSpan time;
        [WritableValue]
        [PropertyClassification(2, "Exit After", new string[] { "Timer Data" })]
        public TimeSpan Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
                this.OnPropertyChanged("Time");
            }
        }

        /// <summary>
        /// When true, the countdown starts only after the user stops typing or clicking, and every
        /// input restarts the full wait.
        /// </summary>
        bool afterInactive;
        [WritableValue]
        [PropertyClassification(3, "Time Starts On User Inactivity", new string[] { "Timer Data" })]
        public bool AfterInActive
        {
            get
            {
                return afterInactive;
            }
            set
            {
                afterInactive = value;
                OnPropertyChanged("AfterInActive");
            }
        }

        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(1, "Outcome Name", new string[] { "Timer Data" })]
        public string OutcomePathName
        {
            get
            {
                // The outcome name is stored as ComponentName, so renaming the component renames
                // the outcome path and the reverse.
                return this.ComponentName;
            }
            set
            {
                this.ComponentName = value;
            }
        }


        /// <summary>
        /// Read-only and derived from the effective mode, so it is false both for NoTimer and for
        /// an unset (Default) mode.
        /// </summary>
        public bool IsTimerVisible
        {
            get
            {
                return !(DisplayMode == AutoExitDisplayMode.NoTimer);
            }
        }

        string timerCssClass;
        [WritableValue]
        [PropertyClassification(-5, "Timer Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList")]
        [PropertyHiddenByValue("IsTimerVisible", false, true)]
        public string TimerCssClass
        {
            get
            {
                return timerCssClass;
            }
            set
            {
                timerCssClass = value;
                OnPropertyChanged("TimerCssClass");
            }
        }

        string abortCheckboxHandleCssClass;
        [WritableValue]
        [PropertyClassification(-5, "Abort Checkbox Css Class", new string[] { "View", "Css Classes" })]
        [PropertyHiddenByValue("DisplayMode", AutoExitDisplayMode.Abortable, false)]
        [SelectStringEditor("CssClassList")]
        public string AbortCheckboxHandleCssClass
        {
            get
            {
                return abortCheckboxHandleCssClass;
            }
            set
            {
                abortCheckboxHandleCssClass = value;
                OnPropertyChanged("AbortCheckboxHandleCssClass");
            }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Fires timer_Tick once its Interval (the configured Time) elapses; that tick selects the
        /// outcome path.
        /// </summary>
        DispatcherTimer absoluteTimer;
        /// <summary>
        /// Ticks every second; it drives the plain countdown, or the inactivity detection when
        /// AfterInActive is set.
        /// </summary>
        DispatcherTimer messageTimer;
        /// <summary>
        /// Stays null until the first detected inactivity, which is why every use is guarded by a
        /// null check.
        /// </summary>
        DispatcherTimer idleTimer;

        /// <summary>
        /// Time of day of the last key or click, compared with DateTime.Now.TimeOfDay to detect one
        /// second without input.
        /// </summary>
        TimeSpan lastInputTime;
        /// <summary>
        /// Remaining time shown in the label; it is lowered by one second per tick and reset to the
        /// full interval on input or on turn-off.
        /// </summary>
        TimeSpan counter;

        /// <summary>
        /// Set once the abort checkbox is checked; nothing in this class clears it, and while it is
        /// set input no longer restarts the timers.
        /// </summary>
        bool turnedOff;
        #endregion
        public string[] PossibleOutcomeNames
        {
            get
            {
                // An unnamed component offers no outcome path, giving an empty array instead of
                // one containing an empty name.
                return String.IsNullOrEmpty(this.OutcomePathName) ? new string[0] : new string[] { this.OutcomePathName };
            }
        }

        /// <summary>
        /// Neither timer gets an Interval here; both are set in SilverTimerExit_Loaded. The closing
        /// UpdateTypedContent call shows the "[Timer Exit]" placeholder because the mode is still
        /// Default, which reads as NoTimer.
        /// </summary>
        public SilverTimerExit()
            : base(new Size(150, 40))
        {
            TypedContent.Loaded += new RoutedEventHandler(SilverTimerExit_Loaded);
            TypedContent.Unloaded += new RoutedEventHandler(SilverTimerExit_Unloaded);

            absoluteTimer = new DispatcherTimer();
            messageTimer = new DispatcherTimer();
            lastInputTime = DateTime.Now.TimeOfDay;

            this.UpdateTypedContent();
        }

        #region Private Methods
        /// <summary>
        /// Builds the designer preview for the current mode. Time is appended with TimeSpan
        /// formatting, so a five-minute Time shows "Form Closes in 00:05:00"; only the Abortable
        /// mode shows the turn-off checkbox.
        /// </summary>
        private void UpdateTypedContent()
        {
            if (DisplayMode == AutoExitDisplayMode.NoTimer)
            {
                TypedContent.lblMessage.Text = "[Timer Exit]";
                TypedContent.lblMessage.Foreground = new SolidColorBrush(Colors.LightGray);
                TypedContent.chkTurnOff.Visibility = Visibility.Collapsed;
            }
            else if (DisplayMode == AutoExitDisplayMode.NonAbortable)
            {
                TypedContent.lblMessage.Text = "Form Closes in " + Time;
                TypedContent.lblMessage.Foreground = new SolidColorBrush(Colors.Black);
                TypedContent.chkTurnOff.Visibility = Visibility.Collapsed;
            }
            else if (DisplayMode == AutoExitDisplayMode.Abortable)
            {
                TypedContent.lblMessage.Text = "Form Closes in " + Time;
                TypedContent.chkTurnOff.Visibility = Visibility.Visible;
                TypedContent.lblMessage.Foreground = new SolidColorBrush(Colors.Black);
            }
        }

        /// <summary>
        /// Despite its name, this handles mouse-button down and up on the root visual. In
        /// inactivity mode each input sets counter back to the full interval, restarts
        /// absoluteTimer so the exit falls one whole Interval after this input, stops any idle
        /// countdown, restarts messageTimer so inactivity detection begins again, and hides the
        /// label and checkbox.
        /// </summary>
        private void SilverTimerExit_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.EnvironmentState == SilverEnvironmentState.Runtime)
            {
                if (AfterInActive && !turnedOff)
                {
                    lastInputTime = DateTime.Now.TimeOfDay;
                    counter = absoluteTimer.Interval;
                    if (idleTimer != null && idleTimer.IsEnabled) idleTimer.Stop();
                    absoluteTimer.Stop();
                    absoluteTimer.Start();
                    messageTimer.Stop();
                    messageTimer.Start();
                    TypedContent.lblMessage.Visibility = Visibility.Collapsed;
                    TypedContent.chkTurnOff.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Key presses get the same reset as mouse buttons, so typing also postpones the exit.
        /// </summary>
        private void SilverTimerExit_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.EnvironmentState == SilverEnvironmentState.Runtime)
            {
                if (AfterInActive && !turnedOff)
                {
                    lastInputTime = DateTime.Now.TimeOfDay;
                    if (idleTimer != null && idleTimer.IsEnabled) idleTimer.Stop();
                    counter = absoluteTimer.Interval;
                    absoluteTimer.Stop();
                    absoluteTimer.Start();
                    messageTimer.Stop();
                    messageTimer.Start();
                    TypedContent.lblMessage.Visibility = Visibility.Collapsed;
                    TypedContent.chkTurnOff.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Does nothing outside runtime, so the designer never starts timers or hooks root-visual
        /// input.
        /// </summary>
        void SilverTimerExit_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.EnvironmentState == SilverEnvironmentState.Runtime)
            {
                if (DisplayMode == AutoExitDisplayMode.NoTimer)
                {
                    // With no visible timer the label stays hidden, but the timers below still run
                    // and the outcome still fires.
                    TypedContent.lblMessage.Visibility = Visibility.Collapsed;
                }

                // Hooking the root visual catches input anywhere in the application, not only on
                // this component.
                Application.Current.RootVisual.KeyDown += new KeyEventHandler(SilverTimerExit_KeyDown);
                Application.Current.RootVisual.MouseLeftButtonDown += new MouseButtonEventHandler(SilverTimerExit_MouseEnter);
                Application.Current.RootVisual.MouseLeftButtonUp += new MouseButtonEventHandler(SilverTimerExit_MouseEnter);

                absoluteTimer.Interval = time;
                // Removing the handler before adding it keeps a repeated Loaded from subscribing
                // twice; removing a handler that is not attached does nothing.
                absoluteTimer.Tick -= new EventHandler(timer_Tick);
                absoluteTimer.Tick += new EventHandler(timer_Tick);
                absoluteTimer.Start();

                messageTimer.Interval = new TimeSpan(0, 0, 1);
                messageTimer.Tick -= new EventHandler(inActivityTimer_Tick);
                messageTimer.Tick += new EventHandler(inActivityTimer_Tick);
                messageTimer.Start();

                // The countdown starts from the full time, for example 00:00:30 for a 30-second
                // Time.
                counter = time;
            }
        }

        private void SilverTimerExit_Unloaded(object sender, RoutedEventArgs e)
        {
            // During shutdown the application or its root visual may already be gone, so there is
            // nothing to detach.
            if (Application.Current == null || Application.Current.RootVisual == null) return;
            Application.Current.RootVisual.KeyDown -= new KeyEventHandler(SilverTimerExit_KeyDown);
            Application.Current.RootVisual.MouseLeftButtonDown -= new MouseButtonEventHandler(SilverTimerExit_MouseEnter);
            Application.Current.RootVisual.MouseLeftButtonUp -= new MouseButtonEventHandler(SilverTimerExit_MouseEnter);
        }

        /// <summary>
        /// Runs each second. Without inactivity mode and with a visible mode, it lowers counter
        /// first and then shows it, so a 10-second Time first displays 00:00:09. In inactivity mode
        /// it waits for more than a second since the last input, then creates an idle timer,
        /// restarts absoluteTimer so the full interval counts from now, and stops messageTimer so
        /// the hand-off happens only once until the next input restarts it.
        /// </summary>
        private void inActivityTimer_Tick(object sender, EventArgs e)
        {
            if (!AfterInActive && !(DisplayMode == AutoExitDisplayMode.NoTimer))
            {

                counter -= new TimeSpan(0, 0, 1);
                TypedContent.lblMessage.Visibility = Visibility.Visible;
                TypedContent.lblMessage.Text = "Form Closes in " + counter;

                if (DisplayMode == AutoExitDisplayMode.Abortable)
                {
                    TypedContent.chkTurnOff.Visibility = Visibility.Visible;
                    TypedContent.chkTurnOff.Content = "TurnOff Auto Exit";
                    TypedContent.chkTurnOff.Checked += new RoutedEventHandler(chkTurnOff_Checked);
                }
            }
            else if (AfterInActive)
            {
                // Strictly more than one second of no key or mouse-button input is needed before
                // the idle countdown begins.
                if (DateTime.Now.TimeOfDay - lastInputTime > new TimeSpan(0, 0, 1))
                {
                    idleTimer = new DispatcherTimer();
                    idleTimer.Interval = new TimeSpan(0, 0, 1);
                    idleTimer.Tick += new EventHandler(idleTimer_Tick);

                    absoluteTimer.Stop();
                    absoluteTimer.Start();

                    idleTimer.Start();
                    messageTimer.Stop();

                    // Lowers counter once at the hand-off, so the idle countdown's first display
                    // is already one second below the full time.
                    counter -= (new TimeSpan(0, 0, 1));
                }
            }
        }

        /// <summary>
        /// Shows counter and then lowers it, so each displayed value is the one reached on the
        /// previous tick. In NoTimer mode nothing is shown, but absoluteTimer still fires the exit.
        /// </summary>
        void idleTimer_Tick(object sender, EventArgs e)
        {
            if (!(DisplayMode == AutoExitDisplayMode.NoTimer))
            {
                TypedContent.lblMessage.Visibility = Visibility.Visible;
                TypedContent.lblMessage.Text = "Form Closes in " + counter;

                counter -= (new TimeSpan(0, 0, 1));

                if (DisplayMode == AutoExitDisplayMode.Abortable)
                {
                    TypedContent.chkTurnOff.Visibility = Visibility.Visible;
                    TypedContent.chkTurnOff.Content = "TurnOff Auto Exit";
                    TypedContent.chkTurnOff.Checked += new RoutedEventHandler(chkTurnOff_Checked);
                }
            }
        }

        /// <summary>
        /// IsChecked is nullable, so only a definite true cancels the exit. It stops the exit and
        /// countdown timers, hides the UI, resets counter and the input time, and sets turnedOff so
        /// that later input does not restart anything.
        /// </summary>
        private void chkTurnOff_Checked(object sender, RoutedEventArgs e)
        {
            if (TypedContent.chkTurnOff.IsChecked.HasValue && TypedContent.chkTurnOff.IsChecked.Value)
            {
                absoluteTimer.Stop();
                messageTimer.Stop();
                TypedContent.lblMessage.Visibility = Visibility.Collapsed;
                TypedContent.chkTurnOff.Visibility = Visibility.Collapsed;
                counter = absoluteTimer.Interval;
                lastInputTime = DateTime.Now.TimeOfDay;
                if (idleTimer != null && idleTimer.IsEnabled) idleTimer.Stop();
                turnedOff = true;
            }
        }

        /// <summary>
        /// Selects the outcome only at runtime. The surface comes from GetProvidedStuff; if none is
        /// provided no outcome is selected, but the timers below are still stopped.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {

            if (this.EnvironmentState != SilverEnvironmentState.Runtime) return;

            ISilverRuntimeFormSurface runtimeSurface = this.GetProvidedStuff<ISilverRuntimeFormSurface>();
            if (runtimeSurface != null) runtimeSurface.SelectPath(OutcomePathName, true);

            // A DispatcherTimer repeats every Interval, so stopping all three timers here keeps
            // the outcome from firing again.
            if (absoluteTimer.IsEnabled) absoluteTimer.Stop();
            if (messageTimer.IsEnabled)
                messageTimer.Stop();

            if (idleTimer != null && idleTimer.IsEnabled)
                idleTimer.Stop();
        }
        #endregion
        /// <summary>
        /// Chains the notifications: a ComponentName change announces OutcomePathName, which in
        /// turn announces PossibleOutcomeNames, while DisplayMode or Time changes refresh the
        /// preview.
        /// </summary>
        protected override void OnPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "ComponentName")
            {
                this.OnPropertyChanged("OutcomePathName");
            }

            else if (e.PropertyName == "DisplayMode" || e.PropertyName == "Time")
            {
                this.UpdateTypedContent();
            }
            else if (e.PropertyName == "OutcomePathName")
            {
                this.OnPropertyChanged("PossibleOutcomeNames");
            }
        }
    }
}
