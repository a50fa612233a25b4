/*
 * Holds one filter option's selection state, label text and count for data binding; each setter
 * stores the value and raises PropertyChanged only when it differs from the current one.
 */
using System;
using System.ComponentModel;

namespace Welnotec.Components.Page.DesignerFolder
{
	//
	// This is a simple class to support binding
	//
    public sealed class FilterItem : INotifyPropertyChanged
    {
    	private bool selected = false;
    	private string label = String.Empty;
    	private int count = 0;

    	public FilterItem()
		{
		}

		public bool Selected
		{
			get { return selected; }
			set
			{
				if (selected == value) return;
				selected = value;
				OnPropertyChanged("Selected");
			}
		}

		public string Label
		{
			// A null assigned label is stored as is but read back as an empty string.
			get { return label ?? String.Empty; }
			set
			{
				if (label == value) return;
				label = value;
				OnPropertyChanged("Label");
			}
		}

		public int Count
		{
			get { return count; }
			set
			{
				if (count == value) return;
				count = value;
				OnPropertyChanged("Count");
			}
		}

    	#region INotifyPropertyChanged Members

    	public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
