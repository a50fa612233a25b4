/*
 * Edits a string property through a masked PasswordBox, with optional auto-submit taken from
 * portal settings. Values reach the property through SetPaswordValue, which also records
 * lastSetValue. A write happens on lost focus after a change, when the box switches between empty
 * and non-empty, or when a typing timer fires after key presses. ReadValue leaves the box alone
 * while it has focus, and also when the property still equals the last written value, so the
 * editor's own write does not overwrite what is being typed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Editors
{
    public class PasswordTextModeEditor : LabeledEditorBase
    {
        PasswordBox text;
        bool changed;


        /// <summary>
        /// The timer is created with only a callback, so it stays idle until a key press arms it.
        /// It fires once on a thread-pool thread.
        /// </summary>
        private Timer typingTimer;

        private bool autoSubmit = false;
        private bool autoSubmitOnFirst = false;
        private bool autoSubmitOnClear = false;
        /// <summary>
        /// These defaults apply when no portal settings are available. The interval is the wait
        /// after the last key press before an automatic submit.
        /// </summary>
        private TimeSpan autoSubmitInterval = TimeSpan.FromMilliseconds(500);

        public PasswordTextModeEditor()
        {
            text = new PasswordBox();


            ThemeManager.SetStyleKey(text, "PropertyGridPasswordBox");

            this.Content = text;

            
            this.text.GotFocus += this.OnEditorGotFocus;
            this.text.LostFocus += this.OnEditorLostFocus;
            this.text.PasswordChanged += this.OnEditorPasswordChanged;
            this.text.KeyDown += this.OnEditorKeyDown;


            this.typingTimer = new Timer(TypingTimerCallback);

        

            DecisionsFramework.ServiceLayer.Services.Portal.PortalSettings basicSetup = LocalServicesHelper.PortalSettingsService.PortalSettings;
            if (basicSetup != null)
            {
                this.autoSubmit = basicSetup.AutoSubmitEditorValue;
                this.autoSubmitOnFirst = basicSetup.AutoSubmitEditorOnFirstType;
                this.autoSubmitOnClear = basicSetup.AutoSubmitEditorOnClear;
                // AutoSubmitInterval is read as milliseconds.
                this.autoSubmitInterval = TimeSpan.FromMilliseconds(basicSetup.AutoSubmitInterval);

            }
        }


        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            base.Initialize(provider, context);
            IDictionary<string, object> config = provider.GetEditorConfigurationValue(context.NodePath);
            if (config != null && config.ContainsKey("max"))
            {
                Object maxObj = config["max"];

                // "max" is used only when it is a boxed Int32 greater than zero. Any other type,
                // and zero or negative values, leave MaxLength unchanged.
                if (maxObj is Int32)
                {
                    int intMax = (int)maxObj;

                    if (intMax > 0)
                    {

                        this.text.MaxLength = intMax;
                    }
                }


            }

            if (config != null && config.ContainsKey("autoSubmit"))
            {
                // If the key is present but its value is not a bool, the "as" cast gives null. The
                // later checks treat null as no override, so auto-submit then follows the portal
                // settings alone.
                this.autoSubmitOverride = config["autoSubmit"] as bool?;
            }

        }

        private bool? autoSubmitOverride = null;

        void OnEditorGotFocus(object sender, RoutedEventArgs e)
        {
            hasFocus = true;
        }

        void OnEditorLostFocus(object sender, RoutedEventArgs e)
        {
            hasFocus = false;
            // The timer is stopped before the write, so a pending countdown cannot submit the same
            // text again afterwards.
            if (this.changed && this.typingTimer != null)
            {
                this.typingTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                this.SetPaswordValue(this.text);
            }
        }

        private bool wasEmptyLastTime = false;
        private string lastSetValue = null;



        void OnEditorPasswordChanged(object sender, RoutedEventArgs e)
        {
            changed = true;

            bool isEmpty = string.IsNullOrEmpty(this.text.Password);

            // This immediate submit requires auto-submit on, no override set to false,
            // on-first-type enabled, and a change in emptiness. For example, clearing a box that
            // had text (false to true) submits at once, and typing again after that (true to
            // false) does too.
            if (this.autoSubmit
                && (!this.autoSubmitOverride.HasValue || this.autoSubmitOverride.Value)
                && this.autoSubmitOnFirst
                && this.wasEmptyLastTime != isEmpty)
            {
                this.typingTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                this.SetPaswordValue(this.text);
            }

            this.wasEmptyLastTime = isEmpty;
        }


        protected virtual void OnEditorKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The key first goes through the editor's own OnKeyDown. If that marks it handled, the
            // timer is not re-armed.
            this.OnKeyDown(e);
            if (e.Handled)
            {
                return;
            }

            if (this.autoSubmit 
                && (!this.autoSubmitOverride.HasValue || this.autoSubmitOverride.Value))
            {
                // Each key press restarts the one-shot countdown. With the default 500 ms, the
                // value is submitted 500 ms after the last key rather than once per key.
                this.typingTimer.Change((int)this.autoSubmitInterval.TotalMilliseconds, Timeout.Infinite);
            }
        }


        protected override bool ShouldReadValue()
        {
            return !this.IsFocused;
        }

        bool hasFocus = false;

        public override void ReadValue()
        {
            String pass = GetPaswordValue();

            // Comparing with lastSetValue stops the box from being reset to the value this editor
            // has just written.
            if ((this.lastSetValue == pass || hasFocus))
            {
                return;
            }

            this.text.Password = string.IsNullOrEmpty(pass) ? string.Empty : pass;
        }

        protected virtual void SetPaswordValue(PasswordBox box)
        {
            // lastSetValue is assigned as the argument is evaluated, so it is already recorded
            // when SetValue runs and any ReadValue that follows.
            this.SetValue(lastSetValue = box.Password);
        }

        protected virtual String GetPaswordValue()
        {
            return this.GetValue<String>();
        }

        private void TypingTimerCallback(object state)
        {
            this.typingTimer.Change(Timeout.Infinite, Timeout.Infinite);
            // The callback runs on a thread-pool thread, so it stops the timer and hands the write
            // to SilverDispatcher.Send along with the box, instead of touching the box from the
            // timer thread.
            SilverDispatcher.Send<PasswordBox>(SetPaswordValue, this.text);

        }

    }
}
