/*
 * Shows a merged preview of one text merge in a child window and lets the user save it as PDF,
 * HTML or DOC. Initialize loads the registration and its preview options, which decide whether the
 * plain text view, the HTML view, the tab header and the toolbar appear. A preview is produced in
 * one of two ways. Preview gathers inputs through TextMergeInputsHelper and merges against the
 * returned editing context id, while PreviewWithData merges a supplied DataPair array directly.
 * Export uses inputData when it is set and falls back to contextId otherwise. Service calls run on
 * background threads, and control updates are sent back to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Workers;
using DecisionsFramework;
using DecisionsFramework.Design.Text;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using Welnotec.Core.Helpers;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Dialogs;
using Welnotec.Controls;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Designers.Text {
    public partial class TextPreviewHost : SilverChildWindow, IPersistPopupSize {
        /// <summary>
        /// Loaded once by Initialize. Later calls reuse it and also skip reloading the preview
        /// options.
        /// </summary>
        private ElementRegistration textMerge;
        /// <summary>
        /// Drives the Show* properties: TextOnly, HTMLOnly or Both.
        /// </summary>
        private TextMergePreviewOptions previewOptions;
        public string TextId { get; private set; }
        /// <summary>
        /// Set only by the direct-data path. When it is non-null, Export merges these values
        /// instead of using contextId.
        /// </summary>
        private DataPair[] inputData;
        /// <summary>
        /// Editing context id from the input-gathering path. Export uses it only when inputData is
        /// null.
        /// </summary>
        private string contextId;
        private bool showToolBar;

        public TextPreviewHost ( string textId, bool showToolBar = true ) {
            // A null, empty or whitespace id is rejected before the markup is loaded.
            if (string.IsNullOrWhiteSpace(textId))
                throw new ArgumentNullException("textId");
            this.TextId = textId;
            this.showToolBar = showToolBar;
            InitializeComponent ();
        }

        public void Initialize(IBackgroundWorker worker) {
            Initialize(worker, null);
        }

        /// <summary>
        /// Throws when the registration cannot be found. When data is given, it is merged at once.
        /// UI setup is left to InitializeUI, which moves itself onto the UI thread.
        /// </summary>
        public void Initialize ( IBackgroundWorker worker, DataPair[] data ) {
            worker.ShowMessage("Initializing text merge preview...");
            if ( this.textMerge == null ) {
                this.textMerge = SilverServices.ConfigSerivce.GetByID ( SilverServices.Context, TextId );
                if ( this.textMerge == null )
                    throw new Exception ( "TextMerge not found with Id: " + TextId );
                previewOptions = SilverServices.TextMergeService.GetTextMergePreviewOptions ( SilverServices.Context, TextId );
            }

            // Without data the window stays empty until Preview is called, which TextMergeDesigner
            // does after showing it.
            if ( data != null ) {
                worker.ShowMessage ( "Merging data..." );
                PreviewWithData ( data );
            }

            this.InitializeUI ();            
        }

        private void InitializeUI () {
            if ( !SilverDispatcher.IsOnUIThread ) {
                SilverDispatcher.Send ( this.InitializeUI );
            } else {
                // Sets a default size of 640 by 480 and makes the window its own DataContext.
                this.DefaultWindowSize = new Size ( 640, 480 );
                this.DataContext = this;
                this.WindowTitle = string.Format ( "Text Merge: {0}", this.textMerge.Name );
                // The save toolbar collapses when toolbars were turned off or when the options
                // exclude HTML.
                if (!this.ShowToolBar)
                    this.saveToolbar.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// True only when the constructor allowed a toolbar and HTML is part of the options. For
        /// example, TextOnly hides the toolbar even when showToolBar is true.
        /// </summary>
        public bool ShowToolBar {
            get {
                return this.showToolBar && this.ShowHTMLView;
            }
        }

        /// <summary>
        /// The tab header is shown only for Both, the one option where both views exist.
        /// </summary>
        public bool ShowTabHeader {
            get {
                return previewOptions == TextMergePreviewOptions.Both;
            }
        }

        public bool ShowHTMLView {
            get {
                return previewOptions == TextMergePreviewOptions.HTMLOnly || previewOptions == TextMergePreviewOptions.Both;
            }
        }


        public bool ShowPlainTextView {
            get {
                return previewOptions == TextMergePreviewOptions.TextOnly || previewOptions == TextMergePreviewOptions.Both;
            }
        }

        /// <summary>
        /// Gathers inputs under the label "Preview". On success the merge runs against the returned
        /// context id; otherwise the window closes. Only exceptions thrown while starting the
        /// gathering are caught here.
        /// </summary>
        public void Preview() {
            try {
                GatherTextInputsDone doneHandler;
                doneHandler = (succeed, contextId) => {
                    if ( succeed )
                        this.ShowText ( contextId );
                    else
                        this.Close ();
                };
                TextMergeInputsHelper.GatherInputs ( "Preview", this.TextId, doneHandler );                   
            } catch (Exception ex) {
                SilverErrorPopup.ShowException("Text Preview Error", "Error while starting a new preview session.", ex);
            }
        }

        public void PreviewWithData(DataPair[] input)
        {
            try
            {
                this.ShowTextWithData(input);                
            }
            catch (Exception ex)
            {
                SilverErrorPopup.ShowException("Text Preview Error", "Error while starting a new preview session.", ex);
            }
        }

        /// <summary>
        /// On the UI thread it restarts itself on a new thread. Off the UI thread it records the
        /// context id and fetches plain text and HTML only for the views the options enable,
        /// sending each result to its control. An empty HTML result leaves the HTML view's
        /// visibility unchanged.
        /// </summary>
        private void ShowText(string contextId) {
            if ( SilverDispatcher.IsOnUIThread ) {
                SilverDispatcher.StartThread ( ShowText, contextId );
            } else {
                this.contextId = contextId;
                if ( ShowPlainTextView ) {
                    string text = SilverServices.TextMergeEditService.DoTextMergeWithEditingData ( SilverServices.Context, TextId, contextId );
                    // show text
                    SilverDispatcher.SafeSend ( () => textView.Text = text );
                }
                
                if ( ShowHTMLView ) {
                    string html = SilverServices.TextMergeEditService.DoHtmlMergeWithEditingData ( SilverServices.Context, TextId, contextId );
                    // show text
                    SilverDispatcher.SafeSend ( () => {
                        if ( !string.IsNullOrEmpty ( html ) ) {
                            this.htmlView.XmlText = html;
                            this.htmlView.Visibility = Visibility.Visible;
                        }
                    } );
                }
            }
        }

        /// <summary>
        /// Unlike ShowText, this merges both text and HTML whatever the preview options say. It
        /// also stores the inputs for later exports.
        /// </summary>
        private void ShowTextWithData(DataPair[] inputs)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ShowTextWithData, inputs);
            }
            else
            {
                string text = SilverServices.TextMergeService.DoTextMerge(SilverServices.Context, TextId, inputs);
                string html = SilverServices.TextMergeService.DoHTMLMerge(SilverServices.Context, TextId, inputs);
                inputData = inputs;
                // show text
                SilverDispatcher.SafeSend(() => textView.Text = text);
                
                SilverDispatcher.SafeSend(() =>
                {
                    if (!string.IsNullOrEmpty(html))
                    {
                        this.htmlView.XmlText = html;
                        this.htmlView.Visibility = Visibility.Visible;

                    }
                });
            }
        }

        /// <summary>
        /// Runs the merge again for the chosen format. PDF and DOC come back from the service as
        /// bytes. HTML comes back as a string, which is encoded as UTF-8 with the encoding's byte
        /// order mark in front. Any other value returns null.
        /// </summary>
        private byte[] Export ( TextMergeExportTo exportTo ) {
            byte[] file = null;
            switch ( exportTo ) {
                case TextMergeExportTo.PDF:
                    file = inputData != null ?
                        SilverServices.TextMergeService.DoPDFMerge ( SilverServices.Context, TextId, inputData ) :
                        SilverServices.TextMergeEditService.DoPDFMergeWithEditingData ( SilverServices.Context, TextId, contextId );
                    break;
                case TextMergeExportTo.HTML:
                    string html = inputData != null ?
                        SilverServices.TextMergeService.DoHTMLMerge ( SilverServices.Context, TextId, inputData ) :
                        SilverServices.TextMergeEditService.DoHtmlMergeWithEditingData ( SilverServices.Context, TextId, contextId );
                    file = System.Text.Encoding.UTF8.GetPreamble ().Concat ( System.Text.Encoding.UTF8.GetBytes ( html ) ).ToArray ();
                    break;
                case TextMergeExportTo.DOC:
                    file = inputData != null ?
                        SilverServices.TextMergeService.DoDOCMerge ( SilverServices.Context, TextId, inputData ) :
                        SilverServices.TextMergeEditService.DoDOCMergeWithEditingData ( SilverServices.Context, TextId, contextId );
                    break;
            }

            return file;
        }

        /// <summary>
        /// The save dialog opens on the calling thread. The export then runs asynchronously, and
        /// the file is written on the UI thread through the dialog's stream. A null export or a
        /// write failure is shown in an error popup.
        /// </summary>
        private void SaveToFile ( TextMergeExportTo exportTo ) {
            var dialog = new System.Windows.Controls.SaveFileDialog {
                DefaultFileName = StringUtils.StripInvalidCharactersFromLanguageName(textMerge.Name)
            };
            switch ( exportTo ) {
                case TextMergeExportTo.PDF:
                    dialog.Filter = "PDF Files (.pdf)|*.pdf|All Files (*.*)|*.*";
                    break;
                case TextMergeExportTo.HTML:
                    dialog.Filter = "HTML Files (.html)|*.html|All Files (*.*)|*.*";
                    break;
                case TextMergeExportTo.DOC:
                    dialog.Filter = "Doc Files (.doc)|*.doc|All Files (*.*)|*.*";
                    break;
                default:
                    dialog.Filter = "All Files (*.*)|*.*";
                    break;
            }
            bool? result = ShowSaveFileDialog(dialog);
            // Only a true result goes on to export. False or null does nothing.
            if (result.GetValueOrDefault() && result.HasValue) {
                SilverInvoker.SafeExecuteAsync(()=>{
                    var file = this.Export(exportTo);
                    SilverDispatcher.Send(() => SilverInvoker.SafeExecute(() => {
                        try {
                            if (file == null)
                                throw new Exception("File to export is undefined");
                            using (var s = dialog.OpenFile()) {
                                s.Write(file, 0, file.Length);
                            }
                            MessageDialog.Show("File saved!");
                        } catch (Exception ex) {
                            NorbeTix.UI.Controls.SilverErrorPopup.ShowErrorPopup(ex);
                        }
                    }));
                });
            }
        }

        /// <summary>
        /// If ShowDialog throws a SecurityException, the dialog is tried again through a
        /// confirmation dialog whose action opens it. The result of whichever attempt ran is
        /// returned, or null if neither produced one.
        /// </summary>
        private bool? ShowSaveFileDialog(System.Windows.Controls.SaveFileDialog dialog)
        {
            bool isSecure = false;
            bool? res = null;
            try
            {
                res = dialog.ShowDialog();
            }
            catch (System.Security.SecurityException)
            {
                isSecure = true;
            }
            if (isSecure)
            {
                ConfirmActionDialog secureDialog = new ConfirmActionDialog();
                secureDialog.Message = "Download File";
                res = secureDialog.Show(dialog.ShowDialog);
            }
            return res;
        }

        private void btnSaveAsHTML_Click(object sender, RoutedEventArgs e) {
            this.SaveToFile(TextMergeExportTo.HTML);
        }

        private void btnSaveAsDoc_Click(object sender, RoutedEventArgs e) {
            this.SaveToFile(TextMergeExportTo.DOC);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void btnSaveAsPDF_Click(object sender, RoutedEventArgs e) {
            this.SaveToFile(TextMergeExportTo.PDF);
        }

        /// <summary>
        /// Window id reported through IPersistPopupSize. The designer reports "TextDesigner"
        /// instead.
        /// </summary>
        public string WindowId {
            get { return "TextPreview"; }
        }
    }
}
