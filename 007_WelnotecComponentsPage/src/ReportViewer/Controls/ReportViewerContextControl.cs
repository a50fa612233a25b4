/*
 * Base for report viewer controls, which tracks two sources. One is the ReportViewerContext
 * dependency property, whose four events it moves from the old context to the new one. The other
 * is the DataContext, cast to ReportViewerPart and stored in part before
 * OnReportContextDataChanged runs. Subclasses react through empty virtual hooks, and CanHandleHint
 * returns false unless overridden.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Design.Hints;
using DecisionsFramework.Design.Hints.ReportView;

namespace Welnotec.Components.Page.ReportViewer.Controls
{
    public class ReportViewerContextControl : ContentControl
    {
        /// <summary>
        /// Null whenever the DataContext is not a ReportViewerPart.
        /// </summary>
        protected ReportViewerPart part;

        public static readonly DependencyProperty ReportViewerContextProperty = DependencyProperty.Register(
            "ReportViewerContext",
            typeof(ReportViewerContext),
            typeof(ReportViewerContextControl),
            new PropertyMetadata(null, OnReportViewerContextChanged));

        private static void OnReportViewerContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ReportViewerContextControl control = d as ReportViewerContextControl;
            if (control != null)
                control.UpdateReportViewerContext((ReportViewerContext)e.OldValue, (ReportViewerContext)e.NewValue);
        }

        public ReportViewerContext ReportViewerContext
        {
            get { return (ReportViewerContext)GetValue(ReportViewerContextProperty); }
            set { SetValue(ReportViewerContextProperty, value); }
        }

        protected virtual void UpdateReportViewerContext(ReportViewerContext oldContext, ReportViewerContext newContext)
        {
            // Detaching from the old context stops its events from reaching this control and from
            // keeping it referenced. Overrides should call this base method so both contexts are
            // handled.
            if (oldContext != null)
            {
                oldContext.AvailableViewsChanged -= OnAvailableViewsChanged;
                oldContext.ViewUpdated -= OnReportContextViewChanged;
                oldContext.StateChanged -= OnStateChanged;
                oldContext.FavoriteStateChanged -= this.OnFavoriteStateChanged;
            }

            if (newContext != null)
            {
                newContext.AvailableViewsChanged += OnAvailableViewsChanged;
                newContext.ViewUpdated += OnReportContextViewChanged;
                newContext.StateChanged += OnStateChanged;
                newContext.FavoriteStateChanged += this.OnFavoriteStateChanged;
            }
        }

        public ReportViewerContextControl()
        {
            // Subscribed in the constructor so every derived control tracks its DataContext from
            // the start.
            this.DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            part = this.DataContext as ReportViewerPart;
            // The hook runs even when part has become null, so overrides must handle both cases.
            OnReportContextDataChanged();
        }

        protected virtual void OnReportContextDataChanged()
        {
        }

        protected virtual void OnAvailableViewsChanged(object sender, ViewChangedEventArgs e)
        {
        }

        protected virtual void OnReportContextViewChanged(object sender, ViewChangedEventArgs e)
        {
        }

        protected virtual void OnStateChanged(object sender, ContextStateChangedEventArgs e)
        {
        }

        protected virtual void OnFavoriteStateChanged(object sender, FavoriteStateChangedEventArgs e)
        {
        }

        internal virtual bool CanHandleHint(AbstractHintData hint)
        {
            // False means this control did not show the hint; the overrides shown here return true
            // right after showing it.
            return false;
        }
    }
}
