// Stand-in for the Silverlight Toolkit's System.Windows.Controls.UpDownBase<T> and Spinner: a value field
// whose template holds a TextBox ("Text") and a Spinner ("Spinner"). A spin up or down calls OnIncrement or
// OnDecrement; text typed into the box is parsed with ParseValue when it loses focus; the box shows
// FormatValue() after each change of Value. No default look is drawn.
using System;

namespace System.Windows.Controls
{
    public enum SpinDirection
    {
        Increase,
        Decrease
    }

    public class SpinEventArgs : RoutedEventArgs
    {
        public SpinEventArgs(SpinDirection direction)
        {
            Direction = direction;
        }

        public SpinDirection Direction { get; private set; }
    }

    /// <summary>Raises Spin when one of its parts ("IncreaseButton", "DecreaseButton") is clicked.</summary>
    public class Spinner : Control
    {
        public event EventHandler<SpinEventArgs> Spin;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var up = GetTemplateChild("IncreaseButton") as Primitives.ButtonBase;
            if (up != null) up.Click += (s, e) => OnSpin(new SpinEventArgs(SpinDirection.Increase));
            var down = GetTemplateChild("DecreaseButton") as Primitives.ButtonBase;
            if (down != null) down.Click += (s, e) => OnSpin(new SpinEventArgs(SpinDirection.Decrease));
        }

        protected virtual void OnSpin(SpinEventArgs e)
        {
            EventHandler<SpinEventArgs> handler = Spin;
            if (handler != null) handler(this, e);
        }
    }

    public abstract class UpDownBase<T> : Control
    {
        private TextBox text;
        private Spinner spinner;

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(T), typeof(UpDownBase<T>), new PropertyMetadata(default(T), OnValuePropertyChanged));

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (spinner != null) spinner.Spin -= OnSpinnerSpin;
            if (text != null) text.LostFocus -= OnTextLostFocus;

            spinner = GetTemplateChild("Spinner") as Spinner;
            text = GetTemplateChild("Text") as TextBox;

            if (spinner != null) spinner.Spin += OnSpinnerSpin;
            if (text != null)
            {
                text.LostFocus += OnTextLostFocus;
                text.Text = FormatValue();
            }
        }

        protected abstract void OnIncrement();
        protected abstract void OnDecrement();
        protected abstract T ParseValue(string text);
        protected abstract string FormatValue();

        private void OnSpinnerSpin(object sender, SpinEventArgs e)
        {
            if (e.Direction == SpinDirection.Increase)
                OnIncrement();
            else
                OnDecrement();
        }

        /// <summary>Text that doesn't parse is replaced by the current value again.</summary>
        private void OnTextLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                Value = ParseValue(text.Text);
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            text.Text = FormatValue();
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (UpDownBase<T>)d;
            if (owner.text != null)
                owner.text.Text = owner.FormatValue();
        }
    }
}
