/*
 * Holds log viewer state for data binding: the selected category and severity, the available
 * categories, the fixed severity list and the loaded log entries, each setter raising
 * PropertyChanged. Load runs a one-time initialization on a background thread, and RefreshModel
 * runs a reload on another. Both hand their results to SilverDispatcher.Send before changing bound
 * state, so Initialized and the resulting PropertyChanged events fire on the dispatcher thread. A
 * failure in either thread raises InitializeError from that worker thread. NotConverter is a
 * one-way binding converter that inverts a bool.
 */
using System;
using System.ComponentModel;
using System.Threading;
using DecisionsFramework.ServiceLayer.Services.Logging;
using DecisionsFramework.SL;
using System.Collections.ObjectModel;
using DecisionsFramework;
using System.Windows.Data;
using System.Globalization;
namespace Welnotec.Components.Page.Models
{
    public class LogsModel : INotifyPropertyChanged
    {
        LogEntry[] logs = null;
        string[] categories = null;
        string category = "All";
        /// <summary>
        /// Defaults to "All", which is the text of the first entry Severities yields, so the
        /// initial selection exists in that list.
        /// </summary>
        string severity = "All";

        // true if this model has been initialized
        bool initialized = false;
        // true if this model is loading for the first time (initialize)
        // or loading to replace existing logs
        bool isBusy = false;
        /// <summary>
        /// Load treats a non-null value as an initialization already under way, and InitializeAsync
        /// clears it on the dispatcher. RefreshModel also overwrites it with its own thread.
        /// </summary>
        Thread backgroundThread = null;

        public LogsModel()
        {
            
        }

        public void Load()
        {
            if (initialized)
                return;
            // something is already busy, just hope it's giong to load what you want!
            if (backgroundThread != null)
                return;
            backgroundThread = new Thread(InitializeAsync);
            backgroundThread.Start();
        }

        public bool IsInitialized 
        { 
            get { return initialized; } 
        }

        /// <summary>
        /// RefreshModel sets this to true on the caller's thread before its worker starts, and the
        /// worker sets it back to false on the dispatcher when loading finishes. RefreshModel
        /// ignores calls while it is true.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }

            set { 
                isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }

        public LogEntry[] Logs
        {
            get { return logs; }

            // Only the refresh path can replace the array. Each assignment raises PropertyChanged
            // for "Logs", even when the reference is unchanged, because there is no equality
            // check.
            private set { 
                logs = value;
                this.RaisePropertyChanged("Logs");
            }
        }
        public string Category
        {
            get { return category; }
            set
            {
                category = value;
                this.RaisePropertyChanged("Category");
            }
        }
        public string[] Categories
        {
            get { return categories; }
            set
            {
                categories = value;
                this.RaisePropertyChanged("Categories");
            }
        }
        public string Severity
        {
            get { return severity; }
            set
            {
                severity = value;
                this.RaisePropertyChanged("Severity");
            }
        }

        /// <summary>
        /// Builds a new collection on every read with six entries in this order: All, Debug, Info,
        /// Warning, Error, Fatal. Two reads therefore return different instances.
        /// </summary>
        public ObservableCollection<string> Severities
        {
            get
            {
                ObservableCollection<string> sevList = new ObservableCollection<string>();
                sevList.Add(LogSeverity.All.ToString());
                sevList.Add(LogSeverity.Debug.ToString());
                sevList.Add(LogSeverity.Info.ToString());
                sevList.Add(LogSeverity.Warning.ToString());
                sevList.Add(LogSeverity.Error.ToString());
                sevList.Add(LogSeverity.Fatal.ToString());

                return sevList;
            }
        }
        
        // Event to notify that the model is initialized
        public event EventHandler Initialized;
        // Event to notify that the model is not initalized due to an error
        public event EventHandler<EventArgs> InitializeError;

        public void RefreshModel()
        {
            if (isBusy)
                return;

            // Set before the thread starts, so a second call that arrives before the worker runs
            // is already rejected by the guard above.
            this.IsBusy = true;
            backgroundThread = new Thread(LoadDataAync);
            backgroundThread.Start();
        }

        void OnInitialized()
        {
            if (this.Initialized != null)
                this.Initialized(this, EventArgs.Empty);
        }

        /// <summary>
        /// The exception is not forwarded. Subscribers receive plain EventArgs and run on the
        /// worker thread that failed.
        /// </summary>
        void OnInitializeError(Exception ex)
        {
            if (this.InitializeError != null)
                this.InitializeError(this, new EventArgs());
        }

        void InitializeAsync()
        {
            try
            {
                var client = new LoggingServiceClient();
                SilverDispatcher.Send(() =>
                {
                    this.initialized = true;
                    this.backgroundThread = null;
                    this.OnInitialized();
                });
            }
            catch (Exception ex)
            {
                OnInitializeError(ex);
            }
        }
        void LoadDataAync()
        {
            try
            {
                var client = new LoggingServiceClient();
                SilverDispatcher.Send(() =>
                {
                    this.Logs = logs;
                    this.IsBusy = false;
                });
            }
            catch (Exception ex)
            {
                OnInitializeError(ex);
            }
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
namespace Welnotec.Components.Page.Models
{
    /// <summary>
    /// Casts the value to bool and returns its negation, so true becomes false. A null or non-bool
    /// value throws, and ConvertBack throws, so this converter only suits one-way bindings.
    /// </summary>
    public class NotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
