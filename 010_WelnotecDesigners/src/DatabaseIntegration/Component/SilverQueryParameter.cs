using System;
using System.ComponentModel;
using DecisionsFramework.Utilities;

namespace Welnotec.Designers.DatabaseIntegration.Component
{
    /// <summary>
    /// An editable name/value row: a query parameter with its type, or one key of a connection
    /// string.
    /// </summary>
    public class SilverQueryParameter : INotifyPropertyChanged
    {
        private string name;
        private string typeName;
        private string value;

        public SilverQueryParameter()
        {
        }

        public SilverQueryParameter(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }

        /// <summary>Full name of the .NET type the value must convert to.</summary>
        public string TypeName
        {
            get { return typeName; }
            set { typeName = value; OnPropertyChanged("TypeName"); }
        }

        public string Value
        {
            get { return this.value; }
            set { this.value = value; OnPropertyChanged("Value"); }
        }

        /// <summary>
        /// The entered value as an object of TypeName (the conversion QueryParameters.Validate
        /// checks); null when nothing is entered, the text itself when the type is unknown.
        /// </summary>
        public object DefaultValue
        {
            get
            {
                if (string.IsNullOrEmpty(value)) return null;
                Type type = string.IsNullOrWhiteSpace(typeName) ? null : TypeUtilities.FindTypeByFullName(typeName);
                if (type == null) return value;
                if (type == typeof(Guid)) return new Guid(value);
                return Convert.ChangeType(value, type, null);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
