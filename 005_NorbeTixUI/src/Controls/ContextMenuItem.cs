/*
 * Bindable model of a context menu entry: label, icon, description, disabled state, an arbitrary
 * tag and nested child items, with changes reported through PropertyChanged. Adding or removing
 * children raises a change for Items, and a Tag that itself notifies has its changes re-raised as
 * a Tag change. A click reaches subscribers through InvokeClicked, which calls the virtual Clicked
 * so subclasses can replace that behaviour. Static helpers supply a shared separator, section
 * titles and user entries.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace NorbeTix.UI.Controls
{
    public class ContextMenuItem : INotifyPropertyChanged, IDisposable
    {
        private string label;
        private string iconURI;
        private string description;
        private bool disabled;
        private object tag;
        private bool disposed;
        public ObservableCollection<ContextMenuItem> Items { get; private set; }

        /// <summary>
        /// One instance with label "-" is shared by every SeparatorItem caller.
        /// </summary>
        static ContextMenuItem separator = new ContextMenuItem("-");
        public event Action<ContextMenuItem> Click;
        /// <summary>
        /// Can be set to true only by the private constructor that CreateSectionTitleItem uses.
        /// </summary>
        readonly bool isSectionTitle = false;

        public ContextMenuItem()
        {
            // Every constructor chains here, so Items is never null and its changes always reach
            // OnItemsCollectionChanged.
            this.Items = new ObservableCollection<ContextMenuItem>();
            this.Items.CollectionChanged += this.OnItemsCollectionChanged;
        }

        public ContextMenuItem(string label) : this()
        {
            this.label = label;
        }

        public ContextMenuItem(string label, string iconURI) : this(label)
        {
            this.iconURI = iconURI;
        }

        public ContextMenuItem(string label, Action<ContextMenuItem> clickAction) : this(label)
        {
            if (null != clickAction) this.Click += clickAction;
        }

        public ContextMenuItem(string label, string iconURI, Action<ContextMenuItem> clickAction, bool isSecondary = false)
            : this(label, iconURI)
        {
            this.IsSecondary = isSecondary;
            if (null != clickAction) this.Click += clickAction;
        }

        /// <summary>
        /// A null array adds nothing; each added item raises CollectionChanged, though no
        /// PropertyChanged subscriber can exist yet during construction.
        /// </summary>
        public ContextMenuItem(string label, params ContextMenuItem[] items) : this(label)
        {
            if (null == items) return;
            foreach (ContextMenuItem item in items) this.Items.Add(item);
        }

        ContextMenuItem(string label, bool isSectionTitle) : this(label)
        {
            // The bool only selects this overload; passing false throws ArgumentException.
            if (isSectionTitle != true) throw new ArgumentException("Only 'true' allowed.", "isSectionTitle");
            this.isSectionTitle = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (null != this.PropertyChanged) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Label
        {
            get { return this.label; }
            set
            {
                // Equal values return early, so setting the same label raises no PropertyChanged;
                // Description, IconURI and Disabled follow the same pattern.
                if (this.label == value) return;
                this.label = value;
                this.OnPropertyChanged("Label");
            }
        }

        public string Description
        {
            get { return this.description; }
            set
            {
                if (this.description == value) return;
                this.description = value;
                this.OnPropertyChanged("Description");
            }
        }

        public string IconURI
        {
            get { return this.iconURI; }
            set
            {
                if (this.iconURI == value) return;
                this.iconURI = value;
                this.OnPropertyChanged("IconURI");
            }
        }

        public bool Disabled
        {
            get { return this.disabled; }
            set
            {
                if (this.disabled == value) return;
                this.disabled = value;
                this.OnPropertyChanged("Disabled");
            }
        }

        /// <summary>
        /// Unlike the other properties, this one raises no PropertyChanged when changed.
        /// </summary>
        public bool IsSecondary { get; set; }

        public object Tag
        {
            get { return this.tag; }
            set
            {
                // Comparison is by reference on object. The handler is moved from the old tag to
                // the new one so only the current tag's changes are forwarded and the old tag no
                // longer holds a reference back to this item.
                if (this.tag == value) return;
                if ((null != this.tag) && (this.tag is INotifyPropertyChanged))
                    ((INotifyPropertyChanged)this.tag).PropertyChanged -= OnTagPropertyChanged;

                this.tag = value;

                if ((null != this.tag) && (this.tag is INotifyPropertyChanged))
                    ((INotifyPropertyChanged)this.tag).PropertyChanged += OnTagPropertyChanged;

                this.OnPropertyChanged("Tag");
            }
        }
        public string OverridenStyleKey { get; set; }


        void OnTagPropertyChanged(Object sender, PropertyChangedEventArgs args)
        {
            // Ignores events from a sender that is no longer the current tag.
            if (sender != this.tag) return;
            this.OnPropertyChanged("Tag");
        }

        void OnItemsCollectionChanged(Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("Items");
        }

        public static ContextMenuItem SeparatorItem
        {
            get { return separator; }
        }

        public static ContextMenuItem CreateSectionTitleItem(string sectionLabel)
        {
            return new ContextMenuItem(sectionLabel, true);
        }

        public static ContextMenuItem CreateUserItem(string label, string description)
        {
            return new ContextMenuItem(label) { Description = description, OverridenStyleKey = "ContextMenuItemView_User" };
        }

        internal bool IsSectionTitle
        {
            get { return this.isSectionTitle; }
        }

        protected virtual void Clicked()
        {
            if (null != this.Click) this.Click(this);
        }

        internal void InvokeClicked()
        {
            this.Clicked();
        }

        /// <summary>
        /// Repeat calls do nothing; clearing Tag through its setter unhooks OnTagPropertyChanged
        /// from a notifying tag.
        /// </summary>
        public void Dispose()
        {
            if (this.disposed) return;
            this.Tag = null;
            this.disposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
