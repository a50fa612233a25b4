using System.Collections.Generic;
using System.Windows;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Controls.DataGrid;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// This class contains info about a reports filters that can we serialized and saved with our report.
    /// </summary>
    [Writable]
    public class ReportFiltersInfo
    {
        public ReportFiltersInfo()
        {
            // Both lists start empty rather than null, so callers can add to them without a null
            // check; a stored report may still load null over them.
            Filters = new List<DataGridFilterInfo>();
            RuntimeFilters = new List<DataPair>();
        }

        /// <summary>
        /// Only members marked WritableValue are saved and reloaded with the report.
        /// </summary>
        [WritableValue]
        public  string GlobalFilter { get; set; }

        [WritableValue]
        public List<DataGridFilterInfo> Filters { get; set; }

        [WritableValue]
        public List<DataPair> RuntimeFilters { get; set; }
    }
}
