/*
 * Form component that lets a user pick several files and passes them to the flow in one of two
 * ways: as in-memory FileData objects, or in Hosted mode as FileReference records after each file
 * is uploaded in chunks. At design time the outcome-path properties split the form's outbound
 * scenario names into required, optional and unused sets, and their setters keep those sets apart.
 * OutcomeScenarios then turns the required and optional sets into data descriptions under
 * DataName. At runtime GetRuntimeValidationIssues checks the chosen files. ProduceData serves
 * FileData mode, while ProduceAsyncData performs the Hosted upload and caches its result in
 * AsyncDataDictionary. Label styling flows from LabelAttributes through UpdateTypedContent to
 * either the designer placeholder or the live button.
 */
using DecisionsFramework.ServiceLayer.Services.FileReference;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Core;
using Welnotec.Editors.Controls;
using Welnotec.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using static NorbeTix.UI.Providers.Extenders;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Utilities;
using DecisionsFramework;
using DecisionsFramework.SL;
using System.Collections.ObjectModel;
using System.IO;

namespace Welnotec.Components
{
    /// <summary>
    /// Registers the component under the shown display name; the wrapped MultiFileUploadControl is
    /// reached through TypedContent.
    /// </summary>
    [SilverComponent(" Muliple File Upload")]
    public class SilverMultiFileUpload : ContentBase<MultiFileUploadControl>, ISilverFormDataProducer, IRuntimeValidationProvider, ISilverFormAsyncDataProducer
    {
        #region fields

        /// <summary>
        /// Size limit in kilobytes; it is checked only in FileData mode, by
        /// GetRuntimeValidationIssues.
        /// </summary>
        private int maxFileSize = 1024;
        private MultiFileOutputType multiFileOutputType = MultiFileOutputType.FileData;
        private string dataName;
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;
        /// <summary>
        /// Last known set of outbound scenario names. FillOutcomePaths compares it with the form's
        /// current names to decide whether to raise a change for OutcomePaths.
        /// </summary>
        private string[] paths;
        /// <summary>
        /// Refilled from the form on every read of OutcomePaths; stays null until a form is found.
        /// </summary>
        private string[] outcomePaths;
        private bool translate = true;
        private MultiFileUploadButtonType multiFileUploadButtonType = MultiFileUploadButtonType.Button;
        private LabelAttributes labelAttributes;
        private bool useFormFont = false;
        private string fileNameCssClass;
        private string linkCssClass;
        private string progressBarCssClass;

        #endregion fields

        #region config

        /// <summary>
        /// Only the two outcome arrays are read explicitly here and everything else is left to
        /// base.Read. Save must write the same keys for a round trip to work.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", this.requiredOnOutputs);
            stream.Add("OptionalOnOutputs", this.optionalOnOutputs);
        }

        #endregion config

        #region Properties

