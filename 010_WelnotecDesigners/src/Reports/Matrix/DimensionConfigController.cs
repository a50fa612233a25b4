namespace Welnotec.Designers.Reports.Matrix
{
    /// <summary>
    /// Keeps one element of a matrix in editing at a time: opening the editor of another element
    /// cancels the edit still open.
    /// </summary>
    internal class DimensionConfigController
    {
        private DimensionConfig currentConfig;

        /// <summary>The element whose editor is open, or null.</summary>
        public DimensionConfig CurrentConfig
        {
            get { return currentConfig; }
        }

        public void ShowEditor(DimensionConfig config)
        {
            if (config == null)
                return;
            DimensionConfig previous = currentConfig;
            currentConfig = config;
            if (previous != null && previous != config && previous.IsEditing)
                previous.Cancel();
            config.Edit();
        }

        internal void EditEnded(DimensionConfig config)
        {
            if (currentConfig == config)
                currentConfig = null;
        }
    }
}
