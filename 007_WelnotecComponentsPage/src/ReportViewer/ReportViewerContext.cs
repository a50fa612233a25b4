using System;
using System.ComponentModel;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// View state of one report viewer that its bars and selectors follow: the current view, the
    /// views the report offers, whether the report is loaded and whether it is a favorite. Each
    /// setter raises its event only when the value changes.
    /// </summary>
    public class ReportViewerContext : INotifyPropertyChanged
    {
        private Views currentView;
        private Views availableViews;
        private bool isInitialized;
        private bool isFavorite;

        public event EventHandler<ViewChangedEventArgs> ViewUpdated;
        public event EventHandler<ViewChangedEventArgs> AvailableViewsChanged;
        public event EventHandler<ContextStateChangedEventArgs> StateChanged;
        public event EventHandler<FavoriteStateChangedEventArgs> FavoriteStateChanged;

        public Views CurrentView
        {
            get { return currentView; }
            set
            {
                if (currentView == value)
                    return;
                Views oldView = currentView;
                currentView = value;
                if (ViewUpdated != null)
                    ViewUpdated(this, new ViewChangedEventArgs(oldView, value));
            }
        }

        public Views AvailableViews
        {
            get { return availableViews; }
            set
            {
                if (availableViews == value)
                    return;
                Views oldViews = availableViews;
                availableViews = value;
                if (AvailableViewsChanged != null)
                    AvailableViewsChanged(this, new ViewChangedEventArgs(oldViews, value));
            }
        }

        public bool IsInitialized
        {
            get { return isInitialized; }
            set
            {
                if (isInitialized == value)
                    return;
                isInitialized = value;
                if (StateChanged != null)
                    StateChanged(this, new ContextStateChangedEventArgs(value));
            }
        }

        public bool IsFavorite
        {
            get { return isFavorite; }
            set
            {
                if (isFavorite == value)
                    return;
                isFavorite = value;
                if (FavoriteStateChanged != null)
                    FavoriteStateChanged(this, new FavoriteStateChangedEventArgs(value));
            }
        }

        private bool showViewsSwitchControls;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>True when the view switch buttons are shown (Button mode and more than one view).</summary>
        public bool ShowViewsSwitchControls
        {
            get { return showViewsSwitchControls; }
            set
            {
                if (showViewsSwitchControls == value)
                    return;
                showViewsSwitchControls = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ShowViewsSwitchControls"));
            }
        }
    }
}
