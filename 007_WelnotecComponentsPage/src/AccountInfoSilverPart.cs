#pragma warning disable 1591

namespace Welnotec.Components.Page {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.LocalServices;
    using static NorbeTix.UI.SilverServices;
    using DecisionsFramework;
    using DecisionsFramework.ServiceLayer.Services.ContextData;
    using DecisionsFramework.ServiceLayer.Services.Folder;
    using DecisionsFramework.SL;
    using NorbeTix.UI.Forms;
    
    
    public class AccountInfoSilverPart : SilverPart, IValidationSource {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.TextBox tbFirstName;
        
        internal System.Windows.Controls.TextBox tbMiddleInitial;
        
        internal System.Windows.Controls.TextBox tbLastName;
        
        internal System.Windows.Controls.TextBox tbAddress1;
        
        internal System.Windows.Controls.TextBox tbAddress2;
        
        internal System.Windows.Controls.TextBox tbCity;
        
        internal System.Windows.Controls.TextBox tbState;
        
        internal System.Windows.Controls.TextBox tbCountry;
        
        internal System.Windows.Controls.TextBox tbPostalCode;
        
        internal System.Windows.Controls.TextBox tbEmailAddress;
        
        internal System.Windows.Controls.TextBlock textBlockError;
        
        internal System.Windows.Controls.TextBox tbTwitterID;
        
        internal System.Windows.Controls.Button btnSave;
        
        internal SilverSpinner saveSpinnerBack;
        
        private bool _contentLoaded;

        /// <summary>
        /// AccountInfoSilverPart Constructor
        /// </summary>
        public AccountInfoSilverPart() {
            this.InitializeComponent();
            // The layout has no x:Class, so its handlers are hooked up here.
            foreach (TextBox tb in new[] { tbFirstName, tbMiddleInitial, tbLastName, tbAddress1, tbAddress2, tbCity, tbState, tbCountry, tbPostalCode, tbTwitterID })
                tb.LostFocus += this.textBox_LostFocus;
            tbEmailAddress.LostFocus += this.tbEmailAddress_LostFocus;
            tbEmailAddress.TextChanged += this.tbEmailAddress_TextChanged;
            btnSave.Click += this.btnSave_Click;
        }
        

        public override void InitializePart(PageContext context) {
            base.InitializePart(context);
            switch (this.EnvironmentState)
            {
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Runtime:
                    
                    InitializePartLayout();
                    break;
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Preview:
                    InitializePartLayout();
                    break;
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Design:
                default:
                    LayoutRoot.IsHitTestVisible = false;
                    break;
            }
        }

        private void InitializePartLayout()
        {
            SilverDispatcher.StartThread(delegate { 
                List<DataPair> list = new List<DataPair>();
                list.Add(FolderDataHelper.GetDataElement(Context.FolderId, "FirstName"));
                list.Add(FolderDataHelper.GetDataElement(Context.FolderId, "MiddleInitial"));
                list.Add(FolderDataHelper.GetDataElement(Context.FolderId, "LastName"));
                list.Add(FolderDataHelper.GetDataElement(Context.FolderId, "AddressLine1"));
                list.Add(FolderDataHelper.GetDataElement(Context.FolderId, "AddressLine2"));
                list.Add(FolderDataHelper.GetDataElement(Context.FolderId, "City"));
                list.Add(FolderDataHelper.GetDataElement(Context.FolderId, "State"));
                list.Add(FolderDataHelper.GetDataElement(Context.FolderId, "Country"));
                list.Add(FolderDataHelper.GetDataElement(Context.FolderId, "PostalCode"));
                list.Add(FolderDataHelper.GetDataElement(Context.FolderId, "EmailAddress"));
                list.Add(FolderDataHelper.GetDataElement(Context.FolderId, "TwitterID"));

                SilverDispatcher.Send(() => this.UpdateTextbox(list.ToArray()));
            });
        }

	    
	    private void UpdateTextbox(DataPair[] dataPairs)
	    {
            foreach (DataPair dataPair in dataPairs ?? new DataPair[]{})
            {
                switch (dataPair.Name)
                {
                    case "FirstName":
                        tbFirstName.Text = (dataPair.OutputValue != null)
                                               ? dataPair.OutputValue.ToString()
                                               : string.Empty;
                        break;
                    case "MiddleInitial":
                        tbMiddleInitial.Text = (dataPair.OutputValue != null)
                                                   ? dataPair.OutputValue.ToString()
                                                   : string.Empty;
                        break;
                    case "LastName":
                        tbLastName.Text = (dataPair.OutputValue != null)
                                              ? dataPair.OutputValue.ToString()
                                              : string.Empty;
                        break;
                    case "AddressLine1":
                        tbAddress1.Text = (dataPair.OutputValue != null)
                                              ? dataPair.OutputValue.ToString()
                                              : string.Empty;
                        break;
                    case "AddressLine2":
                        tbAddress2.Text = (dataPair.OutputValue != null)
                                              ? dataPair.OutputValue.ToString()
                                              : string.Empty;
                        break;
                    case "City":
                        tbCity.Text = (dataPair.OutputValue != null)
                                          ? dataPair.OutputValue.ToString()
                                          : string.Empty;
                        break;
                    case "State":
                        tbState.Text = (dataPair.OutputValue != null)
                                           ? dataPair.OutputValue.ToString()
                                           : string.Empty;
                        break;
                    case "Country":
                        tbCountry.Text = (dataPair.OutputValue != null)
                                             ? dataPair.OutputValue.ToString()
                                             : string.Empty;
                        break;
                    case "PostalCode":
                        tbPostalCode.Text = (dataPair.OutputValue != null)
                                                ? dataPair.OutputValue.ToString()
                                                : string.Empty;
                        break;
                    case "EmailAddress":
                        tbEmailAddress.Text = (dataPair.OutputValue != null)
                                                  ? dataPair.OutputValue.ToString()
                                                  : string.Empty;
                        break;
                    case "TwitterID":
                        tbTwitterID.Text = (dataPair.OutputValue != null)
                                               ? dataPair.OutputValue.ToString()
                                               : string.Empty;
                        break;
                }
            }
           
	    }

