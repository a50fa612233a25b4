/*
 * Hosts a cells-merge preview in a child window for the merge registration named by its id.
 * Initialize loads the registration once, optionally merges the given data, and then sets up the
 * window on the UI thread. Preview instead gathers inputs and merges against the returned context
 * id. Either merge runs on a background thread and posts its result back to the UI thread, where
 * it becomes the preview control's PreviewSource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Text;
using DecisionsFramework.Design.Text.Cells;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Workers;

namespace Welnotec.Designers.TextMerge.Cells
{
    public partial class CellsPreviewHost : SilverChildWindow, IPersistPopupSize
    {
        /// <summary>
        /// Registration loaded once and reused; its Name goes into the window title, so it must be
        /// loaded before InitializeUI runs.
        /// </summary>
        private ElementRegistration cellsMerge;
        private DataPair[] inputData;
        private string contextId;

        public string CellsMergeId { get; private set; }

        public CellsPreviewHost(string cellsMergeId)
        {
            // A null, empty or whitespace id is rejected before any UI is built.
            if (string.IsNullOrWhiteSpace(cellsMergeId))
                throw new ArgumentNullException("cellsMergeId");

            this.CellsMergeId = cellsMergeId;
            this.InitializeComponent();
        }

        public void Initialize(IBackgroundWorker worker)
        {
            Initialize(worker, null);
        }

        public void Initialize(IBackgroundWorker worker, DataPair[] data)
        {
            worker.ShowMessage("Initializing cells merge preview...");
            // The lookup is skipped when a registration is already cached, so repeated Initialize
            // calls reach the service only once.
            if (this.cellsMerge == null)
            {
                this.cellsMerge = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, this.CellsMergeId);
                if (this.cellsMerge == null)
                    throw new Exception("CellsMerge not found with Id: " + this.CellsMergeId);
            }

            if (data != null)
            {
                worker.ShowMessage("Merging data in cells...");
                PreviewWithData(data);
            }

            // Runs after the merge has been started; InitializeUI moves itself onto the UI thread
            // when needed.
            InitializeUI();
        }

        private void InitializeUI()
        {
            // When called from a worker thread, the method re-enters itself synchronously on the
            // UI thread and returns.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(InitializeUI);
                return;
            }

            this.DefaultWindowSize = new Size(640, 480);
            this.DataContext = this;
            this.WindowTitle = string.Format("Text Merge (Cells): {0}", this.cellsMerge.Name);
        }

        public void Preview()
        {
            try
            {
                TextMergeInputsHelper.GatherInputs("Preview", this.CellsMergeId, OnGatheredInputs);
            }
            catch (Exception ex)
            {
                SilverErrorPopup.ShowException("Cells Preview Error", "Error while starting a new preview session.", ex);
            }
        }

        /// <summary>
        /// Callback from input gathering: an unsuccessful gathering closes the window instead of
        /// showing a preview.
        /// </summary>
        private void OnGatheredInputs(bool succeed, string inputsContextId)
        {
            if (succeed)
                ShowCells(inputsContextId);
            else
                this.Close();
        }

        public void PreviewWithData(DataPair[] input)
        {
            try
            {
                ShowCellsWithData(input);
            }
            catch (Exception ex)
            {
                SilverErrorPopup.ShowException("Cells Preview Error", "Error while starting a new preview session.", ex);
            }
        }

        private void ShowCells(string inputContextId)
        {
            // On the UI thread, the method restarts itself on a new thread with the same argument,
            // so the service call below does not run on the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ShowCells, inputContextId);
                return;
            }

            // The inputs context id is stored in contextId and passed to the editing merge call.
            this.contextId = inputContextId;
            var cellsSummary = SilverServices.TextMergeEditService.DoCellsMergeWithEditingData(SilverServices.Context, this.CellsMergeId, this.contextId);
            // The result is assigned on the UI thread, which makes the preview control rebuild its
            // rows and style.
            SilverDispatcher.BeginInvoke(this, () => { previewer.PreviewSource = cellsSummary; });
        }

        private void ShowCellsWithData(DataPair[] inputs)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ShowCellsWithData, inputs);
                return;
            }

            // Uses the plain merge service with the supplied inputs, rather than the editing
            // context that ShowCells uses.
            var cellsSummary = SilverServices.TextMergeService.DoCellsMerge(SilverServices.Context, this.CellsMergeId, inputs);
            SilverDispatcher.BeginInvoke(this, () => { previewer.PreviewSource = cellsSummary; });
        }

        #region IPersistPopupSize Members
        /// <summary>
        /// Fixed key identifying this window for IPersistPopupSize.
        /// </summary>
        public string WindowId
        {
            get { return "CellsPreview"; }
        }
        #endregion

        private void btnClose_Click(object sender, RoutedEventArgs e) { this.Close(); }
    }

}
