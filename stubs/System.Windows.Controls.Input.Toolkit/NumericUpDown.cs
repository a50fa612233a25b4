// Stands in for the Silverlight Toolkit's System.Windows.Controls.NumericUpDown: a number field with a range.
// The value is kept inside Minimum..Maximum and rounded to DecimalPlaces; it is shown as a text box of its value.
using System;

namespace System.Windows.Controls
{
    public class NumericUpDown : Control
    {
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(0.0, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(100.0, OnRangeChanged));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(NumericUpDown), new PropertyMetadata(0.0, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(double), typeof(NumericUpDown), new PropertyMetadata(1.0));

        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.Register("DecimalPlaces", typeof(int), typeof(NumericUpDown), new PropertyMetadata(0, OnRangeChanged));

        public NumericUpDown()
        {
            FrameworkElementFactory box = new FrameworkElementFactory(typeof(TextBox));
            box.SetBinding(TextBox.TextProperty, new Data.Binding("Value") { RelativeSource = Data.RelativeSource.TemplatedParent, Mode = Data.BindingMode.TwoWay });
            Template = new ControlTemplate(typeof(NumericUpDown)) { VisualTree = box };
            // The keyboard goes to the text box.
            Focusable = false;
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public int DecimalPlaces
        {
            get { return (int)GetValue(DecimalPlacesProperty); }
            set { SetValue(DecimalPlacesProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        private static object CoerceValue(DependencyObject d, object value)
        {
            NumericUpDown box = (NumericUpDown)d;
            double v = Math.Round((double)value, Math.Max(0, Math.Min(15, box.DecimalPlaces)));
            return Math.Max(box.Minimum, Math.Min(box.Maximum, v));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown box = (NumericUpDown)d;
            if (box.ValueChanged != null)
                box.ValueChanged(box, new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue));
        }
    }
}
