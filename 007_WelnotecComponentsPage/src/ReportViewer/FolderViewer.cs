/*
 * A report viewer part whose default report can be chosen with a report picker under the Behavior
 * category. It overrides DefaultReportID to add the editor, writable-value and classification
 * attributes while still storing the value in the inherited defaultReportId field. The constructor
 * sets the component name and uses the same text as the title.
 */
using NorbeTix.UI.Forms;

using System.Windows.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DecisionsFramework.SL;
using DecisionsFramework.Design.ReportRendering;
using NorbeTix.UI.Controls.DataGrid;
using NorbeTix.UI.Controls.Matrix;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Report.Service.Comunication;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Report.Tiles;
using DecisionsFramework.ServiceLayer;
using Welnotec.Controls.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Design.ReportRendering.Renderers.Export;
using DecisionsFramework.Design.ReportRendering.Renderers.Print;
using DecisionsFramework.Utilities.Messaging;

namespace Welnotec.Components.Page.ReportViewer
{
    public class FolderViewer : ReportViewerPart 
    {
        [ReportPickerEditor]
        [WritableValue]
        [PropertyClassification(12, "Default Report", "Behavior")]
        public override string DefaultReportID
        {
            get { return defaultReportId; }
            set
            {
                // Raises the change only when the value is different, under the name
                // "DefaultReportID", which must match the property name exactly.
                if (defaultReportId != value)
                {
                    defaultReportId = value;
                    this.OnPropertyChanged("DefaultReportID");
                }
            }
        }

        public FolderViewer()
        {
            this.ComponentName = "Folder Viewer";
            // The title reuses the component name, so both read "Folder Viewer" until something
            // changes either one.
            Title = ComponentName;
        }
    }
}
