/*
 * Holds one report-wizard step: a user control with its node label, title and description, plus
 * active, completed and node-visible flags that raise PropertyChanged so bound views update as the
 * wizard moves between steps.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Welnotec.Designers.Reports.ReportWizard
{
    public class ReportWizardStep : INotifyPropertyChanged
    {
        #region Constructor
        /// <summary>
        /// Every step starts neither active nor completed; only node visibility comes from the
        /// caller. These assignments go through the setters, but no handler can be attached yet.
        /// </summary>
        public ReportWizardStep(UserControl ui, string nodeText, string title, string description, bool nodeVisible)
        {
            UI = ui;
            NodeText = nodeText;
            Title = title;
            Description = description;
            IsActive = false;
            IsCompleted = false;
            IsNodeVisible = nodeVisible;
        }
        #endregion

        #region Properties
        public string NodeText { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public UserControl UI { get; set; }

        private bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Raises the change on every assignment, even when the value is unchanged.
                _isActive = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsActive"));
            }
        }
        private bool _isNodeVisible;
        public bool IsNodeVisible
        {
            get { return _isNodeVisible; }
            set
            {
                _isNodeVisible = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsNodeVisible"));
            }

        }

        private bool _isCompleted;
        public bool IsCompleted
        {
            get { return _isCompleted; }
            set
            {
                _isCompleted = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsCompleted"));
            }
        }

        /// <summary>
        /// True when either flag is set, e.g. a completed step that is no longer active; it is
        /// computed on each read.
        /// </summary>
        public bool IsCompletedOrActive { get { return _isCompleted || _isActive; } }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // With no subscribers, raising does nothing.
            if(PropertyChanged != null)
                PropertyChanged(this, e);
        }
        #endregion
    }
}