        [PropertyHiddenByValue("MultiOutputType",MultiFileOutputType.Hosted)]
        [PropertyClassification(3, "Max FileSize(KB)", "Common Properties")]
        [WritableValue]
        public int MaxFileSize
        {
            get
            {
                // Zero is treated as unset and written back as the 1024 KB default; negative
                // values pass through unchanged.
                if (maxFileSize == 0)
                    maxFileSize = 1024;
                return maxFileSize;
            }
            set
            {
                maxFileSize = value;

                OnPropertyChanged("MaxFileSize");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "OutputType", "Common Properties")]
        public MultiFileOutputType MultiOutputType
        {
            get { return multiFileOutputType; }
            set
            {
                this.multiFileOutputType = value;
                OnPropertyChanged("MultiOutputType");
                // OutcomeScenarios is raised too because the output type selects the data type
                // used in each scenario.
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Data Name", "Common Properties")]
        public override string DataName
        {
            get { return this.dataName; }
            set
            {
                this.dataName = value;
                base.OnPropertyChanged("DataName");
                // DataName is the key of every produced dictionary and the name in each
                // OutcomeScenarioData, so listeners of OutcomeScenarios are notified as well.
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Button Type", "Common Properties")]
        public MultiFileUploadButtonType ButtonType
        {
            get { return multiFileUploadButtonType; }
            set { multiFileUploadButtonType = value; OnPropertyChanged("ButtonType"); }
        }

        #endregion Properties

        #region Outcome Scenarios

        [PropertyHidden]
        public Dictionary<string, object> AsyncDataDictionary
        {
            get;
            set;
        }

        [PropertyHidden]
        public string[] Paths
        {
            get
            {
                // Never returns null, so FillOutcomePaths can compare lengths without a null
                // check.
                return (this.paths == null ? new string[0] : this.paths);
            }
            set
            {
                this.paths = value;
                base.OnPropertyChanged("Paths");
            }
        }

        [PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                // Each read refreshes the list from the hosting form, so the StringList editors
                // below offer the form's current outbound scenario names.
                FillOutcomePaths();
                return outcomePaths;
            }
            // Assignments are ignored; the value comes from the form.
            set { }
        }

        [PropertyClassification(3, "Required Outcome Scenarios", "Common Properties")]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] RequiredOnOutputs
        {
            get { return this.requiredOnOutputs; }
            set
            {
                // Returning early on an equal array stops the mutual updates between this setter
                // and OptionalOnOutputs from looping.
                if (ArrayUtilities.AreEqual<string>((IEnumerable<string>)this.requiredOnOutputs, (IEnumerable<string>)value))
                    return;
                this.requiredOnOutputs = value;
                this.OnPropertyChanged("RequiredOnOutputs");
                // Removes from the optional list every path now marked required, so no path is in
                // both lists; for example, optional {A, B} with required set to {B} leaves
                // optional {A}. The optional setter is called only when something was removed. Its
                // own pass then finds nothing to remove from required, so the recursion stops
                // after one step.
                List<string> stringList = new List<string>(this.optionalOnOutputs ?? new string[0]);
                foreach (string str in this.requiredOnOutputs ?? new string[0])
                {
                    if (stringList.Contains(str))
                        stringList.Remove(str);
                }
                if ((this.optionalOnOutputs ?? new string[0]).Length != stringList.Count)
                    this.OptionalOnOutputs = stringList.ToArray();
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(4, "Optional Outcome Scenarios", "Common Properties")]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get { return this.optionalOnOutputs; }
            set
            {
                if (ArrayUtilities.AreEqual<string>((IEnumerable<string>)this.optionalOnOutputs, (IEnumerable<string>)value))
                    return;
                this.optionalOnOutputs = value;
                this.OnPropertyChanged("OptionalOnOutputs");
                this.OnPropertyChanged("UseAdditionalOutputProperties");
                // Mirror of the required setter: paths just marked optional are removed from the
                // required list, so the latest selection wins.
                List<string> stringList = new List<string>(this.requiredOnOutputs ?? new string[0]);
                foreach (string str in this.optionalOnOutputs ?? new string[0])
                {
                    if (stringList.Contains(str))
                        stringList.Remove(str);
                }
                if ((this.requiredOnOutputs ?? new string[0]).Length != stringList.Count)
                    this.RequiredOnOutputs = stringList.ToArray();
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(5, "Not Used Outcome Scenarios", "Common Properties")]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Every outcome path that is neither required nor optional; for example, paths {A,
                // B, C} with required {A} and optional {B} give {C}.
                string[] usedPaths = ((optionalOnOutputs ?? new string[0]).Concat(this.requiredOnOutputs ?? new string[0])).ToArray();
                return (from p in (OutcomePaths ?? new string[0]) where !usedPaths.Contains(p) select p).ToArray();
            }
            set
            {
                // Values assigned here are removed from both the required and optional lists,
                // which makes them unused; paths absent from value are left alone. Each list is
                // written back only when its count changed.
                List<string> required = new List<string>(this.requiredOnOutputs ?? new string[0]);
                List<string> optional = new List<string>(this.optionalOnOutputs ?? new string[0]);
                foreach (string str in value ?? new string[0])
                {
                    if (required.Contains(str))
                        required.Remove(str);
                    if (optional.Contains(str))
                        optional.Remove(str);
                }
                if ((this.requiredOnOutputs ?? new string[0]).Length != required.Count)
                    this.RequiredOnOutputs = required.ToArray();
                if ((this.optionalOnOutputs ?? new string[0]).Length != optional.Count)
                    this.OptionalOnOutputs = optional.ToArray();
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true)]
        public LabelAttributes LabelAttributes
        {
            // Resolved through GetLabelAttributes together with the UseFormFont flag, so the value
            // read may differ from the stored labelAttributes field.
            get { return GetLabelAttributes(useFormFont, labelAttributes); }
            set
            {
                this.labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get { return useFormFont; }
            // LabelAttributes is passed as a second name because the effective label style depends
            // on this flag.
            set { ChangeProperty(ref useFormFont, value, "UseFormFont", "LabelAttributes"); }
        }

        [WritableValue]
        [PropertyClassification(-5, "FileName Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Editable)]
        public string FileNameCssClass
        {
            get { return fileNameCssClass; }
            set
            {
                fileNameCssClass = value;
                OnPropertyChanged("FileNameCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Link Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Editable)]
        public string LinkCssClass
        {
            get { return linkCssClass; }
            set
            {
                linkCssClass = value;
                OnPropertyChanged("LinkCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "ProgressBar Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Editable)]
        public string ProgressBarCssClass
        {
            get { return progressBarCssClass; }
            set
            {
                progressBarCssClass = value;
                OnPropertyChanged("ProgressBarCssClass");
            }
        }

        #endregion Outcome Scenarios

        [WritableValue]
        [PropertyClassification(16, "Translate Text", "View")]
        public bool Translate
        {
            get { return translate; }
            set { ChangeProperty(ref translate, value, "Translate"); }
        }

        #region Constructor

        /// <summary>
        /// Starts at 225 by 100 and switches the wrapped control to its newer style before
        /// Initialize runs.
        /// </summary>
        public SilverMultiFileUpload()
            : base(new Size(225, 100))
        {
            TypedContent.IsNewStyle = true;
        }
        /// <summary>
        /// Placeholder shown in place of the upload control while the form is being designed;
        /// UpdateTypedContent styles it in that mode.
        /// </summary>
        TextBlock typedContentText = new TextBlock(); //for designer

        public override void Initialize()
        {
            base.Initialize();
            // Only the designer gets the placeholder; at runtime the control keeps its own
            // content.
            if (EnvironmentState == SilverEnvironmentState.Design)
            {
                TypedContent.Content = typedContentText;
                TranslationHelper.SetTranslationKey(typedContentText, "Multiple File Upload Control");
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
            // Applies the current label style in both modes, after the content for the mode is in
            // place.
            UpdateTypedContent();
        }
        #endregion
        #region ProduceData
        /// <summary>
        /// A FileData or Hosted output type selects the data type, and any other value yields no
        /// scenarios. Each required path gets one entry, as does each optional path not also
        /// required; the two kinds differ only in the fourth DataDescription argument. An empty or
        /// blank DataName gives an empty array.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> output = new List<OutcomeScenarioData>();

                if (!string.IsNullOrWhiteSpace(DataName))
                {

                    DecisionsType treeType;

                    switch (MultiOutputType)
                    {
                        case MultiFileOutputType.FileData:
                            treeType = (DecisionsNativeType)typeof(FileData);
                            break;
                        case MultiFileOutputType.Hosted:
                            treeType = (DecisionsNativeType)typeof(FileReference);
                            break;
                        default:
                            treeType = null;
                            break;
                    }

                    if (treeType != null)
                    {
                        foreach (string outcomePath in RequiredOnOutputs ?? new string[0])
                        {
                            output.Add(new OutcomeScenarioData(outcomePath, new DataDescription(treeType, DataName, true, false, false)));
                        }

                        foreach (string outcomePath in (this.OptionalOnOutputs ?? new string[0]).Except(this.RequiredOnOutputs ?? new string[0]))
                        {
                            output.Add(new OutcomeScenarioData(outcomePath, new DataDescription(treeType, DataName, true, true, false)));
                        }
                    }
                }
                return output.ToArray();
            }
        }

        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            // Hosted mode yields nothing here; its FileReference output comes from
            // ProduceAsyncData after the upload.
            if (MultiOutputType == MultiFileOutputType.Hosted)
            {
                return new Dictionary<string, object>();
            }

            // Files go only to outcome paths the designer marked as required or optional; any
            // other path gets an empty dictionary.
            if (
                (RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1) ||
                (OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1)
            )
            {
                // The control's current FileData array is returned under DataName; a null array
                // from the control gives an empty dictionary.
                var outputData = TypedContent.GetFileDatas();
                if (outputData != null)
                {
                    var output = new Dictionary<string, object>();
                    output.Add(DataName, outputData);
                    return output;
                }
                else
                    return new Dictionary<string, object>();
            }

            return new Dictionary<string, object>();
        }

        #endregion ProduceData

        #region VAlidations

        /// <summary>
        /// Design-time checks require a DataName, at least one outbound scenario on the form, and
        /// at least one path chosen as required or optional. All issues are Fatal.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (string.IsNullOrEmpty(DataName))
            {
                issues.Add(new ValidationIssue(DataName, "Data Name cannot be empty", null, BreakLevel.Fatal, "DataName"));
            }

            if (ArrayUtilities.IsEmpty(OutcomePaths))
            {
                // Two issues, one per selector property, so both editors show the problem.
                issues.Add(new ValidationIssue(OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "RequiredOnOutputs"));
                issues.Add(new ValidationIssue(OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "OptionalOnOutputs"));
            }
            else
            {
                if (ArrayUtilities.IsEmpty(RequiredOnOutputs) && ArrayUtilities.IsEmpty(OptionalOnOutputs))
                {
                    issues.Add(new ValidationIssue(RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Fatal, "NotUsedOnOutputs"));
                }
            }
            return issues.ToArray();
        }

        #endregion Validations

        #region Methods

        /// <summary>
        /// Needs to reach the hosting ISilverForm through GetProvidedStuff; without it the method
        /// returns and leaves both arrays as they were. Only a change in the number of scenario
        /// names is detected, so a rename that keeps the same count raises no OutcomePaths
        /// notification.
        /// </summary>
        public void FillOutcomePaths()
        {
            var form = this.GetProvidedStuff<ISilverForm>();
            if (form == null)
                return;

            outcomePaths = form.OutboundScenarioNames;

            bool isEqual = true;
            if (Paths.Length != form.OutboundScenarioNames.Length)
            {
                isEqual = false;
                paths = form.OutboundScenarioNames;
            }
            if (outcomePaths.Length >= 0 && !isEqual)
            {
                OnPropertyChanged("OutcomePaths");
            }
        }

        public Dictionary<string, object> ProduceAsyncData(string outcomePath)
        {
            // Once an upload has succeeded, its result is cached and returned for every later
            // call, whatever the outcome path, without uploading again.
            if (AsyncDataDictionary != null)
            {
                return AsyncDataDictionary;
            }
            else
            {
                // FileData mode, or Hosted mode with no files, falls through to the empty
                // dictionary at the end.
                if (MultiOutputType == MultiFileOutputType.Hosted)
                {
                    FileData[] fileDataList = null;
                    // The control's file list is read through SilverDispatcher.Send, as are all
                    // other accesses to TypedContent in this method.
                    SilverDispatcher.Send(() =>
                    {
                        fileDataList = TypedContent.GetFileDatas();
                    });

                    var fileReferencesList = new List<FileReference>();

                    if (fileDataList != null && fileDataList.Count() > default(int))
                    {
                        FileReferenceServiceClient fileReference = SilverServices.FileReferenceService; ;
                        // One progress row per file, in the same order as fileDataList, so
                        // currentFile later indexes the row of the file being uploaded.
                        ObservableCollection<ProgressBarValues> progress = new ObservableCollection<ProgressBarValues>();
                        foreach (var item in fileDataList)
                        {
                            progress.Add(new ProgressBarValues()
                            {
                                FileName = item.FileName,
                                PercentValue = "0",
                                ProgressValue = "0"
                            });
                        }
                        // Swaps the file list for the progress list before any bytes are sent.
                        SilverDispatcher.Send(() =>
                        {
                            TypedContent.DataListBox.Visibility = Visibility.Collapsed;
                            TypedContent.ProgressList.Visibility = Visibility.Visible;
                            TypedContent.ProgressList.ItemsSource = progress;
                        });

                        int currentFile = 0;
                        foreach (var files in fileDataList)
                        {
                            double fileSize = files.Length;
                            double tempFileSize = 0;
                            // StartUpload creates the record that receives the chunks; its Size,
                            // not the local Length, drives the chunk loop below.
                            FileReference details = fileReference.StartUpload(SilverServices.Context, files.FileName, files.Length, System.DateTime.Now);

                            try
                            {
                                // With 50000-byte chunks, a 120000-byte file goes out as 50000,
                                // then 50000, then a final 20000-byte chunk once remaining falls
                                // to 20000, after which FinishUpload is called. The chunk size and
                                // buffer start fresh for each file because they are declared
                                // inside the loop.
                                int chunkSize = 50000;
                                byte[] uploadChunk = new byte[chunkSize];
                                int index = 0;
                                int remaining = details.Size;
                                bool finalUpload = false;
                                for (int i = index; i < details.Size; i += chunkSize)
                                {
                                    // When the remaining bytes fit in one chunk, the buffer is
                                    // resized to that exact length so UploadChunk gets no trailing
                                    // zeros, and this pass becomes the last.
                                    if (remaining <= chunkSize)
                                    {
                                        chunkSize = remaining;
                                        uploadChunk = new byte[chunkSize];
                                        finalUpload = true;
                                    }

                                    //get chunk size byteas immplementation
                                    Array.ConstrainedCopy(files.Contents, i, uploadChunk, 0, chunkSize);
                                    fileReference.UploadChunk(SilverServices.Context, details.Id, uploadChunk);
                                    if (finalUpload == true)
                                    {
                                        fileReference.FinishUpload(SilverServices.Context, details.Id);
                                    }
                                    tempFileSize += chunkSize;
                                    // Progress is cumulative bytes sent over the local file
                                    // length; for example, 50000 of 120000 gives 41.67, shown as
                                    // "42%" after Math.Ceiling.
                                    double value = tempFileSize / fileSize * 100;

                                    // A file that fits in a single chunk jumps straight to 100.
                                    if (chunkSize >= fileSize)
                                        value = 100;
                                    // Copied into a local so the dispatched lambda uses this
                                    // file's index, not the shared counter that is incremented
                                    // later.
                                    int time = currentFile;

                                    SilverDispatcher.Send(() =>
                                    {
                                        progress[time].ProgressValue = value.ToString();
                                        progress[time].PercentValue = string.Format("{0}%", Math.Ceiling(value));

                                        TypedContent.ProgressList.ItemsSource = progress;
                                    });
                                    remaining -= chunkSize;
                                }
                            }
                            catch (Exception e)
                            {
                                // The error is shown to the user and rethrown, so the remaining
                                // files are not uploaded and nothing is cached in
                                // AsyncDataDictionary.
                                MessageDialog.Error(e.Message);
                                throw;
                            }

                            fileReferencesList.Add(details);

                            currentFile++;
                        }
                        // The cache and the returned dictionary hold separate arrays that contain
                        // the same FileReference records.
                        AsyncDataDictionary = new Dictionary<string, object>{
                            { DataName, fileReferencesList.ToArray() }
                        };
                        return new Dictionary<string, object>
                        {
                            { DataName, fileReferencesList.ToArray() }
                        };
                    }
                }
            }
            return new Dictionary<string, object>();
        }
        /// <summary>
        /// Bindable row for the progress list. Values are kept as strings, and each setter raises
        /// PropertyChanged so the bound row refreshes.
        /// </summary>
        public class ProgressBarValues : INotifyPropertyChanged
        {
            private string fileName;
            private string percentValue;
            private string progressValue;
            public string FileName
            {
                get
                {
                    return fileName;
                }
                set
                {
                    fileName = value;
                    OnPropertyChanged("FileName");
                }
            }
            public string PercentValue
            {
                get
                {
                    return percentValue;
                }
                set
                {
                    percentValue = value;
                    OnPropertyChanged("PercentValue");
                }
            }
            public string ProgressValue
            {
                get
                {
                    return progressValue;
                }
                set
                {
                    progressValue = value;
                    OnPropertyChanged("ProgressValue");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string propname)
            {
                // The handler is copied to a local before the null check, so an unsubscribe
                // between the check and the call cannot cause a null invocation.
                var handle = this.PropertyChanged;
                if (handle != null)
                    handle(this, new PropertyChangedEventArgs(propname));
            }
        }

        #endregion Methods
        #region Method with error list
        /// <summary>
        /// Runtime checks run only when at least one required outcome path is configured; with
        /// none, any selection passes, including no files at all.
        /// </summary>
        public ValidationIssue[] GetRuntimeValidationIssues()
        {
            FileData[] filedatas = null;

            SilverDispatcher.Send(() =>
            {
                filedatas = TypedContent.GetFileDatas();
            });

            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (RequiredOnOutputs != null && RequiredOnOutputs.Length > 0)
            {
                if (filedatas != null && filedatas.Length > 0)
                {
                    foreach (var data in filedatas)
                    {
                        if (MultiOutputType == MultiFileOutputType.FileData)
                        {
                            // Integer division truncates. At the default 1024 KB, a file of
                            // 1049599 bytes (1024.99 KB) passes and one of 1049600 bytes (1025 KB)
                            // is flagged. Hosted mode skips this size check but still gets the
                            // empty-file check below.
                            if (data.Contents.LongCount() / 1024 > MaxFileSize)
                            {
                                issues.Add(new ValidationIssue(this, string.Format("{0}, File size is greater than MaxFileSize", data.FileName)));
                            }
                        }
                        if (data.Contents.Length == default(int))
                        {
                            issues.Add(new ValidationIssue(this, string.Format("{0} is empty.Please upload a valid file", data.FileName)));
                        }                    
                    }
                }
                else
                {
                    // Selecting no files produces a single issue rather than one per file.
                    issues.Add(new ValidationIssue(this, string.Format("Please upload a valid file")));
                }
            }
            return issues.ToArray();
        }
        #endregion
        #region Looks
        /// <summary>
        /// Restyles whenever LabelAttributes changes, which includes changes signalled through
        /// UseFormFont.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "LabelAttributes")
                UpdateTypedContent();
        }

        /// <summary>
        /// Null attributes leave the styling unchanged. At runtime the style goes to the upload
        /// control's button; in the designer it is applied directly to the placeholder TextBlock.
        /// </summary>
        private void UpdateTypedContent()
        {
            LabelAttributes attrs = LabelAttributes;
            if (attrs != null)
            {
                if (EnvironmentState != SilverEnvironmentState.Design)
                {

                    TypedContent.UpdateButtonStyle
                    (
                        new FontFamily(attrs.FontFamily),
                        attrs.FontSize,
                        attrs.IsItalic ? FontStyles.Italic : FontStyles.Normal,
                        attrs.IsBold ? FontWeights.Bold : FontWeights.Normal,
                        ColorUtilities.GetBrush(attrs.LabelColor),
                        attrs.IsUnderlined ? TextDecorations.Underline : null
                    );
                }
                else
                {
                    typedContentText.Foreground = ColorUtilities.GetBrush(attrs.LabelColor);
                    typedContentText.FontFamily = new FontFamily(attrs.FontFamily);
                    typedContentText.FontSize = attrs.FontSize;
                    typedContentText.FontStyle = attrs.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                    typedContentText.FontWeight = attrs.IsBold ? FontWeights.Bold : FontWeights.Normal;
                    typedContentText.TextDecorations = attrs.IsUnderlined ? TextDecorations.Underline : null;
                }
            }

        }
        #endregion
    }
}
