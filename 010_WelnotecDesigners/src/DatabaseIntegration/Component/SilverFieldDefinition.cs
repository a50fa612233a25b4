using System.ComponentModel;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

namespace Welnotec.Designers.DatabaseIntegration.Component
{
    /// <summary>
    /// One column of a table in the field selector grid: whether it is used by the definition and
    /// whether it is part of the key.
    /// </summary>
    public class SilverFieldDefinition : INotifyPropertyChanged
    {
        private bool isSelected;
        private bool isKey;

        public SilverFieldDefinition(ParameterDefinition field)
        {
            Field = field;
        }

        public ParameterDefinition Field { get; private set; }

        public string Name
        {
            get { return Field.Name; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { if (isSelected == value) return; isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public bool IsKey
        {
            get { return isKey; }
            set { if (isKey == value) return; isKey = value; OnPropertyChanged("IsKey"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
