/*
 * A hyperlink-style button carrying two bindable values, IsFirst and FrontLabel, which raise
 * PropertyChanged only when the stored value actually changes.
 */
using NorbeTix.UI;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Rules.Containers
{
    public class GraphViewMenuButton : HyperlinkButton, INotifyPropertyChanged
    {
        bool isFirst = false;
        string frontLabel = null;

        public GraphViewMenuButton()
            : base()
        {
        }

        public bool IsFirst
        {
            get { return this.isFirst; }
            set { 
                if (this.isFirst == value)
                    return;

                this.isFirst = value;
                this.OnPropertyChanged(nameof(IsFirst));
            }
        }

        public string FrontLabel
        {
            // Returns an empty string for null. The setter compares the stored field, though, so
            // setting an empty string after null still raises a change.
            get { return this.frontLabel ?? string.Empty; }
            set
            {
                if (this.frontLabel == value)
                    return;

                this.frontLabel = value;
                this.OnPropertyChanged(nameof(FrontLabel));
                // HasFrontLabel is derived from the label, so its change is raised as well.
                this.OnPropertyChanged(nameof(HasFrontLabel));
            }
        }

        public bool HasFrontLabel
        {
            // False for a null, empty or whitespace-only label.
            get { return !string.IsNullOrWhiteSpace(this.frontLabel); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            // No event is raised while there are no subscribers.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
