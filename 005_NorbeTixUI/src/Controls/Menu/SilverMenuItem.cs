/*
 * Describes a menu entry as data: an id, a label, an action to run for the item, a loader for its
 * context items, and a free-form tag. Changes to Label and Tag are announced through
 * INotifyPropertyChanged so bound views can refresh.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace NorbeTix.UI.Controls.Menu
{
    public class SilverMenuItem : INotifyPropertyChanged
    {
        public const String MoreItemsFormatter = "More ({0})";

        private String label;
        private Object tag;

        public event PropertyChangedEventHandler PropertyChanged;

        public String Id { get; set; }

        public String Label
        {
            get { return this.label; }
            // Raises PropertyChanged on every assignment, even when the new label equals the old
            // one.
            set
            {
                this.label = value;
                this.OnPropertyChanged("Label");
            }
        }

        public Action<SilverMenuItem> ItemAction { get; set; }
        public IContextMenuItemsLoader ItemsLoader { get; set; }

        /// <summary>
        /// Custom data object
        /// </summary>
        public Object Tag
        {
            get { return this.tag; }
            set
            {
                this.tag = value;
                this.OnPropertyChanged("Tag");
            }
        }

        private void OnPropertyChanged(String propertyName)
        {
            // Copies the handler into a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var action = this.PropertyChanged;
            if (action != null)
            {
                action(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
