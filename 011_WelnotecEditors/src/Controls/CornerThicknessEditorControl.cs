/*
 * Edits the four numbers of either a Thickness or a CornerRadius through one shared four-slot
 * value array. SetupDialog sets the labels and copies the four numbers into that array and the
 * boxes, and GetThickness or GetCornerRadius reads the same array back. An edit is committed when
 * a box loses focus or gets Enter. OnBoxChanged then parses the text in the current culture, puts
 * back the last value for bad or negative input, ignores an unchanged number, and otherwise stores
 * it and raises PropertyChanged.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Editors.Controls
{
    /// <summary>
    /// Four number boxes for the sides of a Thickness (left, top, right, bottom) or the corners of
    /// a CornerRadius (top left, top right, bottom right, bottom left). A valid edit of a box
    /// raises PropertyChanged; text that is not a number is put back to the last value.
    /// </summary>
    public class CornerThicknessEditorControl : UserControl, INotifyPropertyChanged
    {
        private readonly TextBox[] boxes = new TextBox[4];
        private readonly TextBlock[] labels = new TextBlock[4];
        private readonly double[] values = new double[4];
        /// <summary>
        /// True only while SetValues writes the boxes, so that OnBoxChanged does nothing during
        /// that time.
        /// </summary>
        private bool isUpdating;

        public event PropertyChangedEventHandler PropertyChanged;

        public CornerThicknessEditorControl()
        {
            Grid grid = new Grid();
            for (int i = 0; i < 4; i++)
            {
                // Each side takes two columns, an auto-sized label column and a star-sized box
                // column, so side i sits in columns 2i and 2i+1; for example, side 2 uses columns
                // 4 and 5.
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                labels[i] = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(i == 0 ? 0 : 4, 0, 2, 0) };
                Grid.SetColumn(labels[i], i * 2);
                grid.Children.Add(labels[i]);

                // A C# for loop shares one i across all iterations, so without this copy every
                // handler would see i as 4 and index past the arrays.
                int side = i;
                boxes[i] = new TextBox() { MinWidth = 30 };
                boxes[i].LostFocus += (s, e) => OnBoxChanged(side);
                boxes[i].KeyDown += (s, e) => { if (e.Key == System.Windows.Input.Key.Enter) OnBoxChanged(side); };
                Grid.SetColumn(boxes[i], i * 2 + 1);
                grid.Children.Add(boxes[i]);
            }
            Content = grid;
        }

        public void SetupDialog(Thickness thickness)
        {
            SetLabels("L", "T", "R", "B");
            SetValues(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);
        }

        public void SetupDialog(CornerRadius radius)
        {
            SetLabels("TL", "TR", "BR", "BL");
            SetValues(radius.TopLeft, radius.TopRight, radius.BottomRight, radius.BottomLeft);
        }

        public Thickness GetThickness()
        {
            // Slots map in SetupDialog's order; nothing records which SetupDialog was called, so
            // both getters read the same four numbers.
            return new Thickness(values[0], values[1], values[2], values[3]);
        }

        public CornerRadius GetCornerRadius()
        {
            return new CornerRadius(values[0], values[1], values[2], values[3]);
        }

        private void SetLabels(params string[] names)
        {
            for (int i = 0; i < 4; i++)
                labels[i].Text = names[i];
        }

        private void SetValues(params double[] newValues)
        {
            // The try/finally resets the flag even if a write throws.
            isUpdating = true;
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    values[i] = newValues[i];
                    boxes[i].Text = newValues[i].ToString(CultureInfo.CurrentCulture);
                }
            }
            finally
            {
                isUpdating = false;
            }
        }

        private void OnBoxChanged(int side)
        {
            if (isUpdating)
                return;
            double parsed;
            // NumberStyles.Float takes a sign, a decimal point, an exponent and surrounding
            // spaces, but no group separators; in en-US, "1,000" and "abc" fail, and "-1" parses
            // but is rejected as negative.
            if (!double.TryParse(boxes[side].Text, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed) || parsed < 0)
            {
                boxes[side].Text = values[side].ToString(CultureInfo.CurrentCulture);
                return;
            }
            // This uses exact equality; Enter followed by focus loss raises only once, because the
            // second call sees the same value.
            if (parsed == values[side])
                return;
            values[side] = parsed;
            // The property name is the side index, "0" to "3", so listeners learn which slot
            // changed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(side.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
