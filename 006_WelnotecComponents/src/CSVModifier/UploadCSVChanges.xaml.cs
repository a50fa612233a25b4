/*
 * A child window that lets the user pick one file and turns it into rows of CSV data. The file
 * picker stores the chosen file and enables OK. OK reads the file synchronously, then inside a
 * SilverDispatcher.StartThread delegate it parses the text, first having the Excel service convert
 * non-CSV bytes into CSV text, stores the rows behind CSVData and raises CSVDataLoaded.
 * SubmitClicked is not tied to that delegate, so the rows are only assured once CSVDataLoaded is
 * raised.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.Excel;
using CSVModifier.HelperClass;
using System.Collections.ObjectModel;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using DecisionsFramework.SL;
using CSVModifier;

namespace CSVModifier
{
    public partial class UploadCSVChanges : SilverChildWindow
    {
        private OpenFileDialog dialog;
        private FileInfo fileInfo;
        private ExcelFileType fileType;
        private bool isDataSet;
        
        private ObservableCollection<Items> _csvData;
        public event EventHandler SubmitClicked;
        public event EventHandler CSVDataLoaded;

        
        public UploadCSVChanges()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The upload runs only when SubmitClicked has a subscriber, but either way the dialog
        /// closes with DialogResult true.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {

            if (SubmitClicked != null)
            {
                OKButton.IsEnabled = false;
                UploadTextBlock.Visibility = Visibility.Visible;
                try
                {
                    // The stream is read in full before the delegate is created because the using
                    // block disposes it when the block ends.
                    using (FileStream fs = fileInfo.OpenRead())
                    {
                        string fileType = fileInfo.Extension;
                        byte[] data = null;
                        // The local fileType holds the extension string, while this.fileType is
                        // the field the delegate reads later.
                        this.fileType = HelperClass.DataOperations.GetFileType(fileType);
                        string csvSperated = string.Empty;
                        if (this.fileType == ExcelFileType.CSV)
                        {
                            // For CSV files the text comes from the local import; every
                            // other type is sent as raw bytes to the server converter on the
                            // background thread.
                            csvSperated = DataOperations.ImportExcelFile(fs);
                        }
                        else
                        {
                            data = DataOperations.GetBytes(fs);
                        }
                        // The surrounding try only covers the synchronous part, so an exception
                        // thrown inside this delegate is not caught by it.
                        SilverDispatcher.StartThread(() =>
                        {
                            if (this.fileType == ExcelFileType.CSV)
                            {
                                _csvData = HelperClass.DataOperations.GetData(csvSperated);
                            }
                            else
                            {
                                csvSperated = SilverServices.ExcelServiceClient.ExcelToCsv(SilverServices.Context, data, this.fileType);
                                
                                _csvData = DataOperations.GetData(csvSperated);
                               
                            }
                            // Raised with a null sender and null args, so handlers must take the
                            // rows from CSVData.
                            if (CSVDataLoaded != null)
                                CSVDataLoaded(null, null);
                        });
                    }
                }
                catch (System.Exception ex)
                {
                    SilverErrorPopup.ShowErrorPopup(ex);
                }
                // Runs right after StartThread returns, so the upload text is hidden and
                // SubmitClicked fires without waiting for CSVDataLoaded.
                UploadTextBlock.Visibility = Visibility.Collapsed;
                textBox1.Text = string.Empty;
                SubmitClicked(this, new EventArgs());
            }
            this.DialogResult = true;
        }

        public ObservableCollection<Items> CSVData
        {
            get { return _csvData; }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Only a single file can be chosen; cancelling the picker leaves the previous
            // selection and OK state unchanged.
            dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            if (dialog.ShowDialog() == true)
            {
                fileInfo = dialog.File;
                textBox1.Text = dialog.File.Name;
                OKButton.IsEnabled = true;
            }

        }
    }

    
}
