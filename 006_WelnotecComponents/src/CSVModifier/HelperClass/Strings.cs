/*
 * Holds one cell's text and raises PropertyChanged on each set, so a bound grid column shows edits
 * that DataOperations makes to a cell in place, such as MergeCells or SplitCells.
 */
using System.ComponentModel;

namespace CSVModifier.HelperClass
{
    /// <summary>
    /// One cell of the CSV editor; the grid binds its columns to StringItems[i].StringItem.
    /// </summary>
    public class Strings : INotifyPropertyChanged
    {
        private string stringItem;

        /// <summary>
        /// New cells added by PadDataList and MergeCells start as empty strings, not null.
        /// </summary>
        public Strings()
            : this(string.Empty)
        {
        }

        public Strings(string stringItem)
        {
            this.stringItem = stringItem;
        }

        public string StringItem
        {
            get { return stringItem; }
            set
            {
                stringItem = value;
                // Raised even when the new value equals the old one.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("StringItem"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
