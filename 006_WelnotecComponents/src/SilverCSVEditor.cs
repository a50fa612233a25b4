/*
 * Provides a form component that wraps a CSV editor control and exposes its content as a FileData
 * value. The constructor subscribes to the control's SetDataEvent, so file data produced inside
 * the control comes back through SetValue into the held file field. The "First Row is Header",
 * "Columns Expected" and "Info Only" settings are copied onto the control in OnPropertyChanged,
 * and the validators are read and written directly on the control's ValidationDescription.
 * SetValue loads bytes into the control either as UTF-8 CSV text or as raw bytes for other
 * spreadsheet types. GetValue writes the editor's current CSV text back into the same FileData
 * object. GetValidationIssues checks a statically configured default file for its extension and
 * length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.ConfigurationStorage;
using CSVModifier;
using DecisionsFramework.Data.DataTypes;
using System.Windows;

using CSVModifier.HelperClass;
using DecisionsFramework.ServiceLayer;
using System.IO;
using DecisionsFramework.ServiceLayer.Services.Excel;

namespace Welnotec.Components
{
    [SilverComponent("CSV Editor")]
    public sealed class SilverCSVEditor : DataContentBase<CSVEditor,FileData>
    {
        public SilverCSVEditor() : base(new Size(300,150))
        {
            CSVEditor editor = TypedContent;
            // The control raises SetDataEvent when it has a new FileData, and routing that through
            // SetValue keeps the file field and the control's loaded content in step.
            editor.SetDataEvent += new EventHandler<FileDataEventArgs>(SetFileData);
        }
        private void SetFileData(object o, FileDataEventArgs args)
        {
            // The same SetValue path is used for data coming from the form, so the file field
            // always refers to the most recently loaded file.
            this.SetValue(args.FileData);
        }

        private bool showHeaders;
        private int expectedColumns;
        private bool readOnly;

        [WritableValue, PropertyClassification(0, "First Row is Header", new string[] { "Header" }),]
        public bool ShowHeaders
        {
            get { return showHeaders; }
            set { showHeaders = value; OnPropertyChanged("ShowHeaders"); }
        }

        [WritableValue, PropertyClassification(10,"Info Only","Data")]
        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; OnPropertyChanged("ReadOnly"); }
        }

        [WritableValue,PropertyClassification(0,"Columns Expected",new string[]{ "Validation" })]
        public int ColumnsExpected
        {
            get { return expectedColumns; }
            set { expectedColumns = value; OnPropertyChanged("ColumnsExpected"); }
        }

        
        protected override void OnPropertyChanged(object sender,System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base handler runs first, so the framework has processed the change before the
            // value is copied onto the control.
            base.OnPropertyChanged(sender, e);
            //IMPORTANT :: Use the TypedContent(Set the property in the componemt first) and then write code. Don't Mixup with this.ShowHeaders like that. Mixup will fail during Validations.
            if (e.PropertyName == "ShowHeaders")
            {   
                TypedContent.ShowHeaders = ShowHeaders;
            }
            else if (e.PropertyName == "ColumnsExpected")
            {
                // The column count lives on the control's ValidationDescription, so validation
                // inside the control sees the new number without further calls.
                TypedContent.ValidationDescription.ColumnsExpected = ColumnsExpected;
            }
            else if (e.PropertyName == "ReadOnly")
            {
                TypedContent.ReadOnly = ReadOnly;
            }
        }

        [WritableValue, PropertyClassification(2, "CSV File", new string[] { "Data" })]
        [PropertyHiddenByValueComparable("StaticInput", false , ComparisonType.Equal)]
        public override FileData DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                base.DefaultValue = value;
            }
        }

        [WritableValue, PropertyClassification(1, "Validators", new string[] { "Validation" })]
        public List<ColumnValidator> ColumnsValidators
        {
            get
            {
                // Validators are not stored in this class, so the getter returns the control's own
                // list and changes to that list apply directly.
                return TypedContent.ValidationDescription.Validators;
            }
            set
            {
                TypedContent.ValidationDescription.Validators = value;
                OnPropertyChanged("ColumnsValidators");
            }
        }
        [PropertyHidden]
        public List<ColumnValidator> ColValidators { get; set; }

        public override void Read(DecisionsFramework.Design.ConfigurationStorage.ReadStream stream)
        {
            base.Read(stream);
            // Saved validators are read from the "ColumnsValidators" key into ColValidators, with
            // an empty list when the key is absent. This method does not copy them into the
            // control.
            ColValidators = stream.GetValue<List<ColumnValidator>>("ColumnsValidators", new List<ColumnValidator>());
        }


        private string cssClass;
        private FileData file;

        

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList",SelectStringEditorType.DropDownList,true)]
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        protected override FileData GetValue()
        {
            
            // If no file has been set, null is returned and the editor's contents are not read.
            if (file != null)
            {
                // The contents are replaced with the UTF-8 bytes of the editor's CSV text, so a
                // loaded xls or xlsx file comes back as CSV text. The name follows: "report.xlsx"
                // becomes "report.csv".
                file.Contents = Encoding.UTF8.GetBytes(TypedContent.GetCSVData());
                file.FileName = Path.GetFileNameWithoutExtension(file.FileName) + ".csv";
            }
            
            return file;
        }

        protected override void SetValue(FileData value)
        {
            // The reference is kept so that GetValue later rewrites this same object rather than
            // creating a new one.
            file = value;
            // A null file, or a file with null contents, clears the editor to empty CSV text.
            if (value == null || value.Contents == null)
                TypedContent.SetCSVData(string.Empty);
            else
            {
                // The file type comes from DataOperations.GetFileType, is cast to ExcelFileType,
                // and is stored on the control before the data is loaded.
                TypedContent.FileType = (ExcelFileType)DataOperations.GetFileType(value.FileType);
                if (TypedContent.FileType == ExcelFileType.CSV)
                {
                    // CSV content is decoded as UTF-8 text. Any other type is passed as raw bytes
                    // for the control to read.
                    TypedContent.SetCSVData(Encoding.UTF8.GetString(value.Contents,0,value.Contents.Length));
                }
                else
                {
                    TypedContent.SetCSVData(value.Contents);
                }
            }
        }
        public override DecisionsFramework.ValidationIssue[] GetValidationIssues()
        {
            List<DecisionsFramework.ValidationIssue> issueList = new List<DecisionsFramework.ValidationIssue>();
            DecisionsFramework.ValidationIssue[] baseValidationIssues = base.GetValidationIssues(); 
            // Issues from the base class are kept and placed ahead of this component's own issues.
            if (baseValidationIssues.Any())
            {
                issueList.AddRange(baseValidationIssues);
            }
            // These checks run only for a static input that has a default file.
            if(StaticInput && DefaultValue!=null)
            {
                string extention = Path.GetExtension(DefaultValue.FileName);
                string[] allowed = new string[] { ".csv", ".xls", ".xlsx" };
                // The comparison is exact and case-sensitive. A name such as "data.CSV" yields
                // ".CSV", which is not in the list and is reported. A name with no extension
                // yields an empty string and is also reported.
                if (!allowed.Contains(extention))
                {
                    issueList.Add(new DecisionsFramework.ValidationIssue(this, "Filetype is not supported", "CSV Editor supports only \"csv\",\"xls\",\"xlsx\"", DecisionsFramework.BreakLevel.Unresolvable, "DefaultValue"));
                }
                // A zero-length file is reported separately, so one file can raise both issues.
                if (DefaultValue.Length <= 0)
                {
                    issueList.Add(new DecisionsFramework.ValidationIssue(this, "Please Select the CSV file", "", DecisionsFramework.BreakLevel.Unresolvable, "DefaultValue"));
                }
            }
            
            return issueList.ToArray();
        }

    }





}
