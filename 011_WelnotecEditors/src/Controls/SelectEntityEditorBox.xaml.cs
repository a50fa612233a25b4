/*
 * Hosts a caption and pick, create, edit and reset buttons for choosing an entity, leaving what
 * each button does to the owner. The owner assigns the public Action fields. Each click handler
 * calls its action if one is set and does nothing otherwise. The control is its own DataContext,
 * so XAML bindings can read the Show properties, whose setters raise PropertyChanged to refresh
 * those bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System;

namespace Welnotec.Editors.Controls
{
    public partial class SelectEntityEditorBox : UserControl, INotifyPropertyChanged
    {
        public Action PickButtonClickAction;
        public Action ResetButtonClickAction;
        public Action EditButtonClickAction;
        public Action CreateButtonClickAction;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only the pick option starts enabled. Create, edit and reset default to false until the
        /// owner sets them.
        /// </summary>
        bool showPick = true;
        bool showCreate;
        bool showEdit;
        bool showReset;

        public SelectEntityEditorBox()
        {
            this.InitializeComponent();
            // Bindings in the XAML that have no source of their own resolve against this instance.
            DataContext = this;
        }

        public void SetCaption(string caption)
        {
            txtLabel.Text = caption;
        }

        public bool ShowPick
        {
            get { return showPick; }
            set {
                showPick = value;
                // The change is raised even when the new value equals the old one.
                OnPropertyChanged("ShowPick"); }
        }

        public bool ShowCreate
        {
            get { return showCreate; }
            set
            {
                showCreate = value;
                OnPropertyChanged("ShowCreate");
            }
        }

        public bool ShowEdit
        {
            get { return showEdit; }
            set
            {
                showEdit = value;
                OnPropertyChanged("ShowEdit");
            }
        }

        public bool ShowReset
        {
            get { return showReset; }
            set
            {
                showReset = value;
                OnPropertyChanged("ShowReset");
            }
        }

        private void OnPickButtonClick(object sender, RoutedEventArgs e)
        {
            if (PickButtonClickAction != null)
                PickButtonClickAction();
        }
        private void OnResetButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ResetButtonClickAction != null)
                ResetButtonClickAction();
        }
        private void OnCreateButtonClick(object sender, RoutedEventArgs e)
        {
            if (CreateButtonClickAction != null)
                CreateButtonClickAction();
        }
        private void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            if (EditButtonClickAction != null)
                EditButtonClickAction();
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
