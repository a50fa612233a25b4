/*
 * Hosts a cells template editor next to a live preview for one cells merge session. Initialize
 * hands the session id and template to the editor and registers CellsEditorChanged as its refresh
 * handler, so each refresh raised by the editor both fires DataChanged and rebuilds the preview.
 * The preview never uses real data: it fills every field the template refers to with a bracketed
 * placeholder on a worker thread and assigns the result on the UI thread.
 */
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report.EntityDesign;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Design.Text.Cells;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using Welnotec.Designers.Reports.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.TextMerge.Cells
{
    public partial class CellsBuilderHost : ContentControl, IDisposable
    {
        string sessionId;
        EventHandler innerDataChanged;

        public TableTemplate TableTemplate { get { return cellsEditor.TableTemplate; } }

        public CellsBuilderHost()
        {
            InitializeComponent();
        }

        internal void Initialize(string cellsMergeSessionId, TableTemplate cellsTemplate)
        {
            // Calls from other threads re-dispatch this same method with the same arguments
            // through SilverDispatcher and return, so the setup below only runs on the UI thread.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(Initialize, cellsMergeSessionId, cellsTemplate);
                return;
            }

            sessionId = cellsMergeSessionId;
            //Set the refresh handler
            cellsEditor.RefreshHandler = CellsEditorChanged;

            cellsEditor.SetupCellTemplate(sessionId, cellsTemplate);
            UpdateCellsPreview();
        }

        private void CellsEditorChanged()
        {
            //Raise the event
            InvokeDataChanged(cellsEditor, null);
            //Update the preview
            UpdateCellsPreview();
        }

        /// <summary>
        /// Custom accessors store handlers in innerDataChanged, which InvokeDataChanged calls with
        /// the editor as sender and null arguments.
        /// </summary>
        public event EventHandler DataChanged
        {
            add { innerDataChanged += value; }
            remove { innerDataChanged -= value; }
        }

        void InvokeDataChanged(object sender, EventArgs e)
        {
            if (innerDataChanged != null)
                innerDataChanged(sender, e);
        }

        internal FrameworkElement GetPreviewControl()
        {
            return cellsPreview;
        }

        internal void UpdateCellsPreview()
        {
            // The placeholder result is built off the UI thread, and only the PreviewSource
            // assignment is posted back, because WPF controls must be touched on their own thread.
            SilverDispatcher.StartSafeThread(() =>
            {
                var cellsMergeResult = DoCellsMergePreview();
                SilverDispatcher.BeginInvoke(this, () => { cellsPreview.PreviewSource = cellsMergeResult; });
            });
        }
        private CellsMergeResult DoCellsMergePreview()
        {
            // Each field referenced by the template becomes a DataPair whose output is its name in
            // brackets, so a field named Total previews as "[Total]".
            var data = new List<DataPair>();

            //Get all the data fields the cell merge relies on
            var dataFields = GetDataFields(TableTemplate);

            //Set some place holders
            foreach (var field in dataFields)
                data.Add(new DataPair() { Name = field, OutputValue = string.Format("[{0}]", field) });

            return new CellsMergeResult() { Template = TableTemplate, Data = data.ToArray() };
        }

        private static string[] GetDataFields(TableTemplate template)
        {
            if (template == null) return new string[0];
            // A set keeps each field name once even when several cells or items use it; null Cells
            // or Items lists count as empty, and blank names are skipped. For two text items on
            // Total and an image on Logo, the result holds Total and Logo in no guaranteed order.
            var results = new HashSet<string>();
            foreach (var cell in template.Cells ?? new CellTemplate[0])
            {
                foreach (var item in cell.Items ?? new CellDataTemplate[0])
                {
                    string fieldName = null;
                    if (item is CellFieldTemplate)
                        fieldName = ((CellFieldTemplate)item).FieldName;
                    else if (item is CellImageTemplate)
                        fieldName = ((CellImageTemplate)item).FieldName;

                    if (string.IsNullOrWhiteSpace(fieldName)) continue;
                    results.Add(fieldName);
                }
            }
            return results.ToArray();
        }

        private void OnCheckShowDebugLayoutClick(object sender, RoutedEventArgs e)
        {
            cellsPreview.ShowLayoutDebug = checkShowDebugLayout.IsChecked ?? false;
        }

        internal void RefreshData()
        {
            cellsEditor.ClearCachedData();
        }

        public void Dispose()
        {
            sessionId = null;
        }
    }
}
