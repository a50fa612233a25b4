/*
 * Shows a tooltip that reports an invalid date entry and lists the date formats and phrases that
 * are accepted, with a close button that raises CloseClicked. InvalidDateToolTipLayer places that
 * tooltip next to a given element. It chooses below the element or above it from the element's
 * position within the application's root visual, and sets the tooltip's top or bottom connector
 * flag to match.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using NorbeTix.UI;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

namespace Welnotec.Editors.Controls
{
    public class InvalidDateToolTip : ContentControl, INotifyPropertyChanged
    {
        ButtonBase closeBtn;

        private string currentText;
        private bool showBottomConnector;
        /// <summary>
        /// Defaults to true, which matches the default placement below the target element.
        /// </summary>
        private bool showTopConnector = true;

        public InvalidDateToolTip(string currentText)
        {
            // Built once per instance from the current date and culture, so it does not change
            // while the tooltip is alive.
            HelpContent = GetTooltipContent();
            CurrentText = currentText;
            ThemeManager.SetStyleKey(this, "InvalidDateToolTip");
        }

        public event RoutedEventHandler CloseClicked;

        #region properties

        public string CurrentText
        {
            get { return currentText; }
            set
            {
                // For example, "abc" becomes "Invalid Date Entered - abc"; null or empty gives an
                // empty string, so the getter never returns null.
                currentText = string.IsNullOrEmpty(value) ? string.Empty : string.Format("Invalid Date Entered - {0}", value);
                OnPropertyChanged("CurrentText");
            }
        }

        /// <summary>
        /// Raises no PropertyChanged, unlike the other properties, so it is meant to be set before
        /// binding reads it.
        /// </summary>
        public string HelpContent { get; set; }

        public bool ShowTopConnector
        {
            get { return showTopConnector; }
            set
            {
                showTopConnector = value;
                OnPropertyChanged("ShowTopConnector");
            }
        }

        public bool ShowBottomConnector
        {
            get { return showBottomConnector; }
            set
            {
                showBottomConnector = value;
                OnPropertyChanged("ShowBottomConnector");
            }
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no ButtonBase named btnClose, closeBtn is null and CloseClicked
            // is never raised.
            closeBtn = GetTemplateChild("btnClose") as ButtonBase;
            if (closeBtn != null)
            {
                // Detaching before attaching keeps a single handler when the template is applied
                // more than once.
                closeBtn.Click -= CloseBtnOnClick;
                closeBtn.Click += CloseBtnOnClick;
            }
        }

        private void CloseBtnOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            if (CloseClicked != null)
                CloseClicked(this, routedEventArgs);
        }

        private string GetTooltipContent()
        {
            var formats = new StringBuilder();
            // Today's date at 12:00, so the short date sample and the short time sample both have
            // something to show; every sample uses the current culture's patterns.
            var dt = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, 12, 0, 0);
            formats.AppendFormat("\n{0} (defaults to midnight)", dt.ToShortDateString());
            formats.AppendFormat("\n{0} (defaults to current date)", dt.ToShortTimeString());
            formats.AppendFormat("\n{0} (defaults to current year)", dt.ToString(DateTimeFormatInfo.CurrentInfo.MonthDayPattern));
            formats.AppendFormat("\n{0} (defaults to first day)", dt.ToString(DateTimeFormatInfo.CurrentInfo.YearMonthPattern));

            // Each sample line begins with a newline, so the list begins on the line below the
            // heading.
            return "Valid date standard formats:-" + formats + "\n\nCommon strings and commands:-\nNow\nToday\nNoon\nMidnight\nYesterday\nTomorrow\nx am\nx pm\nx am yesterday\nx pm yesterday\nx am tomorrow\nx pm tomorrow\nNext month\nNext week\nLast week\nFirst of Next Month\n+x hours (adds x hours to current time)\n-x hours\n+x days\n-x days\n+x weeks\n-x weeks\n+x months\n-x months\nx hours ago\nx hours later\nx days ago\nx days later";
        }

        #region NotifyPropertyChangedImpl

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Hosts one InvalidDateToolTip and places it next to an element.
    /// </summary>
    internal class InvalidDateToolTipLayer : SilverLayer
    {
        public InvalidDateToolTip Owner
        {
            get { return owner; }
            set
            {
                // Setting Owner also makes the tooltip the layer's content.
                Content = owner = value;
            }
        }

        private InvalidDateToolTip owner;
        /// <summary>
        /// The position must be computed first: ComputeLayerPosition also sets the connector flags,
        /// and Show is called only after the layout strategy and alignments are in place.
        /// </summary>
        internal void ComputeLayerPositionAndShow(FrameworkElement stickTo)
        {
            HorizontalAlignment horizontalAlignment;
            VerticalAlignment verticalAlignment;
            double offsetLeft;
            double offsetTop;
            double offsetRight;
            double offsetBottom;

            ComputeLayerPosition(
                stickTo,
                out horizontalAlignment,
                out verticalAlignment,
                out offsetLeft,
                out offsetTop,
                out offsetRight,
                out offsetBottom);

            LayoutStrategy = new AttachedLayoutStrategy(
                new GlobalRectangle(stickTo),
                offsetLeft,
                offsetTop,
                offsetRight,
                offsetBottom,
                false,
                false);
            Content.VerticalAlignment = verticalAlignment;
            Content.HorizontalAlignment = horizontalAlignment;
            Show();
        }

        private void ComputeLayerPosition(
            FrameworkElement element,
            out HorizontalAlignment horizontalAlignment,
            out VerticalAlignment verticalAlignment,
            out double offsetLeft,
            out double offsetTop,
            out double offsetRight,
            out double offsetBottom)
        {
            // Maps the element's top-left corner into root visual coordinates, so it can be
            // compared with the root's rendered height.
            GeneralTransform t1 = element.TransformToVisual(Application.Current.RootVisual);
            Point root_pt1 = t1.Transform(new Point(0, 0));
            Rect root_rect = new Rect(new Point(0, 0), Application.Current.RootVisual.RenderSize);

            // Flips above when less than 225 units remain below the element's top edge. For
            // example, with a root height of 800 an element at Y 600 exceeds 575 and gets bottom
            // alignment with offsetBottom -17, while one at Y 500 stays below with offsetTop 17.
            if (root_pt1.Y > root_rect.Height - 225)
            {
                horizontalAlignment = HorizontalAlignment.Left;
                verticalAlignment = VerticalAlignment.Bottom;
                offsetLeft = -27;
                offsetTop = double.NaN;
                offsetRight = double.NaN;
                offsetBottom = -17;

                // The connector flags are changed only when an Owner has been set.
                if (owner != null)
                {
                    owner.ShowTopConnector = false;
                    owner.ShowBottomConnector = true;
                }
            }
            else
            {
                horizontalAlignment = HorizontalAlignment.Left;
                verticalAlignment = VerticalAlignment.Top;
                offsetLeft = -27;
                offsetTop = 17;
                offsetRight = double.NaN;
                offsetBottom = double.NaN;

                if (owner != null)
                {
                    owner.ShowBottomConnector = false;
                    owner.ShowTopConnector = true;
                }
            }
        }
    }
}
