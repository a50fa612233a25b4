/*
 * Holds one editor row's cells in an observable list. Replacing the whole list raises
 * PropertyChanged for StringItems so a bound view rebinds, while adding or removing cells is
 * reported by the collection's own events.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace CSVModifier.HelperClass
{
    /// <summary>
    /// One row of the CSV editor: its cells in column order.
    /// </summary>
    public class Items : INotifyPropertyChanged
    {
        private ObservableCollection<Strings> stringItems = new ObservableCollection<Strings>();

        public ObservableCollection<Strings> StringItems
        {
            get { return stringItems; }
            set
            {
                // There is no equality check, so setting the same list again still raises the
                // event.
                stringItems = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("StringItems"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
