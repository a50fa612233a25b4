/*
 * Right-aligned TextBox for numeric entry that keeps a Value dependency property and Text in step.
 * Setting Value formats it into Text through Value_PropertyChangedCallback. Typing runs the other
 * way: OnKeyDown filters keys down to digits, editing and navigation keys and one '.'; OnKeyUp
 * clamps parseable text into MinValue..MaxValue; ResetText then converts Text back into the type
 * Value already holds. Text reaches Value only when AllowDecimal is true. Every CLR setter raises
 * PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnotec.Host.Actions.UI
{
    public class NullableNumericBox : TextBox
    {
        public NullableNumericBox()
            : base()
        {
            TextAlignment = TextAlignment.Right;
        }
        #region Value
        /// <summary>
        /// Holds a double, decimal, int, string or null; the type present when the user types
        /// decides which conversion ResetText applies.
        /// </summary>
        public object Value
        {
            get
            {
                return GetValue(ValueProperty);
            }
            set
            {
                // SetValue triggers Value_PropertyChangedCallback, which rewrites Text before
                // PropertyChanged is raised.
                SetValue(ValueProperty, value);
                NotifyPropertyChanged("Value");
            }
        }
        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register("Value", typeof(object), typeof(NullableNumericBox),
              new PropertyMetadata(null, new PropertyChangedCallback(Value_PropertyChangedCallback)));
        /// <summary>
        /// Formats the new value into Text. The type checks run in order and the first match wins.
        /// Doubles and decimals use Format. A string is reparsed and formatted when AllowDecimal is
        /// on and copied otherwise. With the default Format "#0.00", setting 3.5 shows "3.50".
        /// </summary>
        private static void Value_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NullableNumericBox numBox = d as NullableNumericBox;
            if (numBox == null)
                return;
            // A null value returns without writing Text, so the previous text stays.
            if (e.NewValue != null)
            {
                // Boxed ints use plain ToString and ignore Format, so 7 shows as "7", not "7.00".
                if (e.NewValue is double)
                    numBox.Text = ((double)e.NewValue).ToString(numBox.Format);
                else if (e.NewValue is double?)
                    numBox.Text = ((double?)e.NewValue).HasValue ? ((double?)e.NewValue).Value.ToString(numBox.Format) : null;
                else if (e.NewValue is decimal)
                    numBox.Text = ((decimal)e.NewValue).ToString(numBox.Format);
                else if (e.NewValue is decimal?)
                    numBox.Text = ((decimal?)e.NewValue).HasValue ? ((decimal?)e.NewValue).Value.ToString(numBox.Format) : null;
                else if (e.NewValue is int)
                    numBox.Text = ((int)e.NewValue).ToString();
                else if (e.NewValue is int?)
                    numBox.Text = ((int?)e.NewValue).HasValue ? ((int?)e.NewValue).Value.ToString(numBox.Format) : null;
                else if (e.NewValue is string)
                {
                    // With AllowDecimal off the string is copied unchanged, digits or not.
                    if (numBox.AllowDecimal)
                    {
                        // GetValue yields 0 for text it cannot parse, so "abc" displays as "0.00"
                        // under the default Format.
                        double result = GetValue((string)e.NewValue);                        
                        numBox.Text = result.ToString(numBox.Format);
                    }
                    else
                        numBox.Text = (string)e.NewValue;
                }
                else if (e.NewValue is decimal)
                    numBox.Text = ((decimal)e.NewValue).ToString(numBox.Format);
            }
        }
        /// <summary>
        /// Removes the group separator of the current culture and parses the rest as a double.
        /// Under a culture using ',' for grouping, "1,234.5" gives 1234.5, and text that does not
        /// parse gives 0.0.
        /// </summary>
        private static double GetValue(string value)
        {
            double result = 0.0;
            // Parse runs only on text that TryParse already accepted, after the same separator
            // removal.
            if (double.TryParse(value.Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""), out result))
                result = double.Parse(value.Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
            return result;
        }
        #endregion // Value
        #region Format
        /// <summary>
        /// Format string for double and decimal values and, when AllowDecimal is on, for a clamped
        /// MinValue or MaxValue.
        /// </summary>
        public string Format
        {
            get
            {
                return (string)GetValue(FormatProperty);
            }
            set
            {
                SetValue(FormatProperty, value);
                NotifyPropertyChanged("Format");
            }
        }
        /// <summary>
        /// The default "#0.00" gives at least one integer digit and exactly two decimals: 0.5 shows
        /// "0.50", 1234 shows "1234.00".
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(string), typeof(NullableNumericBox),
                new PropertyMetadata("#0.00", new PropertyChangedCallback(Format_PropertyChangedCallback)));
        /// <summary>
        /// Writes the new value back through the CLR setter so PropertyChanged is raised for
        /// changes made through SetValue or bindings too. The MinValue, MaxValue, KeepEmpty and
        /// AllowDecimal callbacks follow the same pattern.
        /// </summary>
        private static void Format_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NullableNumericBox numBox = d as NullableNumericBox;
            if (numBox == null)
                return;
            if (e.NewValue != null)
            {
                if (e.NewValue is string)
                    numBox.Format = (string)e.NewValue;
            }
        }
        #endregion // Format
        #region Minimum
        /// <summary>
        /// Lower bound that OnKeyUp clamps typed text to; in decimal mode it is compared after
        /// Convert.ToDecimal.
        /// </summary>
        public int MinValue
        {
            get
            {
                return (int)GetValue(MinValueProperty);
            }
            set
            {
                SetValue(MinValueProperty, value);
                NotifyPropertyChanged("MinValue");
            }
        }
        /// <summary>
        /// The default is 0. OnKeyDown blocks the minus key, so negative input cannot be typed.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(NullableNumericBox),
                new PropertyMetadata(0, new PropertyChangedCallback(MinValue_PropertyChangedCallback)));
        private static void MinValue_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NullableNumericBox numBox = d as NullableNumericBox;
            if (numBox == null)
                return;
            if (e.NewValue != null)
            {
                if (e.NewValue is int)
                    numBox.MinValue = (int)e.NewValue;
            }
        }
        #endregion // Minimum
        #region Maximum
        /// <summary>
        /// Upper bound; with the default int.MaxValue, decimal-mode text above 2147483647 is
        /// clamped to it.
        /// </summary>
        public int MaxValue
        {
            get
            {
                return (int)GetValue(MaxValueProperty);
            }
            set
            {
                SetValue(MaxValueProperty, value);
                NotifyPropertyChanged("MaxValue");
            }
        }
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(NullableNumericBox),
                new PropertyMetadata(int.MaxValue, new PropertyChangedCallback(MaxValue_PropertyChangedCallback)));
        private static void MaxValue_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NullableNumericBox numBox = d as NullableNumericBox;
            if (numBox == null)
                return;
            if (e.NewValue != null)
            {
                if (e.NewValue is int)
                    numBox.MaxValue = (int)e.NewValue;
            }
        }
        #endregion // Maximum
        #region KeepEmpty
        public bool KeepEmpty
        {
            get
            {
                return (bool)GetValue(KeepEmptyProperty);
            }
            set
            {
                SetValue(KeepEmptyProperty, value);
                NotifyPropertyChanged("KeepEmpty");
            }
        }
        public static readonly DependencyProperty KeepEmptyProperty =
            DependencyProperty.Register("KeepEmpty", typeof(bool), typeof(NullableNumericBox),
                new PropertyMetadata(false, new PropertyChangedCallback(KeepEmpty_PropertyChangedCallback)));
        private static void KeepEmpty_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NullableNumericBox numBox = d as NullableNumericBox;
            if (numBox == null)
                return;
            if (e.NewValue != null)
            {
                if (e.NewValue is bool)
                    numBox.KeepEmpty = (bool)e.NewValue;
            }
        }
        #endregion // KeepEmpty
        #region AllowDecimal
        /// <summary>
        /// Switches OnKeyUp between decimal and int parsing and lets a main-keyboard '.' through
        /// IsHandled. It is also the only case in which ResetText writes Text back into Value.
        /// </summary>
        public bool AllowDecimal
        {
            get
            {
                return (bool)GetValue(AllowDecimalProperty);
            }
            set
            {
                SetValue(AllowDecimalProperty, value);
                NotifyPropertyChanged("AllowDecimal");
            }
        }
        public static readonly DependencyProperty AllowDecimalProperty =
            DependencyProperty.Register("AllowDecimal", typeof(bool), typeof(NullableNumericBox),
                new PropertyMetadata(false, new PropertyChangedCallback(AllowDecimal_PropertyChangedCallback)));
        private static void AllowDecimal_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NullableNumericBox numBox = d as NullableNumericBox;
            if (numBox == null)
                return;
            if (e.NewValue != null)
            {
                if (e.NewValue is bool)
                    numBox.AllowDecimal = (bool)e.NewValue;
            }
        }
        #endregion // AllowDecimal
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Lets digits from both rows, Back, Delete, the arrows, Decimal, Shift and Enter reach the
        /// base TextBox. Any other key goes to IsHandled, which blocks it unless it is the
        /// main-keyboard '.' allowed by the decimal rule. A numpad Decimal is blocked once Text
        /// already has a '.'.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key < Key.D0 || e.Key > Key.D9)
                if (e.Key < Key.NumPad0 || e.Key > Key.NumPad9)
                    if (e.Key != Key.Back && e.Key != Key.Delete &&
                        e.Key != Key.Left && e.Key != Key.Right &&
                        e.Key != Key.Up && e.Key != Key.Down &&
                        e.Key != Key.Decimal && e.Key != Key.Shift)
                    {
                        // Enter passes through whether AcceptsReturn is set or not; both branches
                        // send other keys to IsHandled.
                        if (AcceptsReturn)
                        {
                            if (e.Key != Key.Enter)
                            {
                                e.Handled = IsHandled(e);
                                if (e.Handled) return;
                            }
                        }
                        else
                        {
                            if (e.Key != Key.Enter)
                            {
                                e.Handled = IsHandled(e);
                                if (e.Handled) return;
                            }
                        }
                    }
                    else
                    {
                        // Only the numpad Decimal is checked here, so with "1.5" typed a second
                        // numpad '.' is refused.
                        if (e.Key == Key.Decimal)                        
                            if (Text.Contains("."))
                            {
                                e.Handled = true;
                                return;
                            }                        
                    }            
            base.OnKeyDown(e);
        }
        /// <summary>
        /// Runs after each key release. Whitespace-only text is cleared; otherwise text that parses
        /// is clamped. With MinValue 0 and MaxValue 100, typing "250" becomes "100", or "100.00" in
        /// decimal mode with the default Format. ResetText then copies the result into Value.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Empty text still reaches ResetText, which turns it into null for a decimal or double
            // Value.
            if (string.IsNullOrWhiteSpace(this.Text))
                this.Text = string.Empty;
            else
            {
                if (AllowDecimal)
                {
                    // Text that cannot be parsed yet, e.g. a lone ".", is left as typed.
                    decimal btnValue;
                    if (!decimal.TryParse(this.Text.Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""), out btnValue))
                    {
                        base.OnKeyUp(e);
                        return;
                    }
                    // Both checks compare the parsed value, so only one can rewrite Text while
                    // MinValue is not above MaxValue.
                    if (btnValue < Convert.ToDecimal(MinValue))
                        this.Text = MinValue.ToString(Format);
                    if (btnValue > Convert.ToDecimal(MaxValue))
                        this.Text = MaxValue.ToString(Format);
                }
                else
                {
                    // Non-integer text or values outside the int range are left as typed.
                    int btnValue;
                    if (!int.TryParse(this.Text, out btnValue))
                    {
                        base.OnKeyUp(e);
                        return;
                    }
                    // Integer mode writes bounds without Format, so "150" with MaxValue 100
                    // becomes "100".
                    if (btnValue < MinValue)
                        this.Text = MinValue.ToString();
                    if (btnValue > MaxValue)
                        this.Text = MaxValue.ToString();
                }
            }
            ResetText();
            base.OnKeyUp(e);
        }
        /// <summary>
        /// Converts Text into the type Value holds: decimal for a decimal Value, double for a
        /// double or null Value, and a separator-free string for a string Value. Empty Text gives
        /// null for decimal and double. An int Value matches no branch and is left as is.
        /// </summary>
        private void ResetText()
        {
            if (AllowDecimal)
            {
                // Setting Value re-runs Value_PropertyChangedCallback, which reformats Text and
                // can move the caret, so the position is saved first. With "12.5" and the caret at
                // 4, Text becomes "12.50" and the caret returns to 4.
                int curPos = SelectionStart;
                if (Value is decimal?)
                    Value = this.Text == String.Empty ? (decimal?)null : Convert.ToDecimal(this.Text.Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
                else if (Value is decimal)
                    Value = Convert.ToDecimal(this.Text.Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
                else if (Value == null || Value is double?)
                    Value = this.Text == String.Empty ? (double?)null : Convert.ToDouble(this.Text.Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
                else if (Value is double)
                    Value = Convert.ToDouble(this.Text.Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
                else if (Value is string)
                    Value = this.Text.Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "");
                // A saved position beyond the new text is clamped to its end.
                if (curPos >= 0 && curPos <= this.Text.Length)
                    SelectionStart = curPos;
                else
                    SelectionStart = this.Text.Length;
            }            
        }
        /// <summary>
        /// Returns false only for Key.Unknown (the main keyboard's '.' in Silverlight; Key.OemPeriod
        /// in WPF), and when decimals are allowed only if the text has no '.'; all other keys are
        /// blocked.
        /// </summary>
        private bool IsHandled(KeyEventArgs e)
        {
            if (e.Key == Key.Unknown || e.Key == Key.OemPeriod)
            {
                if (AllowDecimal)
                {
                    if (Text.Contains("."))
                        return true;
                }
                else
                    return true;
            }
            else
                return true;
            return false;
        }
    }
}
