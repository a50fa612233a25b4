/*
 * Wraps a zoom slider with zoom-out, zoom-in and reset buttons and exposes the slider's value as
 * ZoomValue. PropertyChanged for "ZoomValue" is raised when the value is set through that property
 * and when the slider reports a change.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Flows
{
    public partial class ZoomTools : ContentControl, INotifyPropertyChanged
    {
        public ZoomTools()
        {
            InitializeComponent();
        }

        public double ZoomValue
        {
            get { return zoomSlider.Value; }
            set
            {
                zoomSlider.Value = value;
                OnPropertyChanged("ZoomValue");
            }
        }

        /// <summary>
        /// Write-only nudge that adds the given amount to the slider value and clamps the result to
        /// the slider's Minimum..Maximum range. It raises no PropertyChanged itself.
        /// </summary>
        public double Delta
        {
            set
            {
                zoomSlider.Value = Math.Max(zoomSlider.Minimum, Math.Min(zoomSlider.Maximum, zoomSlider.Value + value));
            }
        }
        
        private void OnZoomSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Skips the notification while the slider field is still unassigned.
            if (zoomSlider == null)
                return;
            OnPropertyChanged("ZoomValue");
        }

        private void OnZoomOutButtonClick(object sender, RoutedEventArgs e)
        {
            if (zoomSlider.Value == zoomSlider.Minimum)
                return;
            // Steps by 0.2 and clamps the result. For example, with Minimum 0.25 and Value 0.4 the
            // result is 0.25, not 0.2.
            zoomSlider.Value = Math.Max(zoomSlider.Minimum, Math.Min(zoomSlider.Maximum, zoomSlider.Value - 0.2));
        }

        private void OnZoomInButtonClick(object sender, RoutedEventArgs e)
        {
            if (zoomSlider.Value == zoomSlider.Maximum) 
                return;
            zoomSlider.Value = Math.Max(zoomSlider.Minimum, Math.Min(zoomSlider.Maximum, zoomSlider.Value + 0.2));
        }

        private void OnZoomDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // Resets to 1.0 without clamping it to the slider range.
            zoomSlider.Value = 1.0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
