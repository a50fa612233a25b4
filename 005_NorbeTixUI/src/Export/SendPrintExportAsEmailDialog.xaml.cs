/*
 * Specializes the email dialog for an exported print file. The export appears as a fixed
 * attachment, and sending goes through PrintExportServiceClient with the export's folder id.
 * ExportedAttachmentLabel shows the format at once and fills in the file size from a lookup on a
 * separate thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using DecisionsFramework.Design.Page;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer;


namespace NorbeTix.UI.Export
{
    public class SendPrintExportAsEmailDialog : SendEmailDialog
    {
        private string exportFolderId;        
        public SendPrintExportAsEmailDialog(string exportFolderId, PrintExporterType exportType)
        {
            this.exportFolderId = exportFolderId;
            this.panelForcedAttachments.Children.Add(new ExportedAttachmentLabel(this.exportFolderId, exportType));
        }

        /// <summary>
        /// Replaces the base dialog's sending: the mail goes to the service together with the
        /// export folder id, which names the exported file to send.
        /// </summary>
        protected override void SendEmail(SimpleEmail mail)
        {
            PrintExportServiceClient client = new PrintExportServiceClient();
            client.SendExportedFileInEmail(SilverServices.Context, this.exportFolderId, mail);
        }
    }

    public sealed class ExportedAttachmentLabel : ContentControl
    {
        private PrintExporterType exportType;
        private TextBlock label;
        /// <summary>
        /// The exportType field is assigned inside the format call before the size lookup starts,
        /// because LoadAttachmentInfo reads it to rebuild the text.
        /// </summary>
        public ExportedAttachmentLabel(string folderId, PrintExporterType exportType)
        {
            // create UI
            label = new TextBlock();
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(label, "TextBlock");
            this.Content = label;

            // export basic label
            label.Text = string.Format("Exported {0}", this.exportType = exportType);

            // start thread to get exported file size
            SilverDispatcher.StartThread<string>(LoadAttachmentInfo, folderId);
        }

        /// <summary>
        /// Example: for PDF and 2048 bytes the label becomes "Exported PDF (2048 bytes)". On
        /// failure the label keeps its first text and an error popup is shown.
        /// </summary>
        private void LoadAttachmentInfo(string folderId)
        {
            try
            {
                PrintExportServiceClient client = new PrintExportServiceClient();
                long fileSize = client.GetExportedFileSize(SilverServices.Context, folderId);
                SilverDispatcher.Send(delegate
                {
                    // update label
                    this.label.Text = string.Format("Exported {0} ({1} bytes)", this.exportType, fileSize);
                });
            }
            catch (Exception ex)
            {
                // error popup
                SilverErrorPopup.ShowException("Error geting exported file info.", ex.Message, ex);
            }
        }
    }
}
