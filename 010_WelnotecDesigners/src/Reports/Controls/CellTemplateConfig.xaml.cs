/*
 * Binds a cell template designer to a report context and pushes the template to the reporting
 * service whenever it changes. SetupCellTemplate must run first: it loads the given template or
 * the default, attaches data loaders built from the context, creates the properties model and
 * wires the designer's edit and cell events. GetTemplatePropertiesContext then exposes that
 * properties model for editing. Its property changes join the designer events in funnelling into
 * SaveTemplate, which sends the whole template under the stored ReportContextId and then invokes
 * RefreshHandler.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.SL;
using NorbeTix.UI;
using Welnotec.Designers.Reports.Templates;


namespace Welnotec.Designers.Reports.Controls
{
    /// <summary>
    /// Hosts the Settings for the cell template
    /// </summary>
    public partial class CellTemplateConfig : UserControl
    {



        /// <summary>
        /// Wraps the current template for the properties editor; it is null until SetupCellTemplate
        /// runs, so GetTemplatePropertiesContext depends on that call having come first.
        /// </summary>
        TableTemplatePropertiesModel propertiesModel;
        IContextProvider templateContextProvider;
        /// <summary>
        /// saveLock serialises the background saves, and saveVersion counts save requests so a
        /// queued save can tell whether a newer one followed it.
        /// </summary>
        private readonly object saveLock = new object();
        private int saveVersion;
        public CellTemplateConfig()
        {
            InitializeComponent();
        }

        // Place holder for the ReportContextID so we can retrieve the Template for the current Cell (when the cell child control has been populated)
        string reportContextId;
        public string ReportContextId
        {
            get { return reportContextId; }
            set { reportContextId = value; }
        }



        public TableTemplate TableTemplate
        {
            get { return this.templateDesigner.TableTemplate; }
        }

        Action refreshHandler;
        public Action RefreshHandler
        {
            get { return refreshHandler; }
            set { refreshHandler = value; }
        }


        public void SetupCellTemplate( DesignReportContext reportContext, TableTemplate tableTemplate )
        {
            if( reportContext == null )
                throw new ArgumentNullException( "reportContext" );

            // Stored before any save can be triggered, since SaveTemplate reads ReportContextId on
            // its background thread.
            ReportContextId = reportContext.ReportContextID;
            // Handlers come off the current model before the template is swapped and are attached
            // below to whatever model the designer holds afterwards, so repeated setup calls never
            // leave a handler subscribed twice.
            if( templateDesigner.Model != null )
            {
                templateDesigner.Model.CellDataAdded -= new EventHandler<CellTemplateEventArgs>( this.OnTemplateCellChanged );
                templateDesigner.Model.CellDataRemoved -= new EventHandler<CellTemplateEventArgs>( this.OnTemplateCellChanged );
                templateDesigner.Model.CellDataMoved -= new EventHandler<CellTemplateEventArgs>( this.OnTemplateCellChanged );
                templateDesigner.Model.ModelChanged -= new EventHandler( OnTemplateModelChanged );
            }
            templateDesigner.Edited -= new EventHandler( OnTemplateEdited );

            // A null template falls back to TableTemplateModel.DefaultTableTemplate, so the
            // designer always has a template to edit and save.
            this.templateDesigner.TableTemplate = tableTemplate ?? TableTemplateModel.DefaultTableTemplate;
            templateDesigner.DataLoader = new ReportFieldsCalcMergeDataLoader( reportContext );
            this.templateDesigner.ImagesDataLoader = new ReportImagesDataLoader( reportContext );

            // Built over the designer's template rather than the argument, so it reflects the
            // default when tableTemplate was null.
            this.propertiesModel = new TableTemplatePropertiesModel( templateDesigner.TableTemplate );

            if( templateDesigner.Model != null )
            {
                templateDesigner.Model.CellDataAdded += new EventHandler<CellTemplateEventArgs>( this.OnTemplateCellChanged );
                templateDesigner.Model.CellDataRemoved += new EventHandler<CellTemplateEventArgs>( this.OnTemplateCellChanged );
                templateDesigner.Model.CellDataMoved += new EventHandler<CellTemplateEventArgs>( this.OnTemplateCellChanged );
                templateDesigner.Model.ModelChanged += new EventHandler( OnTemplateModelChanged );
            }
            templateDesigner.Edited += new EventHandler( OnTemplateEdited );
        }

        public IContextProvider GetTemplatePropertiesContext()
        {
            // Removing the handler before adding it keeps a single subscription when this method
            // is called more than once; each call still builds a fresh ReflectionContextProvider.
            propertiesModel.PropertyChanged -= new PropertyChangedEventHandler( OnPropertiesModelChanged );
            templateContextProvider = new ReflectionContextProvider( propertiesModel );
            propertiesModel.PropertyChanged += new PropertyChangedEventHandler( OnPropertiesModelChanged );
            return templateContextProvider;
        }



        private void OnPropertiesModelChanged(Object sender, PropertyChangedEventArgs e)
        {
            // A change to ShowAdvancedProperties does not save; every other property change does.
            if (e.PropertyName != "ShowAdvancedProperties")
                SaveTemplate();
        }

        private void OnTemplateEdited(Object sender, EventArgs e)
        {
            SaveTemplate();
        }

        private void OnTemplateCellChanged( object sender, CellTemplateEventArgs e )
        {
            SaveTemplate();
        }

        private void OnTemplateModelChanged( object sender, EventArgs e )
        {
            SaveTemplate();
        }




        /// <summary>
        /// Every edit, cell change or property change sends the whole template to the service on a
        /// background thread; saves run one at a time and a save superseded by a newer edit is
        /// skipped. The refresh handler is then marshalled back through SilverDispatcher.Send.
        /// </summary>
        private void SaveTemplate()
        {
            // Example: three edits in quick succession get versions 1, 2 and 3; if the threads for
            // 1 and 2 reach the check after saveVersion is already 3, both return and only the
            // third sends the template.
            int version = System.Threading.Interlocked.Increment(ref saveVersion);
            SilverDispatcher.StartSafeThread(new Action(delegate
            {
                lock (saveLock)
                {
                    if (version != saveVersion)
                        return;
                    SilverServices.ReportingService.SetReportCellSummaryTemplate(
                    SilverServices.Context,
                    ReportContextId,
                    templateDesigner.TableTemplate);
                    if (RefreshHandler != null)
                        SilverDispatcher.Send(RefreshHandler);
                }
            }));
        }
    }
}
