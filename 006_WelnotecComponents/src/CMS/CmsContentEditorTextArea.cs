/*
 * Bindable model of one editable page area. It raises PropertyChanged only on real changes and
 * derives the rich-text editor's visibility from IsHtml and ShowRawHtml.
 */
using System.ComponentModel;
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Forms;

namespace Welnotec.Components.CMS
{
    public class CmsContentEditorTextArea : INotifyPropertyChanged
    {
        private bool isHtml;
        private bool showRawHtml;
        private string value;
        private string label;
        /// <summary>
        /// A plain field with no change notification; the editor uses it to tell areas apart when
        /// saving.
        /// </summary>
        public int Number;
        public bool IsHtml
        {
            get { return this.isHtml; }
            set
            {
                // Equal values return early, so no event fires.
                if (this.isHtml == value) return;
                this.isHtml = value;
                // A non-HTML area cannot stay in raw-HTML mode, so turning IsHtml off also clears
                // ShowRawHtml.
                if (!value)
                    this.ShowRawHtml = false;
                this.OnPropertyChanged("IsHtml");
                // HtmlEditorVisibility is derived, so bindings to it are told to refresh as well.
                this.OnPropertyChanged("HtmlEditorVisibility");
            }
        }

        public string Value
        {
            get { return this.value; }
            set
            {
                if (this.value == value) return;
                this.value = value;
                this.OnPropertyChanged("Value");
            }
        }

        public string Label
        {
            get { return this.label; }
            set
            {
                if (this.label == value) return;
                this.label = value;
                this.OnPropertyChanged("Label");
            }
        }

        public bool ShowRawHtml
        {
            get { return this.showRawHtml; }
            set
            {
                if (this.showRawHtml == value) return;
                this.showRawHtml = value;
                this.OnPropertyChanged("ShowRawHtml");
                this.OnPropertyChanged("HtmlEditorVisibility");
            }
        }

        public Visibility HtmlEditorVisibility
        {
            // IsHtml true with ShowRawHtml false gives Visible; setting ShowRawHtml to true, or
            // IsHtml to false, gives Collapsed.
            get { return this.isHtml && !this.showRawHtml ? Visibility.Visible : Visibility.Collapsed; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string field)
        {
            // Does nothing when no handler is attached.
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(field));
        }
    }
}
