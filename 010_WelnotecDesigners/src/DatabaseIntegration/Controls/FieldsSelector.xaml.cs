/*
 * Shows an array of field definitions in a grid and lets callers read or set, by field name, which
 * fields are selected and which are keys. LoadFieldList must run first: until then both getters
 * return empty arrays and both setters do nothing. The grid and the properties read and write the
 * IsSelected and IsKey flags on the same shared array. Checkbox handlers raise key events
 * depending on how many fields are keys, and unselecting a field also clears its key flag.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using System.Windows.Controls;
using Welnotec.Designers.DatabaseIntegration.Component;


namespace Welnotec.Designers.DatabaseIntegration.Controls
{
    public partial class FieldsSelector: UserControl, INotifyPropertyChanged
    {
        private SilverFieldDefinition[] fieldList;

        public FieldsSelector()
        {
            this.InitializeComponent();
        }

        public void LoadFieldList(SilverFieldDefinition[] fields)
        {
            // The grid is bound to the very array kept in fieldList, so flag changes made through
            // the properties act on the items the grid shows.
            this.dataGrid.ItemsSource = fieldList = fields;
        }

        public SilverFieldDefinition[] SelectedFields
        {
            get
            {
                if (fieldList == null) return new SilverFieldDefinition[0];
                return fieldList.Where(t => t.IsSelected).ToArray();
            }
            set
            {
                // Every flag is cleared before marking, so afterwards exactly the named fields are
                // selected.
                if (fieldList == null) return;
                foreach (var i in this.fieldList)
                    i.IsSelected=false;

                // Names with no matching field are ignored, and where names repeat in the field
                // list only the first match is marked.
                foreach (var v in value)
                {
                    var f = this.fieldList.FirstOrDefault(t => t.Name == v.Name);
                    if (f != null)
                        f.IsSelected = true;
                }
            }
        }

        public string[] Keys
        {
            get
            {
                if (fieldList == null) return new string[0];
                return fieldList.Where(t => t.IsKey).Select(t => t.Name).ToArray();
            }
            set
            {
                // This setter only adds key flags: fields already marked as keys stay keys even
                // when their names are absent from value.
                foreach (var keyName in value)
                {
                    if (fieldList == null) return;
                    var f = this.fieldList.FirstOrDefault(t => t.Name == keyName);
                    if (f != null)
                        f.IsKey = true;
                }
            }
        }

        public delegate void KeyDefinedChanged(object sender);
        public event KeyDefinedChanged UnselectedKeys;
        public event KeyDefinedChanged SelectedKeys;
        
        private void UnselectedKey(object sender, RoutedEventArgs e)
        {
            if (fieldList == null || fieldList.Length == 0) return;
            // Raised only when one key or none is marked among the fields and a handler is
            // attached.
            if (UnselectedKeys != null && fieldList.Where(f => f.IsKey).Count() <= 1)
                UnselectedKeys(this);
        }

        private void SelectedKey(object sender, RoutedEventArgs e)
        {
            if (fieldList == null || fieldList.Length == 0) return;
            // Raised only when no field is marked as a key and a handler is attached.
            if (SelectedKeys != null && fieldList.Where(f => f.IsKey).Count() == 0)
                SelectedKeys(this);
        }

        private void UnselectedField(object sender, RoutedEventArgs e)
        {
            // Expects the sender to be a CheckBox whose Tag holds its field.
            SilverFieldDefinition field = (sender as CheckBox).Tag as SilverFieldDefinition;
            field.IsKey = false;
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


    }
}
