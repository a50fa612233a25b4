using System.ComponentModel;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Designers.DatabaseIntegration.Controls
{
    /// <summary>
    /// The connection a new database definition is made for, as bound by the DataBaseSelector
    /// (name, type, connection string, agent, flow) and read by the create wizard.
    /// </summary>
    public class DatabaseSelectorModel : INotifyPropertyChanged
    {
        private string databaseDataName;
        private string connectionString;
        private DataBaseTypeEnum databaseType;
        private string agentId;
        private bool useCurrentDatabase;
        private string flowId;

        public string DatabaseDataName
        {
            get { return databaseDataName; }
            set { if (databaseDataName == value) return; databaseDataName = value; OnPropertyChanged("DatabaseDataName"); }
        }

        public string ConnectionString
        {
            get { return connectionString; }
            set { if (connectionString == value) return; connectionString = value; OnPropertyChanged("ConnectionString"); }
        }

        public DataBaseTypeEnum DatabaseType
        {
            get { return databaseType; }
            set { if (databaseType == value) return; databaseType = value; OnPropertyChanged("DatabaseType"); }
        }

        /// <summary>Folder id of the agent that reaches the database; empty when none is used.</summary>
        public string AgentId
        {
            get { return agentId; }
            set { if (agentId == value) return; agentId = value; OnPropertyChanged("AgentId"); }
        }

        public bool UseCurrentDatabase
        {
            get { return useCurrentDatabase; }
            set { if (useCurrentDatabase == value) return; useCurrentDatabase = value; OnPropertyChanged("UseCurrentDatabase"); }
        }

        /// <summary>The flow that does the record updates for the RecordUpdateFlow type.</summary>
        public string FlowId
        {
            get { return flowId; }
            set { if (flowId == value) return; flowId = value; OnPropertyChanged("FlowId"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
