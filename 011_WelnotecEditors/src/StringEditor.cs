/*
 * Property-grid editors built on a text box or a text block. StringEditor writes its text back
 * through SetValue when focus is lost, on SubmitValue, or by auto-submit. In auto-submit, portal
 * settings, which a node can switch off, either submit at once or let each keystroke restart a
 * timer whose callback submits on the UI thread. lastSetValue remembers the last text written, so
 * ReadValue skips echoes of it and SubmitValue skips unchanged text. DigitsEditor reverts any edit
 * that does not parse as its configured numeric type and converts the text to that type when
 * submitting. DisplayStringEditor only shows the value.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;
using NorbeTix.UI.LocalServices;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DecisionsFramework.Design.Properties;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Services.Portal;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.SL;

namespace Welnotec.Editors
{
    public class StringEditor : LabeledEditorBase
    {
        #region Members

        protected TextBox text = null;
        protected bool changed = false;
        private Timer typingTimer = null;

        /// <summary>
        /// Counts TextChanged events to swallow. Each positive count absorbs one event without
        /// marking the text changed or touching the timer.
        /// </summary>
        protected int ignoreTextChanged = 0;

        private bool autoSubmit = false;
        private bool autoSubmitOnFirst = false;
        private bool autoSubmitOnClear = false;
        /// <summary>
        /// Defaults used when no portal settings are available; the constructor replaces them from
        /// PortalSettings when present.
        /// </summary>
        private TimeSpan autoSubmitInterval = TimeSpan.FromMilliseconds(500);
        private bool wasEmptyLastTime = false;
        /// <summary>
        /// Per-node override from the "autoSubmit" configuration. Null leaves the portal setting in
        /// force, false turns auto-submit off, and true cannot turn it on if the portal setting is
        /// off.
        /// </summary>
        private bool? autoSubmitOverride = null;

        #endregion

        #region Constructor

        public StringEditor()
        {
            CreateEditorControl();

            text.GotFocus += new RoutedEventHandler(OnEditorGotFocus);
            text.LostFocus += new RoutedEventHandler(OnEditorLostFocus);
            text.TextChanged += new TextChangedEventHandler(OnEditorTextChanged);
            text.KeyDown += new KeyEventHandler(OnEditorKeyDown);

            // No due time is given, so the timer stays idle until a keystroke schedules it.
            typingTimer = new Timer(TypingTimerCallback);

            PortalSettings portalInfo = LocalServicesHelper.PortalSettingsService.PortalSettings;
            if (portalInfo != null)
            {
                autoSubmit =  portalInfo.AutoSubmitEditorValue;
                autoSubmitOnFirst = portalInfo.AutoSubmitEditorOnFirstType;
                autoSubmitOnClear = portalInfo.AutoSubmitEditorOnClear;
                autoSubmitInterval = TimeSpan.FromMilliseconds(portalInfo.AutoSubmitInterval);
            }
        }

        protected virtual void CreateEditorControl()
        {
            text = new TextBox();
            ThemeManager.SetStyleKey(text, "PropertyGridTextBox");

            this.Content = text;
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            base.Initialize(provider, context);

            IDictionary<string, object> config = provider.GetEditorConfigurationValue(context.NodePath);
            // "max" is applied only when it is a boxed int above zero; any other type or a
            // non-positive value leaves MaxLength unchanged.
            if(config != null && config.ContainsKey("max"))
            {
                object val = config["max"];
                if(val is int)
                {
                    int max = (int)val;
                    if (max > 0)
                        text.MaxLength = max;
                }
            }

             if (config != null && config.ContainsKey("autoSubmit"))
                autoSubmitOverride = config["autoSubmit"] as bool?;
        }

        #endregion

        #region UpdatingClass

        protected override bool ShouldReadValue()
        {
            // While the editor has focus, incoming values are not read, so text the user is typing
            // is not overwritten.
            return !IsFocused;
        }

        public override void ReadValue()
        {
            string val = GetTextBoxValue();

            // A value equal to the last text this editor wrote is its own echo and is skipped.
            // Before anything is written, lastSetValue is null, so a null value is skipped too and
            // the box stays empty.
            if (IsSameValue(val))
                return;

            text.Text = (val == null) ? string.Empty : val;
            changed = false;
            // Records whether the box is empty, which the next keystroke uses to decide between
            // submitting at once and starting the timer.
            wasEmptyLastTime = string.IsNullOrEmpty(text.Text);
        }

        protected string lastSetValue = null;
        protected virtual bool IsSameValue(string text)
        {
            return text == lastSetValue;
        }

        #endregion

        #region TextBoxEvents

        private bool hasFocus = false;
        private void OnEditorGotFocus(object sender, RoutedEventArgs e)
        {
            hasFocus = true;
        }

        protected virtual void OnEditorLostFocus(object sender, RoutedEventArgs e)
        {
            hasFocus = false;
            if (changed && typingTimer != null)
            {
                // The pending timer is cancelled before the direct submit, so the callback cannot
                // write the same text a second time.
                typingTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                SetTextBoxValue(text);
            }
        }

        private void OnEditorTextChanged(object sender, TextChangedEventArgs e)
        {
            if (ignoreTextChanged > 0)
                ignoreTextChanged--;
            else
            {
                changed = true;

                bool isEmpty = string.IsNullOrEmpty(text.Text);
                if (typingTimer != null)
                {
                    // This reduces to: auto-submit is on, not overridden to false, and either the
                    // on-first setting is on or the box was empty before this change. Example with
                    // on-first off and a 500 ms interval: typing "a" into an empty box submits at
                    // once; typing "b" starts the timer, and each further key within 500 ms
                    // restarts it.
                    if (!((!autoSubmit || (autoSubmitOverride.HasValue && autoSubmitOverride.Value == false)) || ((!autoSubmitOnFirst && !wasEmptyLastTime) )))
                    {
                        typingTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        SetTextBoxValue(text);
                    }
                    else if (autoSubmit && (!autoSubmitOverride.HasValue || autoSubmitOverride.Value == true))
                    {
                        // Runs once after the interval with no repeat period, so only the last
                        // keystroke in a burst submits.
                        typingTimer.Change((int)autoSubmitInterval.TotalMilliseconds, Timeout.Infinite);
                    }
                }
                // Updated after the decision above, so the check sees the state from before this
                // change.
                wasEmptyLastTime = isEmpty;
            }
        }

        public override void SubmitValue()
        {
            base.SubmitValue();
            // Nothing is written when both the text and lastSetValue are blank. For example, an
            // empty box with lastSetValue null stays null instead of becoming "". Text equal to
            // lastSetValue is not written again either.
            if ((!string.IsNullOrWhiteSpace(text.Text) || !string.IsNullOrWhiteSpace(lastSetValue)) && text.Text != lastSetValue)
                SetTextBoxValue(text);
        }

        protected virtual void SetTextBoxValue(TextBox box)
        {
            changed = false;
            // lastSetValue is assigned before SetValue, so a ReadValue raised by this write
            // already sees it as the editor's own value.
            SetValue(lastSetValue = box.Text);
        }

        protected virtual string GetTextBoxValue()
        {
            return GetValue<string>();
        }

        #endregion

        protected virtual void OnEditorKeyDown(object sender, KeyEventArgs e)
        {
            // Passes text-box key presses on to the base control's OnKeyDown handling.
            base.OnKeyDown(e);
        }

        /// <summary>
        /// The timer fires on a thread-pool thread. It is stopped first, and the submit is then
        /// sent to the UI thread, where the TextBox and SetValue are used.
        /// </summary>
        private void TypingTimerCallback(Object state)
        {
            typingTimer.Change(Timeout.Infinite, Timeout.Infinite);
            SilverDispatcher.Send(SetTextBoxValue, text);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // Set to null after disposal so the lost-focus and text-changed paths, which check
                // for null, no longer schedule or cancel it.
                if (typingTimer != null)
                {
                    typingTimer.Dispose();
                    typingTimer = null;
                }
            }
            base.Dispose(isDisposing);
        }
    }

    public sealed class DigitsEditor : StringEditor
    {
        #region Constructor
        public DigitsEditor() { }
        #endregion
        private Type type;
        private NumericEditorType numericType;
        private string lastSavedValue = "0";
        private int lastSelectionStart = 0;
        private int lastSelectionLength = 0;

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            // The "NumericType" configuration picks both the parse routine and the CLR type used
            // for conversion. A value outside the listed cases leaves type null and makes TryParse
            // throw.
            numericType = (NumericEditorType)provider.GetEditorConfigurationValue<int>(context.NodePath, "NumericType");
            
            if (numericType == NumericEditorType.ByteUpDown)
                type = typeof(byte);
            else if (numericType == NumericEditorType.Int16UpDown)
                type = typeof(short);
            else if (numericType == NumericEditorType.Int32UpDown)
                type = typeof(int);
            else if (numericType == NumericEditorType.Int64UpDown)
                type = typeof(long);
            else if (numericType == NumericEditorType.UInt16UpDown)
                type = typeof(ushort);
            else if (numericType == NumericEditorType.UInt32UpDown)
                type = typeof(uint);
            else if (numericType == NumericEditorType.UInt64UpDown)
                type = typeof(ulong);
            else if (numericType == NumericEditorType.SingleUpDown)
                type = typeof(float);
            else if (numericType == NumericEditorType.DoubleUpDown)
                type = typeof(double);
            else if (numericType == NumericEditorType.DecimalUpDown)
                type = typeof(decimal);

            // These handlers are added here rather than in the constructor, on top of the ones
            // StringEditor already attached to the same text box.
            text.TextChanged += new TextChangedEventHandler(numericText_TextChanged);
            text.KeyDown += new KeyEventHandler(numericText_KeyDown);

            base.Initialize(provider, context);
        }

        void numericText_KeyDown(object sender, KeyEventArgs e)
        {
            // The selection is captured before a key changes the text, so a rejected edit can
            // restore the caret where it was.
            lastSelectionStart = text.SelectionStart;
            lastSelectionLength = text.SelectionLength;
        }

        void numericText_TextChanged(object sender, TextChangedEventArgs e)
        {
            object num = 0;
            // Accepted states are an empty box, a lone "-" for types counted as signed, or text
            // that parses. Example for Int32UpDown: "12" becomes "12a", which fails, so the text
            // reverts to "12" with the earlier selection.
            if (string.IsNullOrEmpty(text.Text) || (text.Text == "-" && TypeIsSigned(type)) || TryParse(numericType, text.Text, out num))
            {
                if (string.IsNullOrWhiteSpace(lastSavedValue) || text.Text != lastSavedValue)
                {
                    lastSavedValue = text.Text;
                }
            }
            else
            {
                // Restoring the text raises TextChanged again. That pass accepts the saved text,
                // because it passed these checks earlier or is the initial "0".
                text.Text = lastSavedValue;
                text.SelectionStart = lastSelectionStart;
                text.SelectionLength = lastSelectionLength;
            }
        }

        private bool TypeIsSigned(Type t)
        {
            return t != typeof(ushort) && t != typeof(uint) && t != typeof(ulong);
        }

        protected override string GetTextBoxValue()
        {
            object val = GetValue();
            // A NaN double or float is shown as the current culture's NaN symbol. Other values are
            // converted to text with the current culture.
            if (type == typeof(double) && val is double && double.IsNaN((double)val))
                return System.Globalization.NumberFormatInfo.CurrentInfo.NaNSymbol;
            else if (type == typeof(float) && val is float && float.IsNaN((float)val))
                return System.Globalization.NumberFormatInfo.CurrentInfo.NaNSymbol;
            else 
                return (string)Convert.ChangeType(GetValue(), typeof(string), System.Globalization.NumberFormatInfo.CurrentInfo);
        }

        protected override void SetTextBoxValue(TextBox box)
        {
            // An empty box stores 0 for int and long and NaN for double and float. For other types
            // the empty text does not parse, so nothing is stored.
            if (string.IsNullOrEmpty(box.Text))
            {
                if (type == typeof(long) || type == typeof(int))
                {
                    box.Text = "0";
                    SetValue(0);
                    return;
                }
                else if (type == typeof(double))
                {
                    SetValue(double.NaN);
                    return;
                }
                else if (type == typeof(float))
                {
                    SetValue(float.NaN);
                    return;
                }
            }
            // A lone "-", or any text that does not parse, is never submitted; the stored value
            // stays as it was until a number follows.
            object parsed;
            if (box.Text != "-" && TryParse(numericType, box.Text, out parsed))
                SetValue(box.Text, (v) => Convert.ChangeType(v, type, System.Globalization.NumberFormatInfo.CurrentInfo));
        }

        /// <summary>
        /// Each case uses that type's TryParse with the default number style and current culture.
        /// On failure, val holds the type's zero value and false is returned.
        /// </summary>
        public static bool TryParse(NumericEditorType type, string s, out object val)
        {
            bool retValue = false;
            switch(type)
            {
                case NumericEditorType.ByteUpDown:
                    byte b = 0;
                    retValue = byte.TryParse(s, out b);
                    val = b;
                    break;
                case NumericEditorType.Int16UpDown:
                     short i16 = 0;
                    retValue = short.TryParse(s, out i16);
                    val = i16;
                    break;
                case NumericEditorType.Int32UpDown:
                    int i32 = 0;
                    retValue = int.TryParse(s, out i32);
                    val = i32;
                    break;
                case NumericEditorType.Int64UpDown:
                    long i64 = 0;
                    retValue = long.TryParse(s, out i64);
                    val = i64;
                    break;
                case NumericEditorType.UInt16UpDown:
                     ushort u16 = 0;
                    retValue = ushort.TryParse(s, out u16);
                    val = u16;
                    break;
                case NumericEditorType.UInt32UpDown:
                    uint u32 = 0;
                    retValue = uint.TryParse(s, out u32);
                    val = u32;
                    break;
                case NumericEditorType.UInt64UpDown:
                    ulong u64 = 0;
                    retValue = ulong.TryParse(s, out u64);
                    val = u64;
                    break;
                case NumericEditorType.SingleUpDown:
                    float f32 = 0;
                    retValue = float.TryParse(s, out f32);
                    val = f32;
                    break;
                case NumericEditorType.DoubleUpDown:
                    double d64 = 0;
                    retValue = double.TryParse(s, out d64);
                    val = d64;
                    break;
                case NumericEditorType.DecimalUpDown:
                    decimal de128 = 0;
                    retValue = decimal.TryParse(s, out de128);
                    val = de128;
                    break;
                default:
                    // Only the ten listed editor types are supported; any other value throws
                    // instead of returning false.
                    throw new Exception("Unknown numeric type encountered: " + type);
            }
            return retValue;
        }
    }

    public class DisplayStringEditor : LabeledEditorBase
    {
        #region Members
        /// <summary>
        /// Display-only: this editor never calls SetValue, so the property cannot be changed
        /// through it.
        /// </summary>
        private TextBlock textBlock = null;
        #endregion

        #region Constructor
        public DisplayStringEditor()
        {
            textBlock = new TextBlock();
            ThemeManager.SetStyleKey(textBlock, "TextBlock");
            textBlock.LineHeight = 12;

            this.Content = textBlock;
            this.VerticalContentAlignment = VerticalAlignment.Bottom;
        }
        #endregion

        #region UpdatingClass
        public override void ReadValue()
        {
            string val = GetTextBlockValue();
            // A null value is shown as empty text.
            textBlock.Text = (val == null) ? string.Empty : val;
        }

        protected virtual string GetTextBlockValue()
        {
            return GetValue<string>();
        }

        #endregion
    }
    
}
