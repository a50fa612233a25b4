/*
 * Holds a named table access definition together with its field names for binding in the designer.
 * Only Name raises PropertyChanged; setting FieldNames notifies no one.
 */
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using System;
using System.ComponentModel;

namespace Welnotec.Designers.DatabaseIntegration.Component
{
    public class SilverAccessDefinition : INotifyPropertyChanged
    {
        public SilverAccessDefinition()
        {
        }

        /// <summary>
        /// Writes to the fields directly rather than through the setters, so building from a
        /// DatabaseTableAccessDefinition raises no PropertyChanged event.
        /// </summary>
        public SilverAccessDefinition(DatabaseTableAccessDefinition access)
        {
            name = access.Name;
            fieldNames = access.FieldNames;
        }


        private String name;
        public String Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }

        private String[] fieldNames;

        public String[] FieldNames
        {
            get { return fieldNames; }
            set { fieldNames = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