        public void SetDataValue(string dataName, object value)
        {
            if (!string.IsNullOrEmpty(dataName))
            {
                DataPair data = new DataPair
                {
                    Name = dataName,
                    OutputValue = value
                };

                SilverDispatcher.StartThread<string, DataPair>(new Action<string, DataPair>(FolderDataHelper.SaveDataElement), Context.FolderId, data);
            }
        }

       

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null && tb.Tag != null)
            {
                if (!string.IsNullOrEmpty(tb.Text))
                    SetDataValue(tb.Tag.ToString(), tb.Text);
                else
                {

                    SetDataValue(tb.Tag.ToString(), null);
                }

            }
            CheckValidation();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            btnSave.Visibility = Visibility.Collapsed;
            saveSpinnerBack.Visibility = Visibility.Visible;
            saveSpinnerBack.IsSpinning = true;

            SilverDispatcher.StartThread(delegate {
                try
                {
                    FolderService.CommitAdditionalFolderData(Context.UserContext, Context.FolderId, FolderDataHelper.GetChangedData(Context.FolderId));
                    FolderDataHelper.RefreshData(Context.FolderId);
                    
                }
                catch (Exception ex)
                {
                    SilverDispatcher.Send(delegate { 
                        textBlockError.Visibility = Visibility.Visible;
                        textBlockError.Text = ex.Message.Replace("[BusinessRule]", string.Empty).Replace("[SecurityException]", string.Empty);
                        btnSave.IsEnabled = false;
                    });
                }
                
                SilverDispatcher.Send(delegate
                {
                    btnSave.IsEnabled = false;
                    btnSave.Visibility = Visibility.Visible;
                    saveSpinnerBack.IsSpinning = false;
                    saveSpinnerBack.Visibility = Visibility.Collapsed;
                });

            });
        }

        private void tbEmailAddress_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckValidation();

            TextBox tb = sender as TextBox;
            if (tb != null && !string.IsNullOrEmpty(tb.Text) && tb.Tag != null  && textBlockError.Visibility == Visibility.Collapsed && btnSave.IsEnabled)
            {
                SetDataValue(tb.Tag.ToString(), tb.Text);
            }
        }

        private void CheckValidation()
        {
            string emailValidation = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";
            if (string.IsNullOrEmpty(tbEmailAddress.Text))
            {
                textBlockError.Visibility = Visibility.Visible;
                textBlockError.SetTranslationKey("Email Address can not be null");
                btnSave.IsEnabled = false;
            }
            else if (!System.Text.RegularExpressions.Regex.IsMatch(tbEmailAddress.Text, emailValidation))
            {
                textBlockError.Visibility = Visibility.Visible;
                textBlockError.SetTranslationKey("Email Address is not valid!");
                btnSave.IsEnabled = false;
            }
            else
            {
                textBlockError.Visibility = Visibility.Collapsed;
                btnSave.IsEnabled = true;
            }
        }

        private void tbEmailAddress_TextChanged(object sender, RoutedEventArgs e)
        {
            textBlockError.Visibility = Visibility.Collapsed;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Windows.Application", "9.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/welnotec.components.page;component/AccountInfoSilverPart.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.tbFirstName = ((System.Windows.Controls.TextBox)(this.FindName("tbFirstName")));
            this.tbMiddleInitial = ((System.Windows.Controls.TextBox)(this.FindName("tbMiddleInitial")));
            this.tbLastName = ((System.Windows.Controls.TextBox)(this.FindName("tbLastName")));
            this.tbAddress1 = ((System.Windows.Controls.TextBox)(this.FindName("tbAddress1")));
            this.tbAddress2 = ((System.Windows.Controls.TextBox)(this.FindName("tbAddress2")));
            this.tbCity = ((System.Windows.Controls.TextBox)(this.FindName("tbCity")));
            this.tbState = ((System.Windows.Controls.TextBox)(this.FindName("tbState")));
            this.tbCountry = ((System.Windows.Controls.TextBox)(this.FindName("tbCountry")));
            this.tbPostalCode = ((System.Windows.Controls.TextBox)(this.FindName("tbPostalCode")));
            this.tbEmailAddress = ((System.Windows.Controls.TextBox)(this.FindName("tbEmailAddress")));
            this.textBlockError = ((System.Windows.Controls.TextBlock)(this.FindName("textBlockError")));
            this.tbTwitterID = ((System.Windows.Controls.TextBox)(this.FindName("tbTwitterID")));
            this.btnSave = ((System.Windows.Controls.Button)(this.FindName("btnSave")));
            this.saveSpinnerBack = ((SilverSpinner)(this.FindName("saveSpinnerBack")));
        }
    }
}

#pragma warning restore 1591
