using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Containers.Internals
{
    /// <summary>
    /// The dashed placeholder a container shows where a dragged component would land. It is a form
    /// component only so containers can hold it beside their children; they skip it when listing
    /// children.
    /// </summary>
    public sealed class SilverFeedback : SilverFormComponentBase
    {
        public SilverFeedback()
        {
            IsHitTestVisible = false;
            Content = new Rectangle
            {
                Stroke = new SolidColorBrush(Colors.DodgerBlue),
                StrokeThickness = 1,
                StrokeDashArray = new DoubleCollection { 2, 2 },
                Fill = new SolidColorBrush(Color.FromArgb(40, 30, 144, 255))
            };
        }
    }
}
