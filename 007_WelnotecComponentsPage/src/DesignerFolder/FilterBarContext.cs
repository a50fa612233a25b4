using System.ComponentModel;

namespace Welnotec.Components.Page.DesignerFolder
{
    /// <summary>
    /// Data context of a FilterBarPanel: the panel sets CanExpandItems when its items need more than
    /// one row, so a bound expand button can be shown.
    /// </summary>
    public class FilterBarContext : INotifyPropertyChanged
    {
        private bool canExpandItems;

        public bool CanExpandItems
        {
            get { return canExpandItems; }
            set
            {
                if (canExpandItems == value) return;
                canExpandItems = value;
                OnPropertyChanged("CanExpandItems");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
