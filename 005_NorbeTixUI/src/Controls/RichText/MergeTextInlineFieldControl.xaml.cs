/*
 * Dialog that edits a merge field's inline text in a MergeEditor and, on OK, sends the editor's
 * XML to the reporting service for the given report and column context. The data loader is
 * attached on Loaded; OK stores the text, starts the service update, raises OnOkClicked and closes
 * the window.
 */
using System;
using System.Windows;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;

namespace NorbeTix.UI.Controls.RichText
{
    public partial class MergeTextInlineFieldControl : SilverChildWindow
    {

        public event EventHandler OnOkClicked;

        /// <summary>
        /// Reads and writes the embedded editor's XML directly, so a caller can set it before the
        /// window is shown.
        /// </summary>
        public string ContainerText
        {
            get { return this.Editor.rich.XmlText; }
            set { this.Editor.rich.XmlText = value; }
        }

        private IMergeDataLoader dataLoader;
        private string columnContextId;
        private string reportContextId;

        public MergeTextInlineFieldControl( string reportContextId, string columnContextId, IMergeDataLoader dataLoader )
            : base()
        {
            this.InitializeComponent();
            this.dataLoader = dataLoader;
            this.columnContextId = columnContextId;
            this.reportContextId = reportContextId;

            this.Loaded += MergeTextInlineFieldControl_Loaded;

        }

        void MergeTextInlineFieldControl_Loaded( object sender, RoutedEventArgs e )
        {

            this.Editor.DataLoader = this.dataLoader;
            if ( !string.IsNullOrEmpty(ContainerText))
            {
                this.Editor.Text = ContainerText;
            }
        }

        private void OnOkButton_Click( object sender, RoutedEventArgs e )
        {
            this.ContainerText = this.Editor.rich.XmlText;
            string content = this.ContainerText;
            string columnContext = this.columnContextId;
            // The user context, column id and content are read here on the calling thread and
            // captured by the lambda, which runs on the thread that StartThread starts.
            AbstractUserContext ctx = SilverServices.Context;
            SilverDispatcher.StartThread( () =>
            {
               
                SilverServices.ReportingService.UpdateInlineMergeFieldData(ctx, reportContextId, columnContext , content);
            } );
            if ( this.OnOkClicked != null )
                this.OnOkClicked( this, EventArgs.Empty );
            this.Close();
        }
    }
}
