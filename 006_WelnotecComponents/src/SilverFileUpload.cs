/*
 * Provides a form component for uploading a file, which hands the picked file to selected outcome
 * scenarios in one of three forms: as file data, as raw bytes, or as a file reference uploaded in
 * chunks through the file reference service. At design time, the required, optional and not-used
 * scenario lists are kept disjoint, and OutcomeScenarios derives the declared output of each
 * scenario from DataName and OutputType. At submit, ProduceData serves bytes and file data
 * directly. ProduceAsyncData performs the chunked upload for file references and caches its result
 * until a new file is picked, which clears the cache and raises ValueChanged. Runtime checks on
 * size and emptiness run on focus loss, and a derived area component only shows placeholder text.
 */
namespace Welnotec.Components
{
	#region Namespace Imports
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Collections.Generic;
	using System.Linq;
	using DecisionsFramework;
	using DecisionsFramework.SL;
	using DecisionsFramework.Design.ConfigurationStorage.Attributes;
	using DecisionsFramework.Design.Properties;
	using DecisionsFramework.Design.Properties.Attributes;
	using DecisionsFramework.Design.Flow.Mapping;
	using NorbeTix.UI;
	using NorbeTix.UI.Providers;
	using NorbeTix.UI.Utilities;
	using NorbeTix.UI.Core;
	using DecisionsFramework.Utilities;
	using Welnotec.Controls.General;
	using System.ComponentModel;
	using System.IO;
	using DecisionsFramework.Data.DataTypes;
	using DecisionsFramework.ServiceLayer.Services.FileReference;
	using NorbeTix.UI.Core.FormDesignerModel;
	#endregion
	/// <summary>
	/// Designer component wrapping a FileUpload control; it produces form data synchronously or
	/// asynchronously, raises ValueChanged, and supplies design-time and runtime validation.
	/// </summary>
	[SilverComponent("File Upload")]
	public class SilverFileUpload
		: 
		ContentBase<FileUpload>,
        ISilverFormDataProducer,
        ISilverFormEventsProvider,
        IRuntimeValidationProvider,
        IRuntimeValidationRulesProvider,
        ISilverFormAsyncDataProducer
	{
		#region Private Instance Members
        private string dataName;
        private string fileLabel;
        /// <summary>
        /// Limit in kilobytes, compared against the byte count divided by 1024; the setter never
        /// stores less than 10.
        /// </summary>
        private int maxFileSize = 1024; //KB
        /// <summary>
        /// The getter of OutputType reports an Unspecified value as Bytes, so this field and the
        /// property can differ.
        /// </summary>
        private FileOutputType outputType = FileOutputType.FileData;
        private FileUploadButtonType buttonType = FileUploadButtonType.BrowseAndUpload;
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;
        /// <summary>
        /// Last known scenario names; FillOutcomePaths compares only their count against the form
        /// to decide whether to refresh.
        /// </summary>
        private string[] paths;
        private string[] outcomePaths;
        private bool translate = true;
        /// <summary>
        /// Names of custom form rules chosen for RunCustomRulesOnValueChange.
        /// </summary>
        private string[] validationRules;
        #region Label Attributes

        private bool useFormFont = false;
        private LabelAttributes labelAttributes;
        private string labelCssClass;
        private string fileNameCssClass;
        private string buttonCssClass;

        #endregion
		#endregion
		/// <summary>
		/// Starts at 225 by 25. The lost-focus handler is registered with handledEventsToo set to
		/// true, so OnLostFocus still runs when a child control has already marked the event
		/// handled.
		/// </summary>
		public SilverFileUpload()
            : base(new Size(225, 25))
        {
            // When a file is uploaded, the form is notified through a ValueChanged event.
            this.TypedContent.FileUploaded += FileUploaded;
            // A focus loss inside the control is the control's, as in Silverlight.
            this.AddHandler(LostFocusEvent, new RoutedEventHandler((s, e) => OnLostFocus(e)), true);
        }

        public override void Initialize()
        {
            // The base setup runs first so that the label attributes are resolved before the style
            // is pushed to the control.
            base.Initialize();
            this.UpdateTypedContent();
        }

		#region Public Instance Methods
        /// <summary>
        /// The scenario lists carry no WritableValue attribute, so they are read here under named
        /// keys that must match those used in Save. The fields are assigned directly, which skips
        /// the setters' cross-list cleanup and change notices.
        /// </summary>
        public override void Read(DecisionsFramework.Design.ConfigurationStorage.ReadStream stream)
        {
            base.Read(stream);
            this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
        }

        /// <summary>
        /// Writes the two scenario lists under the same keys that Read expects; renaming a key
        /// would drop stored values on load.
        /// </summary>
        public override void Save(DecisionsFramework.Design.ConfigurationStorage.WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", this.requiredOnOutputs);
            stream.Add("OptionalOnOutputs", this.optionalOnOutputs);
        }
        #endregion
		#region Public Instance Properties
        [WritableValue]
        [PropertyClassification(10, "DataName", new string[] { "Common Properties" })]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            get
            {
                return this.dataName;
            }
            set
            {
                // OutcomeScenarios is also notified, since every declared output is keyed by this
                // name, and an empty or blank name yields no scenarios at all.
                this.dataName = value;
                this.OnPropertyChanged("DataName");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(11, "File Label", new string[] { "Common Properties" })]
        public string FileLabel
        {
            get
            {
                return this.fileLabel;
            }
            set
            {
                this.fileLabel = value;
                this.OnPropertyChanged("FileLabel");
            }
        }

        [WritableValue]
        [PropertyClassification(11, "Button Type", new string[] { "Common Properties" })]
        public FileUploadButtonType ButtonType
        {
            get
            {
                return this.buttonType;
            }
            set
            {
                this.buttonType = value;
                this.OnPropertyChanged("ButtonType");
            }
        }

        [WritableValue]
        [PropertyClassification(13, "OutputType", new string[] { "Common Properties" })]
        public FileOutputType OutputType
        {
            get
            {
                // An unset output type is treated as Bytes everywhere the property is read,
                // including ProduceData and OutcomeScenarios.
                if (this.outputType == FileOutputType.Unspecified)
                    return FileOutputType.Bytes;
                return this.outputType;
            }
            set
            {
                // OutcomeScenarios is named alongside OutputType because the declared data type
                // per scenario depends on it.
                this.ChangeProperty<FileOutputType>(ref outputType, value, "OutputType", "OutcomeScenarios");
            }
        }

        [PropertyHiddenByValue("OutputType", FileOutputType.FileReference, true)]
        [PropertyClassification(14, "Max File Size (KB)", new string[] { "Common Properties" })]
        [WritableValue]
        public int MaxFileSize
        {
            get
            {
                return this.maxFileSize;
            }
            set
            {
                // Clamped from below: setting 0 or 5 stores 10, while setting 2048 stores 2048.
                // Validation separately blocks values above 15360 KB unless the output is a file
                // reference.
                this.maxFileSize = Math.Max(10, value);
                this.OnPropertyChanged("MaxFileSize");
            }
        }

        [PropertyHidden]
        public string[] Paths
        {
            get
            {
                // Returns an empty array rather than null, so FillOutcomePaths can compare lengths
                // without a null check.
                return this.paths == null ? new string[0] : this.paths;
            }
            set
            {
                this.paths = value;
                this.OnPropertyChanged("Paths");
            }
        }

        [PropertyHidden]
        public string[] OutcomePaths { get { FillOutcomePaths(); return outcomePaths; } set { } }

        [PropertyClassification(3, "Required Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] RequiredOnOutputs
        {
            get
            {
                return this.requiredOnOutputs;
            }
            set
            {
                // The equality check ends the mutual updates between this setter and
                // OptionalOnOutputs. Each setter only writes the other list when a path was
                // actually removed, so after one round neither list changes and no further call
                // follows.
                if (ArrayUtilities.AreEqual<string>(this.requiredOnOutputs, value))
                    return;
                this.requiredOnOutputs = value;
                this.OnPropertyChanged("RequiredOnOutputs");
                // Keeps the lists disjoint. For example, with optional [A, B], setting required to
                // [A] leaves optional as [B]. That assignment then runs the optional setter, which
                // finds nothing to remove from required and stops.
                var optionalPaths = new List<string>((this.optionalOnOutputs ?? new string[0]));
                foreach (var path in (this.requiredOnOutputs ?? new string[0]))
                {
                    if (optionalPaths.Contains(path))
                        optionalPaths.Remove(path);
                }
                if ((this.optionalOnOutputs ?? new string[0]).Length != optionalPaths.Count)
                    this.OptionalOnOutputs = optionalPaths.ToArray();
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(4, "Optional Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get
            {
                return this.optionalOnOutputs;
            }
            set
            {
                // Mirror of the required setter: a path moved into the optional list is taken out
                // of the required list, with the same guard against endless back-and-forth.
                if (ArrayUtilities.AreEqual<string>(this.optionalOnOutputs, value))
                    return;
                this.optionalOnOutputs = value;
                this.OnPropertyChanged("OptionalOnOutputs");
                this.OnPropertyChanged("UseAdditionalOutputProperties");
                var requiredPaths = new List<string>((this.requiredOnOutputs ?? new string[0]));
                foreach (var path in (this.optionalOnOutputs ?? new string[0]))
                {
                    if (requiredPaths.Contains(path))
                        requiredPaths.Remove(path);
                }
                if ((this.requiredOnOutputs ?? new string[0]).Length != requiredPaths.Count)
                    this.RequiredOnOutputs = requiredPaths.ToArray();
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(5, "Not Used Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Not-used is derived, not stored: with scenarios [A, B, C], required [A] and
                // optional [C], the getter returns [B].
                string[] usedPaths = (this.optionalOnOutputs ?? new string[0]).Concat<string>((this.requiredOnOutputs ?? new string[0])).ToArray<string>();
                return ((this.OutcomePaths ?? new string[0])).Where<string>((Func<string, bool>)(p => !((IEnumerable<string>)usedPaths).Contains<string>(p))).ToArray<string>();
            }
            set
            {
                // Assigning paths here removes them from both lists. For example, with required
                // [A, B] and optional [C], setting [B, C] leaves required [A] and optional empty.
                // Each list is written only when its count changed.
                var requiredPaths = new List<string>((this.requiredOnOutputs ?? new string[0]));
                var optionalPaths = new List<string>((this.optionalOnOutputs ?? new string[0]));
                foreach (var path in (value ?? new string[0]))
                {
                    if (requiredPaths.Contains(path))
                        requiredPaths.Remove(path);
                    if (optionalPaths.Contains(path))
                        optionalPaths.Remove(path);
                }
                if ((this.requiredOnOutputs ?? new string[0]).Length != requiredPaths.Count)
                    this.RequiredOnOutputs = requiredPaths.ToArray();
                if ((this.optionalOnOutputs ?? new string[0]).Length != optionalPaths.Count)
                    this.OptionalOnOutputs = optionalPaths.ToArray();
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(6, "Run Rules On Change", new string[] { "Behavior" })]
        [PropertyHiddenByValue("FormHasRules", false, true)]
        [StringList("AllRules")]
        public string[] RunCustomRulesOnValueChange
        {
            get { return this.validationRules; }
            set { this.validationRules = value; OnPropertyChanged("RunCustomRulesOnValueChange"); }
        }

        #region Label Attributes

        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            // Resolves the value through GetLabelAttributes with the UseFormFont flag, so the
            // stored field is not always what callers receive.
            get { return GetLabelAttributes(useFormFont, labelAttributes); }
            set { labelAttributes = value; this.OnPropertyChanged("LabelAttributes"); }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get { return useFormFont; }
            // LabelAttributes is named with UseFormFont, since switching the font source changes
            // what that getter returns and what the label should look like.
            set { ChangeProperty(ref useFormFont, value, "UseFormFont", "LabelAttributes"); }
        }

        [WritableValue]
        [PropertyClassification(-5, "Label Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Editable)]
        public string LabelCssClass
        {
            get { return this.labelCssClass; }
            set
            {
                this.labelCssClass = value;
                OnPropertyChanged("LabelCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "FileName Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Editable)]
        public string FileNameCssClass
        {
            get { return this.fileNameCssClass; }
            set
            {
                this.fileNameCssClass = value;
                OnPropertyChanged("FileNameCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Button Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Editable)]
        public string ButtonCssClass
        {
            get { return this.buttonCssClass; }
            set
            {
                this.buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }
        #endregion

        [WritableValue]
        [PropertyClassification(16, "Translate Text", new string[] { "View" })]
        public bool Translate
        {
            get { return translate; }
            set { ChangeProperty(ref translate, value, "Translate"); }
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // Changes to the label text and label style are pushed straight to the wrapped
            // control; other property changes only go to the base handler.
            if (e.PropertyName == "FileLabel")
            {
                TypedContent.FileLabelText = FileLabel;
            }
            if (e.PropertyName == "LabelAttributes")
            {
                UpdateTypedContent();
            }
        }

        private void UpdateTypedContent()
        {
            // Does nothing when no attributes are resolved. Otherwise, font, size, color, weight,
            // style and underline are applied together, and a non-underlined label gets null
            // decorations.
            LabelAttributes a = LabelAttributes;
            if (a != null)
            {
                TypedContent.UpdateTextBlockStyle(new FontFamily(a.FontFamily), a.FontSize, NorbeTix.UI.Utilities.ColorUtilities.GetBrush(a.LabelColor), a.IsBold ? FontWeights.Bold : FontWeights.Normal,
                    a.IsItalic ? FontStyles.Italic : FontStyles.Normal, a.IsUnderlined ? TextDecorations.Underline : null);
            }
        }

        /// <summary>
        /// Declares, for each selected scenario, one output named by DataName. Bytes are described
        /// as an array of Byte, while FileData and FileReference use their own types. Required
        /// scenarios are passed false as the fourth argument and optional ones true.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var outputs = new List<OutcomeScenarioData>();

                if (!String.IsNullOrWhiteSpace(DataName))
                {
                    bool isByteArray = false;
                    DecisionsType type;
                    // Only the three known output types yield a type; any other value leaves type
                    // null, and no scenario is declared.
                    switch (this.OutputType)
                    {
                        case FileOutputType.Bytes:
                            isByteArray = true;
                            type = (DecisionsNativeType)typeof(Byte);
                            break;
                        case FileOutputType.FileData:
                            type = (DecisionsNativeType)typeof(FileData);
                            break;
                        case FileOutputType.FileReference:
                            type = (DecisionsNativeType)typeof(FileReference);
                            break;
                        default:
                            type = null;
                            break;
                    }
                    if (type != null)
                    {
                        foreach (var requiredScenario in RequiredOnOutputs ?? new string[0])
                            outputs.Add(new OutcomeScenarioData(requiredScenario,
                                new[] { new DataDescription(type, DataName, isByteArray, false, false) }));

                        // Except drops any optional scenario that is also required, so a scenario
                        // listed in both appears once, as required.
                        foreach (var optionalScenario in (this.OptionalOnOutputs ?? new string[0]).Except(RequiredOnOutputs ?? new string[0]))
                        {
                            outputs.Add(new OutcomeScenarioData(optionalScenario,
                                new[] { new DataDescription(type, DataName, isByteArray, true, false) }));
                        }
                    }
                }
                return outputs.ToArray();
            }
        }
        #endregion
		#region Protected Instance Methods
        #endregion
		#region Private Instance Methods
        private void FileUploaded(object sender, FileUploadedEventArgs e)
        {
            // A newly picked file is sent on the next submit, not the one cached from before.
            this.AsyncDataDictionary = null;
            SilverFormEvents.RaiseSilverFormEvents(this, SilverFormEvents.ValueChanged);

        }
        #endregion
		#region Public Instance Events
        #endregion

        #region ISilverFormDataProducer Members

        /// <summary>
        /// Serves the synchronous submit path. File references return an empty dictionary here,
        /// because ProduceAsyncData uploads and returns them. For other outcome paths, or when no
        /// file is picked, the result is also empty.
        /// </summary>
        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            var outputDictionary = new Dictionary<string, object>();

            if (OutputType == FileOutputType.FileReference)
            {
                return outputDictionary;
            }

            if (RequiredOnOutputs != null)
            {
                // On a required scenario with no picked file, nothing is produced for DataName.
                if (Array.IndexOf(RequiredOnOutputs, outcomePath) != -1)
                {
                    FileData fileData = this.TypedContent.GetFileData();
                    if (fileData == null)
                    {
                        return outputDictionary;
                    }
                }
            }

            // For a required or optional scenario with a file, FileData mode yields the whole
            // FileData object and Bytes mode yields only its Contents array, both under DataName.
            if ((RequiredOnOutputs != null && (Array.IndexOf(RequiredOnOutputs, outcomePath) != -1)) ||
                ((OptionalOnOutputs != null) && (Array.IndexOf(OptionalOnOutputs, outcomePath) != -1)))
            {
                FileData fileData = this.TypedContent.GetFileData();
                if (fileData != null)
                {
                    if (OutputType == FileOutputType.FileData)
                    {
                        outputDictionary = new Dictionary<string, object>();
                        outputDictionary.Add(DataName, fileData);
                        return outputDictionary;
                    }

                    if (OutputType == FileOutputType.Bytes)
                    {
                        outputDictionary = new Dictionary<string, object>();
                        outputDictionary.Add(DataName, fileData.Contents);
                        return outputDictionary;
                    }
                }
            }
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Design-time checks, each raised as a blocker: a missing data name, a form with no
        /// outbound scenarios (reported on both list properties), no scenario selected as required
        /// or optional, and a limit above 15 × 1024 = 15360 KB for non-reference outputs.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (String.IsNullOrEmpty(DataName))
            {
                issues.Add(new ValidationIssue(DataName, "Data Name cannot be empty", null, BreakLevel.Blocker, "DataName"));
            }

            if (ArrayUtilities.IsEmpty(this.OutcomePaths))
            {
                issues.Add(new ValidationIssue(this.OutcomePaths, "No Outcome paths to select", null, BreakLevel.Blocker, "RequiredOnOutputs"));
                issues.Add(new ValidationIssue(this.OutcomePaths, "No Outcome paths to select", null, BreakLevel.Blocker, "OptionalOnOutputs"));
            }
            else
            {
                if (ArrayUtilities.IsEmpty(RequiredOnOutputs) && ArrayUtilities.IsEmpty(OptionalOnOutputs))
                {
                    issues.Add(new ValidationIssue(this.RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Blocker, "NotUsedOnOutputs"));
                }
            }

            if (this.OutputType != FileOutputType.FileReference)
            {
                if (this.MaxFileSize > 15 * 1024)
                {
                    issues.Add(new ValidationIssue(this.MaxFileSize, "Default installs only accept files smaller than 15 MB. Please use FileReference.", null, BreakLevel.Blocker, "MaxFileSize"));
                }
            }
            return issues.ToArray();
        }

        /// <summary>
        /// Pulls the outbound scenario names from the hosting form and leaves everything unchanged
        /// when no form is provided. Paths is replaced and OutcomePaths is announced only when the
        /// number of names differs from the stored one.
        /// </summary>
        public void FillOutcomePaths()
        {
            ISilverForm silverForm = this.GetProvidedStuff<ISilverForm>();
            if (silverForm == null)
                return;
            outcomePaths = silverForm.OutboundScenarioNames;
            bool same = true;
            if (Paths.Length != silverForm.OutboundScenarioNames.Length)
            {
                same = false;
                paths = silverForm.OutboundScenarioNames;
            }
            if (outcomePaths.Length >= 0 && !same)
                this.OnPropertyChanged("OutcomePaths");
        }

        /// <summary>
        /// Shows runtime validation issues for this control when it loses focus. This happens only
        /// if a required list exists, a file is picked, and its size does not exceed the limit,
        /// with the form surface offering validation display. A file above the limit returns before
        /// anything is shown.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            var form = this.GetProvidedStuff<ISilverRuntimeFormSurface>();
            if (RequiredOnOutputs != null)
            {
                FileData fileData = TypedContent.GetFileData();
                if (fileData != null)
                {
                    // Integer division rounds down: 1,049,599 bytes gives 1024 KB, which passes a
                    // 1024 KB limit, while 1,049,600 bytes gives 1025 and returns here.
                    if (fileData.Contents.LongCount() / 1024 > this.MaxFileSize)
                    {
                        return;
                    }
                    if (form == null)
                        return;
                    var validationProvider = form as ISilverRuntimeFormValidationProvider;
                    if (validationProvider != null)
                            validationProvider.ShowValidationIssues(this, this.GetRuntimeValidationIssues());
                }

            }
        }

        #endregion
        #region ISilverFormEventsProvider Members

        public SilverFormEvent[] ProvidedEvents
        {
            get { return new[] { SilverFormEvents.ValueChanged }; }
        }

        #endregion

        #region ISilverFormAsyncDataProducer Members

        /// <summary>
        /// Result of the last file-reference upload. FileUploaded sets it to null so the next
        /// submit uploads the newly picked file.
        /// </summary>
        [PropertyHidden]
        public Dictionary<string, object> AsyncDataDictionary { get; set; }

        public Dictionary<string, object> ProduceAsyncData(string outcomePath)
        {
            // A cached result is returned for any outcome path without checking the path again.
            if (this.AsyncDataDictionary != (Dictionary<string, object>)null)
                return this.AsyncDataDictionary;

            Dictionary<string, object> outputDictionary = new Dictionary<string, object>();

            if (OutputType == FileOutputType.FileReference)
            {
                // Uploads only for file-reference output and only on a required or optional
                // scenario; every other case returns an empty dictionary.
                if ((RequiredOnOutputs != null && (Array.IndexOf(RequiredOnOutputs, outcomePath) != -1)) ||
                    ((OptionalOnOutputs != null) && (Array.IndexOf(OptionalOnOutputs, outcomePath) != -1)))
                {
                    var client = SilverServices.FileReferenceService;
                    FileUpload fileUpload = null;
                    // The control is read through the dispatcher because this method works with UI
                    // elements that are touched through SilverDispatcher.Send.
                    SilverDispatcher.Send(() =>
                    {
                        fileUpload = this.TypedContent;
                    });

                    if (fileUpload != null)
                    {
                        FileInfo file = fileUpload.SelectedFile;
                        if (file != null)
                        {
                            SilverDispatcher.Send(() => { TypedContent.ProgressBarVisiblity = Visibility.Visible; });
                            // Starts a server-side upload with the file name and length, the
                            // length cast to int; the returned reference's Size drives the chunk
                            // loop below.
                            FileReference fileReference = client.StartUpload(SilverServices.Context, file.Name, (int)file.Length, DateTime.Now);
                            if (fileReference != null)
                            {
                                try
                                {
                                    using (Stream stream = file.OpenRead())
                                    {
                                        using (BinaryReader reader = new BinaryReader(stream))
                                        {
                                            // The whole file is read into memory first, and then
                                            // sent in chunks of at most 50000 bytes.
                                            byte[] bytes = new byte[file.Length];
                                            reader.Read(bytes, 0, bytes.Length);
                                            int size = 50000;
                                            int cursor = 0;
                                            int remaining = fileReference.Size;
                                            bool lastUpload = false;
                                            double currentSize = 0;
                                            // For a 120000-byte file, chunks of 50000, 50000 and
                                            // 20000 are sent. The last one sets lastUpload, and
                                            // FinishUpload follows it. Progress is reported before
                                            // currentSize grows, so the values are 0, about 41.7
                                            // and about 83.3 percent.
                                            for (int i = cursor; i < fileReference.Size; i += size)
                                            {
                                                if (remaining <= size)
                                                {
                                                    size = remaining;
                                                    lastUpload = true;
                                                }
                                                var s = new byte[size];
                                                Array.ConstrainedCopy(bytes, i, s, 0, size);
                                                client.UploadChunk(SilverServices.Context, fileReference.Id, s);
                                                if (lastUpload)
                                                {
                                                    client.FinishUpload(SilverServices.Context, fileReference.Id);
                                                }
                                                // Copies into locals so each dispatched lambda
                                                // captures the values of this iteration, not later
                                                // ones.
                                                double cSsize = currentSize;
                                                double fSize = fileReference.Size;
                                                SilverDispatcher.Send(() => { TypedContent.ProgressBarValue = ((cSsize / fSize) * 100); });
                                                remaining = remaining - size;
                                                currentSize += size;

                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The error is shown to the user and rethrown, so no result is
                                    // cached or returned after a failed upload.
                                    NorbeTix.UI.Dialogs.MessageDialog.Error(ex.Message);
                                    throw;
                                }

                                outputDictionary.Add(DataName, fileReference);
                                // Stores a copy, not the returned dictionary itself, as the cache
                                // for later calls.
                                this.AsyncDataDictionary = new Dictionary<string, object>(outputDictionary);

                            }
                        }
                    }
                }
            }

            return outputDictionary;

        }

        #endregion
        #region IRuntimeValidationProvider Members

        /// <summary>
        /// Runs only when a required list exists and the output is Bytes or FileData. It adds a
        /// blocker for a picked file whose size in whole kilobytes exceeds MaxFileSize (for
        /// example, 2,000,000 bytes gives 1953 KB against 1024) and another for a zero-length file.
        /// </summary>
        public ValidationIssue[] GetRuntimeValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (this.RequiredOnOutputs != null)
            {
                if (this.OutputType == FileOutputType.Bytes ||
                this.OutputType == FileOutputType.FileData)
                {
                    FileData fileData = TypedContent.GetFileData();
                    if (fileData != null)
                    {
                        if ((fileData.Contents.LongCount() / 1024) > this.MaxFileSize)
                        {
                            issues.Add(new ValidationIssue(this, "File size is greater than MaxFileSize", null, DecisionsFramework.BreakLevel.Blocker));
                        }
                        if (fileData.Contents.Length == 0)
                        {
                            issues.Add(new ValidationIssue(this, String.Format("{0} is empty.Please upload a valid file", fileData.FileName), null, DecisionsFramework.BreakLevel.Blocker));
                        }
                    }
                }
            }
            return issues.ToArray();
        }

        #endregion
        #region IRuntimeValidationRulesProvider Members

        /// <summary>
        /// Names of the form's custom rules, with null rules and blank names skipped; empty when no
        /// form surface is provided.
        /// </summary>
        [PropertyHidden]
        public string[] AllRules
        {
            get
            {
                var form = this.GetProvidedStuff<ISilverFormSurface>();
                if (form == null)
                    return new string[0];
                return (from r in form.CustomRules ?? new NorbeTix.UI.Forms.FormCustomRule[0] where r != null && !string.IsNullOrWhiteSpace(r.RuleName) select r.RuleName).ToArray();
            }
        }

        /// <summary>
        /// True when the hosting form has at least one custom rule entry; this shows or hides the
        /// rule picker on this component.
        /// </summary>
        [PropertyHidden]
        public bool FormHasRules
        {
            get
            {
                var form = this.GetProvidedStuff<ISilverFormSurface>();
                if (form == null)
                    return false;
                return (form.CustomRules ?? new NorbeTix.UI.Forms.FormCustomRule[0]).Count() > 0;
            }
        }
        #endregion
    }

    [SilverComponent("File Upload Area")]
    public class SilverFileUploadArea : SilverFileUpload
    {
        TextBlock tb = new TextBlock();
        /// <summary>
        /// Requests a 160 by 140 area. The design-mode and runtime-mode checks are separate, and
        /// each replaces the content with its own text block. At runtime, the text reports that the
        /// area is not supported in Silverlight.
        /// </summary>
        public SilverFileUploadArea()
        {
            this.RequestedHeight = 140;
            this.RequestedWidth = 160;
            if (this.IsInDesignMode)
            {
                TextBlock tb = new TextBlock();
                tb.Text = "File Upload Area";
                this.Content = tb;

            }

            if (this.IsInRuntimeMode)
            {
                TextBlock tb = new TextBlock();
                tb.Text = "File Upload Area, not supported in Silverlight";
                tb.TextWrapping = TextWrapping.Wrap;
                this.Content = tb;

            }
        }
    }
}
