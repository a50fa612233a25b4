/*
 * Wraps a table template designer for one cells merge context and persists the template whenever
 * it is edited. SetupCellTemplate installs the template, two data loaders and a properties model,
 * and subscribes the edit handlers. Property edits reach the same save path once
 * GetTemplatePropertiesContext has been called. A save writes the whole template through
 * TextMergeEditService on a worker thread and then invokes RefreshHandler, which a host can use to
 * react to the new state.
 */
using System.Windows;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.RichText;
using System.Windows.Controls;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using Welnotec.Designers.Reports.Controls;
using DecisionsFramework.Design.Properties.Attributes;
using Welnotec.Designers.Reports.Templates;
using DecisionsFramework.SL;
using static NorbeTix.UI.SilverServices;
using NorbeTix.UI;
using DecisionsFramework.Data.DataTypes;
using System;
namespace Welnotec.Designers.TextMerge.Cells
{
    public partial class CellsMergeTemplateConfig : UserControl
    {
        public CellsMergeTemplateConfig()
        {
            InitializeComponent();
        }

        public string CellsMergeContextId { get; set; }

        public TableTemplate TableTemplate { get { return templateDesigner.TableTemplate; } }

        public Action RefreshHandler { get; set; }

        TableTemplatePropertiesModel propertiesModel;
        IContextProvider templateContextProvider;
        private readonly object saveLock = new object();
        private int saveVersion;

        public void SetupCellTemplate(string cellsMergeContextId, TableTemplate tableTemplate)
        {
            //Unhook events if existing
            if (templateDesigner.Model != null)
            {
                // Handlers are removed before the template is replaced, so calling setup again
                // does not leave a second subscription on the same model.
                templateDesigner.Model.CellDataAdded -= OnTemplateCellChanged;
                templateDesigner.Model.CellDataRemoved -= OnTemplateCellChanged;
                templateDesigner.Model.CellDataMoved -= OnTemplateCellChanged;
            }
            templateDesigner.Edited -= OnTemplateEdited;

            CellsMergeContextId = cellsMergeContextId;
            templateDesigner.TableTemplate = tableTemplate ?? new TableTemplate();
            templateDesigner.DataLoader = new CellsMergeDataLoader(cellsMergeContextId);
            // The image loader only offers fields whose native type is FileData or a byte array,
            // matched by full type name.
            templateDesigner.ImagesDataLoader = new CellsMergeDataLoader(cellsMergeContextId) { RestrictTypes = true, AllowedTypes = new[] { typeof(FileData).FullName, typeof(byte[]).FullName } };
            propertiesModel = new TableTemplatePropertiesModel(templateDesigner.TableTemplate);

            //Hook edit events if model supports it
            if (templateDesigner.Model != null)
            {
                templateDesigner.Model.CellDataAdded += OnTemplateCellChanged;
                templateDesigner.Model.CellDataRemoved += OnTemplateCellChanged;
                templateDesigner.Model.CellDataMoved += OnTemplateCellChanged;
            }
            templateDesigner.Edited += OnTemplateEdited;
        }

        public IContextProvider GetTemplatePropertiesContext()
        {
            // Requires SetupCellTemplate to have run, since propertiesModel is null before that.
            // Removing the handler before adding it keeps a single subscription however often this
            // is called, while each call returns a new context provider.
            propertiesModel.PropertyChanged -= OnPropertiesModelChanged;
            templateContextProvider = new ReflectionContextProvider(propertiesModel);
            propertiesModel.PropertyChanged += OnPropertiesModelChanged;
            return templateContextProvider;
        }

        private void OnPropertiesModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to ShowAdvancedProperties are not written to the service; every other
            // property change saves the template.
            if(e.PropertyName != "ShowAdvancedProperties")
                SaveTemplate();
        }

        private void OnTemplateEdited(object sender, EventArgs e)
        {
            SaveTemplate();
        }

        private void OnTemplateCellChanged(object sender, CellTemplateEventArgs e)
        {
            SaveTemplate();
        }

        private void SaveTemplate()
        {
            // Every edit requests a save of the full template on a worker thread; saves run one at a
            // time and a save superseded by a newer edit is skipped. The refresh is then sent to the
            // UI thread so the host updates the preview after the save.
            int version = System.Threading.Interlocked.Increment(ref saveVersion);
            SilverDispatcher.StartSafeThread(() =>
            {
                lock (saveLock)
                {
                    // For edits numbered 1, 2 and 3 in quick succession, a worker holding version
                    // 2 that gets the lock after 3 was issued finds saveVersion at 3 and returns,
                    // leaving the save to worker 3.
                    if (version != saveVersion)
                        return;
                    TextMergeEditService.SetCellsMergeTableTemplate(
                        SilverServices.Context,
                        CellsMergeContextId,
                        templateDesigner.TableTemplate
                        );
                    if (RefreshHandler != null)
                        SilverDispatcher.Send(RefreshHandler);
                }
            }
            );
        }

        /// <summary>
        /// Both casts rely on SetupCellTemplate having installed CellsMergeDataLoader instances as
        /// the designer's two loaders.
        /// </summary>
        internal void ClearCachedData()
        {
            ((CellsMergeDataLoader)templateDesigner.DataLoader).ClearCache();
            ((CellsMergeDataLoader)templateDesigner.ImagesDataLoader).ClearCache();
        }
    }
}
