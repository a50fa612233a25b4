/*
 * Content control whose XAML holds the action bar, data pager, view change bar, embedded filter
 * editor and report selector. These are handed out within the assembly through read-only
 * accessors, while ShowViewsChangeControls drives the view change bar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Components.Page.ReportViewer.Controls
{
    public partial class PanelLayout : ContentControl
    {
        // Using a DependencyProperty as the backing store for ShowViewsChangeControls.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShowViewsChangeControlsProperty =
            DependencyProperty.Register("ShowViewsChangeControls", typeof(bool), typeof(PanelLayout), new PropertyMetadata(true, OnShowViewsChangeControlsChanged));

        // The view switch buttons show only while ShowViewsChangeControls is true.
        private static void OnShowViewsChangeControlsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PanelLayout)d).viewChangeBar.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }


        public PanelLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to true, and the change callback runs only when the value actually changes, so
        /// an unset property leaves the bar as the XAML declares it.
        /// </summary>
        public bool ShowViewsChangeControls
        {
            get { return (bool)GetValue(ShowViewsChangeControlsProperty); }
            set { SetValue(ShowViewsChangeControlsProperty, value); }
        }

        internal ActionViewBar ActionBar
        {
            get
            {
                // These return the fields that InitializeComponent wires to the named elements in
                // the XAML; nothing here replaces them afterwards.
                return this.actionBar;
            }
        }

        internal NorbeTix.UI.Controls.SilverDataPager DataPager
        {
            get
            {
                return this.dataPager;
            }
        }

        internal ViewChangeBar ViewChangeBar
        {
            get
            {
                return this.viewChangeBar;
            }
        }

        internal NorbeTix.UI.Controls.PropertyGrid.EditEntityPanel EmbeddedFilterEditor
        {
            get
            {
                return this.embeddedFilterEditor;
            }
        }

        internal ReportSelectorView ReportViewSelector
        {
            get
            {
                return this.reportViewSelector;
            }
        }
    }
}
