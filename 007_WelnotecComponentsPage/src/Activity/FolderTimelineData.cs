/*
 * Holds one timeline entry's data for binding. Each setter stores its value and then raises
 * PropertyChanged with the property's name, even when the value has not changed. TimeLineLayover
 * reads these objects and writes back into Percentage. FolderTimelineImageConverter turns
 * ImageType into the entry's icon.
 */
using System;
using System.ComponentModel;

namespace Welnotec.Components.Page.Activity {
    public class FolderTimelineData : INotifyPropertyChanged {
        private DateTime createdOnDate;
        private string createdBy;
        private string description;
        private string assignmentState;
        private string entityId;
        private string fullTypeName;
        private string shortTypeName;
        private FolderTimelineImageType imageType;
        /// <summary>
        /// Kept as text holding a whole number from 0 to 100. When it is empty, TimeLineLayover
        /// computes it from CreatedOnDate and stores the result. When it is filled in, the value is
        /// parsed as an int and used as it is.
        /// </summary>
        private string percentage;
        private bool isSubProcess;
        private bool isHidden;
        public DateTime CreatedOnDate {
            get { return createdOnDate; }
            set {
                createdOnDate = value;
                OnPropertyChanged("CreatedOnDate");
            }
        }

        public string CreatedBy {
            get { return createdBy; }
            set {
                createdBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        public string Description {
            get { return description; }
            set {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        public string AssignmentState {
            get { return assignmentState; }
            set {
                assignmentState = value;
                OnPropertyChanged("AssignmentState");
            }
        }

        public string EntityId {
            get { return entityId; }
            set {
                entityId = value;
                OnPropertyChanged("EntityId");
            }
        }

        public string FullTypeName {
            get { return fullTypeName; }
            set {
                fullTypeName = value;
                OnPropertyChanged("FullTypeName");
            }
        }

        public string ShortTypeName {
            get { return shortTypeName; }
            set {
                shortTypeName = value;
                OnPropertyChanged("ShortTypeName");
            }
        }

        /// <summary>
        /// FolderTimelineImageConverter maps this value to the icon shown for the entry.
        /// </summary>
        public FolderTimelineImageType ImageType {
            get { return imageType; }
            set {
                imageType = value;
                OnPropertyChanged("ImageType");
            }
        }

        public string Percentage {
            get { return percentage; }
            set {
                percentage = value;
                OnPropertyChanged("Percentage");
            }
        }

        public bool IsSubProcess {
            get { return isSubProcess; }
            set { 
                isSubProcess = value;
                OnPropertyChanged("IsSubProcess");
            }
        }

        public bool IsHidden {
            get { return isHidden; }
            set { 
                isHidden = value;
                OnPropertyChanged("IsHidden");
            }
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is copied to a local first, so a subscriber that detaches between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
