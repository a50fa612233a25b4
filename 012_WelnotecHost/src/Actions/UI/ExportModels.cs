using System.ComponentModel;
using DecisionsFramework.ServiceLayer.Services.ImportExport;
using Welnotec.Host.Actions.Handlers;

namespace Welnotec.Host.Actions.UI
{
    /// <summary>
    /// What an entity export includes: "Include", "Exclude" or "Select" sub-entities, and whether
    /// the file is downloaded or kept on the server.
    /// </summary>
    public class ExportEntitiesModel
    {
        public string SubEntitiesOption { get; set; }
        public bool DownloadFile { get; set; }
        public string ModuleName { get; set; }
        public bool RequireApproval { get; set; }
        public bool ChangedEntitiesOnly { get; set; }
    }

    /// <summary>
    /// The export options dialog's model; ExportOptionsControl binds to it and fills its defaults
    /// after binding, so changes are announced.
    /// </summary>
    public class ExportOptionsModel : INotifyPropertyChanged
    {
        private string zipFileName;
        private string serverFolderPath;
        private ExportSubEntitiesOptions exportSubEntities;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsMultiAction { get; set; }
        public bool RequireApproval { get; set; }
        public MultiExportLocations MultiExportLocation { get; set; }

        public string ZipFileName
        {
            get { return zipFileName; }
            set { zipFileName = value; OnPropertyChanged("ZipFileName"); }
        }

        public string ServerFolderPath
        {
            get { return serverFolderPath; }
            set { serverFolderPath = value; OnPropertyChanged("ServerFolderPath"); }
        }

        public ExportSubEntitiesOptions ExportSubEntities
        {
            get { return exportSubEntities; }
            set { exportSubEntities = value; OnPropertyChanged("ExportSubEntities"); }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
