/*
 * Templated content control that frames an action layer's page. It draws a left-pointing arrow at
 * StickTo's height and closes its owning layer from the template's close button. Both template
 * parts are optional. A StickTo set before the template is applied is stored, then drawn in
 * OnApplyTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

namespace Welnotec.Controls.ReportDesigner
{
    public class ReportGridViewPageHost : ContentControl
    {
        private Point stickTo;
        private Polyline arrowElement;
        private Button closeLayerButton;

        public ReportGridViewPageHost()
        {
            ThemeManager.SetStyleKey(this, "ReportGridViewPageHost");
        }

        public Point StickTo
        {
            get { return stickTo; }
            set 
            { 
                stickTo = value;
                UpdateArrowPosition();
            }
        }

        public SilverLayer Layer { get; set;}


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            arrowElement = GetTemplateChild("ArrowIndicator") as Polyline;

            // Unhooks the previous button so that reapplying the template leaves no handler on a
            // discarded button.
            if (closeLayerButton != null)
                closeLayerButton.Click -= OnCloseLayerButtonClick;
            closeLayerButton = GetTemplateChild("CloseLayerButton") as Button;
            if (closeLayerButton != null)
                closeLayerButton.Click += OnCloseLayerButtonClick;

            UpdateArrowPosition();
        }

        void OnCloseLayerButtonClick(object sender, RoutedEventArgs e)
        {
            if (Layer != null)
                Layer.Close();
        }

        private void UpdateArrowPosition()
        {
            if (arrowElement == null)
                return;

            // Only Y is used. For y=150 the points are (0,158), (-9,150) and (0,142): a
            // 16-unit-high triangle whose tip sits 9 units left of the host.
            var y = StickTo.Y;
            arrowElement.Points.Clear();
            arrowElement.Points.Add(new Point(0, y + 8));
            arrowElement.Points.Add(new Point(-9, y));
            arrowElement.Points.Add(new Point(0, y - 8));
        }
    }
}
