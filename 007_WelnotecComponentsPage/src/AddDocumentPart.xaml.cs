/*
 * A page part that lets a user pick one local file, give it an optional title and description, and
 * upload it into the page's folder, with an optional list of the folder's existing documents that
 * shows a preview when one is clicked. Three bool dependency properties switch the title,
 * description and existing-document sections on and off; each change reruns the layout and then
 * grows or shrinks RequestedHeight by that section's stored amount. The upload button reads the
 * file into the file field and shows its name in txt_doc. The add button checks txt_doc and the
 * context's folder, sends the file on a background thread, and on success clears the inputs and
 * reloads the list. Service calls run through SilverDispatcher.StartThread, and controls are only
 * touched in the SilverDispatcher.Send callbacks that carry results back to the UI thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.Document;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report;
using Welnotec.Controls.ReportDesigner;
using Welnotec.Controls.Helpers;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.SL;
using NorbeTix.UI;
namespace Welnotec.Components.Page
{
    public partial class AddDocumentPart : SilverPart
    {
        
        /// <summary>
        /// Set by InitializePart; it supplies FolderId and UserContext for listing and adding, so
        /// both need InitializePart to have run first.
        /// </summary>
        PageContext _context;
        /// <summary>
        /// The file read by the upload button; it is kept after a successful add, and only the
        /// cleared txt_doc blocks adding it again until another upload.
        /// </summary>
        FileData file = null;
        /// <summary>
        /// Written on a background thread by ShowExisitingDocument and bound to lnksDoc afterwards
        /// on the UI thread.
        /// </summary>
        DecisionsFramework.ServiceLayer.Services.Document.Document[] docs;
        private static Log log = new Log("AddDocument");
        /// <summary>
        /// Registered under the name "SpecifyTitle" with default false, so the title section starts
        /// hidden.
        /// </summary>
        public static readonly DependencyProperty showTitlesProperty = DependencyProperty.Register(
            "SpecifyTitle",
            typeof(bool),
            typeof(AddDocumentPart),
            new PropertyMetadata(false, OnTitleChanged)
        );

        [WritableValue]
        [PropertyClassification(0, "Specify Title", new string[] { "Document" })]
        public bool SpecifyTitle
        {
            get
            {
                return (bool)GetValue(showTitlesProperty);
            }
            set
            {
                this.SetValue(showTitlesProperty, value);
                OnPropertyChanged("SpecifyTitle");
            }
        }

        private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            
            AddDocumentPart AddDocumentPart = d as AddDocumentPart;
            
            // The layout must run first so txtTitleHeight already holds the amount for the new
            // state: turning the title on stores 30, then 30 is added to RequestedHeight.
            AddDocumentPart.InitializePartLayout();
            AddDocumentPart.txtTitleHeightChange();
            
        }

        public static readonly DependencyProperty showDescriptionProperty = DependencyProperty.Register(
           "SpecifyDescription",
           typeof(bool),
           typeof(AddDocumentPart),
            new PropertyMetadata(false, OnDescriptionChanged)
       );

        [WritableValue]
        [PropertyClassification(1, "Specify Description", new string[] { "Document" })]
        public bool SpecifyDescription
        {
            get
            {
                return (bool)GetValue(showDescriptionProperty);
            }
            set
            {
                this.SetValue(showDescriptionProperty, value);
                OnPropertyChanged("SpecifyDescription");
            }
        }

        private static void OnDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AddDocumentPart AddDocumentPart = d as AddDocumentPart;
            AddDocumentPart.InitializePartLayout();
            
            // Showing stores 120 and adds it; hiding leaves txtDescriptionHeight at 120, because
            // the layout stores nothing for the hidden case, and takes the same 120 back off.
            AddDocumentPart.txtDescriptionHeightChange();
        }

        public static readonly DependencyProperty showExistingDocumentsProperty = DependencyProperty.Register(
          "ExistingDocuments",
          typeof(bool),
          typeof(AddDocumentPart),
           new PropertyMetadata(false, OnExistingDocumentsChanged)
      );

        [WritableValue]
        [PropertyClassification(2, "Existing Documents", new string[] { "Document" })]
        public bool ExistingDocuments
        {
            get
            {
                return (bool)GetValue(showExistingDocumentsProperty);
            }
            set
            {
                this.SetValue(showExistingDocumentsProperty, value);
                OnPropertyChanged("ExistingDocuments");
            }
        }

        private static void OnExistingDocumentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AddDocumentPart AddDocumentPart = d as AddDocumentPart;
            AddDocumentPart.InitializePartLayout();
           
            // Showing stores 50 and adds it; hiding takes off lnksDoc.ActualHeight as the layout
            // read it.
            AddDocumentPart.txtExistingDocHeightChange();
        }

        /// <summary>
        /// Per-section amounts written by InitializePartLayout and read by the height-change
        /// methods; all three start at 0.
        /// </summary>
        double txtDescriptionHeight = new double(); 
        double txtTitleHeight = new double();
        double txtExistingDocHeight = new double();

        /// <summary>
        /// Adds or subtracts without checking the previous state, so it must run once per real
        /// change of the flag, as the dependency-property callback does.
        /// </summary>
        public void txtDescriptionHeightChange() 
        {
            if (this.SpecifyDescription) 
            {
                this.RequestedHeight = RequestedHeight + txtDescriptionHeight;
            }
            
            else
            {
                this.RequestedHeight = RequestedHeight - txtDescriptionHeight;
            }

        }

        /// <summary>
        /// Hidden to shown adds 30; shown to hidden subtracts whatever txt_Name.ActualHeight was
        /// when the layout last ran.
        /// </summary>
        public void txtTitleHeightChange()
        {
            if (this.SpecifyTitle)
            {
                this.RequestedHeight = RequestedHeight + txtTitleHeight;
            }
            else
            {
                this.RequestedHeight = RequestedHeight - txtTitleHeight;
            }

        } 
        public void txtExistingDocHeightChange()
        {
            if (this.ExistingDocuments)
            {
                this.RequestedHeight = RequestedHeight + txtExistingDocHeight;
            }
            else
            {
                this.RequestedHeight = RequestedHeight - txtExistingDocHeight;
            }

        }
        /// <summary>
        /// One preview layer is reused for every clicked document; OnlnksDocMouseUp fills and shows
        /// it, and closes it when nothing is selected.
        /// </summary>
        ReportPreviewToolTipLayer previewLayer = new ReportPreviewToolTipLayer();

        public AddDocumentPart()
	    {
		    InitializeComponent();
		    this.Title = this.ComponentName = "Add Document";
        }

        public override void InitializePart(PageContext context)
        {
            base.InitializePart(context);
            _context = context;
            // Only runtime and preview build the sections and fetch documents; in design and any
            // other state the content just stops taking clicks.
            switch (this.EnvironmentState)
            {              
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Runtime:
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Preview:
                    InitializePartLayout();
                    break;
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Design:
                default:
                    LayoutRoot.IsHitTestVisible = false;
                    break;
            }
        }
        /// <summary>
        /// Also called by every property callback, in any environment state, so toggling a flag in
        /// the designer updates visibility and can start a document fetch.
        /// </summary>
        private void InitializePartLayout()
        {
            this.Title = this.ComponentName;
            if (this.ExistingDocuments)
            {   
                VisibilityHelper.SetVisible(lnksDoc, true);
                ShowExisitingDocument();

                // The third argument, true, makes the handler run even after the ListBox has
                // marked the mouse-up as handled while selecting.
                lnksDoc.AddHandler(ListBox.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnlnksDocMouseUp), true);
                txtExistingDocHeight = 50;
                
            }
            else
            {
                VisibilityHelper.SetVisible(lnksDoc, false);
                // Read after hiding; OnExistingDocumentsChanged then subtracts this amount.
                txtExistingDocHeight = lnksDoc.ActualHeight;
            }
            
            if (this.SpecifyTitle)
            {
                VisibilityHelper.SetVisible(lbl_Name, true);
                VisibilityHelper.SetVisible(txt_Name, true);
                txtTitleHeight = 30.0;
            }
            else
            {
                VisibilityHelper.SetVisible(lbl_Name, false);
                VisibilityHelper.SetVisible(txt_Name, false);
                // Read after hiding; txtTitleHeightChange then subtracts this amount.
                txtTitleHeight = txt_Name.ActualHeight;
            }
                
            if (this.SpecifyDescription)
            {
                VisibilityHelper.SetVisible(this.lbl_Desc, true);
                VisibilityHelper.SetVisible(this.rtxtDescription, true);
                txtDescriptionHeight = 120.0;
            }
            else
            {
                // No height is stored here, so txtDescriptionHeight keeps its last value: 0 if the
                // description was never shown, otherwise 120.
                VisibilityHelper.SetVisible(this.lbl_Desc, false);
                VisibilityHelper.SetVisible(this.rtxtDescription, false);
            }

         }

        public void ShowExisitingDocument()
        {
            // An empty string gives the list no items; without a context it stays empty.
            lnksDoc.ItemsSource = "";
            if (_context != null)
            {
                // The service call runs off the UI thread, and Send brings the binding back to the
                // dispatcher thread.
                DecisionsFramework.SL.SilverDispatcher.StartThread(delegate
                {
                    docs = NorbeTix.UI.SilverServices.DocumentService.GetDocumentsByFolderId(NorbeTix.UI.SilverServices.Context, _context.FolderId);
                    SilverDispatcher.Send(() => BindDocuments());  
                });
            }
        }

        private void BindDocuments()
        {
            lnksDoc.ItemsSource = docs;
        }

        ReportDataGridPreview previewControl;

        void OnlnksDocMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Null when nothing is selected, which closes any open preview and stops.
            var d = lnksDoc.SelectedItem as DecisionsFramework.ServiceLayer.Services.Document.Document;
            if (d == null)
            {
                if (previewLayer != null)
                {

                    previewLayer.Close();
                }
                return;
            }
            ListBoxItem link = (ListBoxItem)lnksDoc.ItemContainerGenerator.ContainerFromItem(d);
            GlobalPoint p = (GlobalPoint)e;
            // Only a release inside the selected item's container opens a preview; a release
            // elsewhere in the list, with an earlier selection, does nothing.
            if (p.IsInside(link))
            {
                Rect r = new GlobalRectangle(link)
                {
                    Clip = new GlobalRectangle(lnksDoc)// this solves the (ugly) scrolling attempt of the tooltip
                }.GetRect(this);

                // The preview gets one action row for this document, identified by its DocumentID
                // and the full type name of Document.
                EntityReportAction action = new DecisionsFramework.Design.Report.EntityReportAction();
                action.EntityID = d.DocumentID;
                action.EntityTypeName = typeof(DecisionsFramework.ServiceLayer.Services.Document.Document).FullName;

                previewControl = previewLayer.PreviewControl;
                previewControl.Width = r.Width;
                previewControl.ShowActions = true;
                previewControl.SetReportRow(
                     new DecisionsFramework.Design.Report.Service.Comunication.ReportRow()
                     {
                         EntityActions = new DecisionsFramework.Design.Report.EntityReportAction[] { action }
                     }
                     , null);

                if (previewLayer != null)
                {
                    previewLayer.Show(link);
                }
            }
            
        }

        public void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            log.LogDebug("Attaching document");
            try
            {
                // Exactly one file, with any extension; cancelling keeps a file picked earlier and
                // warns only when no file was picked before.
                OpenFileDialog OpenDialog = new OpenFileDialog();
                OpenDialog.Filter = "All Files|*.*";
                OpenDialog.Multiselect = false;
                if ((OpenDialog.ShowDialog() == true))
                {

                    txt_doc.Text = OpenDialog.File.Name;
                    FileInfo fileInfo = OpenDialog.File;
                    // The whole file is read into memory here; a read failure reaches the catch
                    // below and is only logged, with no message shown.
                    byte[] fileBytes = FileToByteArray(fileInfo);
                    file = new FileData();
                    file.Contents = fileBytes;
                    file.FileName = fileInfo.Name;
                    lbl_Message.Visibility = Visibility.Collapsed;
                    
                }
                else
                {
                    if (txt_doc.Text == "")
                    {
                        lbl_Message.Visibility = Visibility.Visible;
                        lbl_Message.Text = "No file selected";
                    }
                   
                }

            }
            catch (Exception ex)
            {
                log.LogError(ex);
            }
            
        }

        byte[] FileToByteArray(FileInfo file)
        {
            // Allocates an array of the file's full length and fills it with one Read; a file too
            // large for a single array throws, and btnUpload_Click's catch logs it.
            long numBytes = file.Length;
            byte[] fileData = new byte[numBytes];
            FileStream fs = file.OpenRead();
            fs.Read(fileData, 0, Convert.ToInt32(numBytes));
            return fileData;
        }


        /// <summary>
        /// Checks run in order: no file (message only), missing folder (message, then stops), then title. The
        /// upload starts only when a folder and a file name are both present.
        /// </summary>
        public void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // There is no return here, so the folder check still runs, and its message replaces
            // this one when the folder is missing too.
            if (txt_doc.Text == "")
            {
                lbl_Message.Visibility = Visibility.Visible;
                lbl_Message.Text = "No file selected";
            }
            if (this._context.FolderId == null)
            {
                log.LogError("Folder id is null");
                lbl_Message.Visibility = Visibility.Visible;
                lbl_Message.Text = "Folder id has not been provided";
                return;
            }  
            // Past the return the folder is known to be set, so this test depends only on txt_doc.
            if  (this._context.FolderId != null && txt_doc.Text != "")
            {
                lbl_Message.Visibility = Visibility.Collapsed;
                
                String title;
                // Without a title field the stored file's name is used; a picked report.pdf is
                // titled report.pdf.
                if (!SpecifyTitle)
                {
                    title = file.FileName;
                }
                else
                {
                    title = txt_Name.Text;
                }
                TitleDescriptionAndFile data = new TitleDescriptionAndFile();
                data.Title = title;
                data.Description = rtxtDescription.XmlText;
                data.File = this.file;
                // With SpecifyTitle on, an empty txt_Name stops here with a prompt, and nothing is
                // sent.
                if (string.IsNullOrEmpty(title))
                {
                    lbl_Message.Text = "Enter document title";
                    lbl_Message.Visibility = Visibility.Visible;
                }
                else if (string.IsNullOrEmpty(txt_doc.Text))
                {
                    lbl_Message.Visibility = Visibility.Visible;
                    lbl_Message.Text = "Attach the document";
                }
                else
                {
                    // The upload runs off the UI thread; both success and failure go back through
                    // Send before lbl_Message is touched.
                    DecisionsFramework.SL.SilverDispatcher.StartThread(delegate
                    {
                        try
                        {
                            NorbeTix.UI.SilverServices.DocumentService.AddDocument(this._context.UserContext, this._context.FolderId, data);
                            SilverDispatcher.Send(() => Bind());
                        }
                        catch (Exception ex)
                        {
                            log.LogError(ex);
                            SilverDispatcher.Send(() =>
                            {
                                lbl_Message.Text = "Document could not be added";
                                lbl_Message.Visibility = Visibility.Visible;
                            });
                        }
                    });
                }
                   

            }
        }
        /// <summary>
        /// Runs on the UI thread after a successful add: shows the message for 3000 ms, clears all
        /// three inputs and reloads the existing-document list.
        /// </summary>
        private void Bind()
        {
           
            lbl_Message.Text = "Document added successfully";
            lbl_Message.Visibility = Visibility.Visible;
            SetTimeout(3000);
            
            this.txt_Name.Text = "";
            this.rtxtDescription.XmlText = "";
            this.txt_doc.Text = "";
            ShowExisitingDocument();
        }
        private void SetTimeout(int milliseconds)
        {
            // A new timer per call; it ticks on the dispatcher thread, so _onTimeout can set the
            // label directly.
            DispatcherTimer t = new DispatcherTimer();
            t.Interval = new TimeSpan(0, 0, 0, 0, milliseconds);

            t.Tick += new EventHandler(_onTimeout);

            t.Start();
        }
        private void _onTimeout(object sender, EventArgs arg)
        {
            lbl_Message.Visibility = Visibility.Collapsed;
            DispatcherTimer t = (DispatcherTimer)sender;
            t.Stop();
            // Stopping and unhooking make each timer fire only once; the removal matches the
            // earlier subscription because delegates with the same target and method compare
            // equal.
            t.Tick -= new EventHandler(_onTimeout);
        }
    }
}
