/*
 * A form component that shows a compact tag editor and either presets its tags at design time or
 * fills them from form input data at run time. The current tags are handed out on the outcome
 * paths the designer chose. Property setters push tag changes into the hosted view through the
 * OnPropertyChanged override. The Required and Optional outcome lists are kept apart by their own
 * setters, and the Not Used list is computed from whatever neither of them holds. Outcome path
 * names come from the parent form through FillOutcomePaths. Read, Save and ReadComplete restore
 * the selections and clear stale static tags after loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using NorbeTix.UI.Core;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Controls;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Tagging;
using DecisionsFramework.Utilities;

namespace Welnotec.Components
{
    [SilverComponent("CompactTag")]
    public class SilverCompactTag : ContentBase<CompactTagsView>, ISilverFormDataProducer, ISilverFormDataConsumer, IRuntimeValidationProvider, IReadComplete
    {
        /// <summary>
        /// Read by the LabelAttributes getter, which passes it to base.GetLabelAttributes together
        /// with the stored attributes to pick the effective label style.
        /// </summary>
        private bool useFormFont = false;
        /// <summary>
        /// Decides whether ProduceData and OutcomeScenarios use plain tag strings or TagData
        /// objects; the default gives strings.
        /// </summary>
        private CompactTagOutputType outputType = CompactTagOutputType.Tags;

        #region Serialized Info
        /// <summary>
        /// One name serves both the consumed input key and the produced output key.
        /// </summary>
        private string dataName;
        private bool staticInput;
        /// <summary>
        /// Static tag list entered at design time; it is kept in step with TagsData, which adds a
        /// note per tag.
        /// </summary>
        private string[] tags;
        private Dictionary<string, string> tagsData;

        private LabelAttributes labelAttributes;
        /// <summary>
        /// These three arrays are persisted by hand in Save and Read under fixed keys, not through
        /// the property attributes.
        /// </summary>
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;
        private string[] paths;
        /// <summary>
        /// Cache refreshed from the parent form on every OutcomePaths read; it is not persisted.
        /// </summary>
        private string[] outcomePaths;

        //Tag restriction
        private bool restrictedTagsOnly;
        private string restrictByType;

        // css Classes
        string controlCssClass;
        string textBoxCssClass;
        string buttonCssClass;
        string dropDownListCssClass;
        #endregion

        /// <summary>
        /// Default designer footprint of 600 by 30.
        /// </summary>
        public SilverCompactTag() : base(new Size(600, 30))
        {

        }

        public override void Initialize()
        {
            base.Initialize();
            // Hands the view this component's id, type names and the static Tags, which can be
            // null when no static tags were set.
            this.TypedContent.Initialize(this.ComponentId.ToString(), typeof(SilverCompactTag).FullName, typeof(SilverCompactTag).Name, this.Tags);
        }

        public override void Read(ReadStream stream)
        {
            // The base state is read first, and the three keys match the ones Save writes, so a
            // saved component round-trips its outcome selections.
            base.Read(stream);
            this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
            this.paths = stream.GetValue<string[]>("Paths");
        }
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", this.requiredOnOutputs);
            stream.Add("OptionalOnOutputs", this.optionalOnOutputs);
            stream.Add("Paths", this.paths);
        }

        #region Properties

        #region Data Properties

        [WritableValue]
        [PropertyClassificationAttribute(2, "Data Name", "Data")]
        public override string DataName
        {
            get
            {
                // Never returns null, so dictionary lookups in ConsumeData and ProduceData get a
                // string key.
                return this.dataName ?? string.Empty;
            }
            set
            {
                // InputData and OutcomeScenarios both embed the data name, so their change is
                // raised too.
                this.dataName = value ?? string.Empty;
                this.OnPropertyChanged("DataName");
                this.OnPropertyChanged("InputData");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassificationAttribute(1, "Static Input", "Data")]
        public virtual bool StaticInput
        {
            get
            {
                return this.staticInput;
            }
            set
            {
                this.staticInput = value;
                this.OnPropertyChanged("StaticInput");
                // Turning static input off drops both tag stores, which clears the view through
                // OnPropertyChanged. Turning it back on keeps whatever was there.
                if (!this.staticInput)
                {
                    this.Tags = null;
                    this.TagsData = null;
                }
                this.OnPropertyChanged("InputData");
            }
        }

        [PropertyHidden]
        [WritableValue]
        public string[] Tags
        {
            get
            {
                return this.tags;
            }
            set
            {
                this.tags = value;
                this.OnPropertyChanged("Tags");
            }
        }
        [WritableValue]
        [FormTagsEditor]
        [PropertyClassification(1, "Tags", new[] { "Data" })]
        [PropertyHiddenByValue("StaticInput", true, false)]
        public Dictionary<string, string> TagsData
        {
            get
            {
                // Lazily builds the dictionary from Tags only when none exists and Tags has
                // entries, giving each tag a null note. For example, Tags {"a","b"} yields {a:
                // null, b: null}.
                if (this.tagsData == null && this.Tags != null && this.Tags.Length > 0)
                {
                    if (this.tagsData == null)
                        this.tagsData = new Dictionary<string, string>();
                    foreach (string tag in this.Tags)
                    {
                        this.tagsData.Add(tag, null);
                    }
                }
                return this.tagsData;
            }
            set
            {
                this.tagsData = value;
                this.OnPropertyChanged("TagsData");
            }
        }
        #endregion Data Properties

        #region Form Set-Up Properties
        [PropertyHidden]
        public string[] Paths
        {
            get
            {
                // Callers such as FillOutcomePaths compare Length, so a null field is turned into
                // an empty array here.
                if (this.paths == null)
                {
                    return new string[0];
                }
                return this.paths;
            }
            set
            {
                this.paths = value;
                this.OnPropertyChanged("Paths");
            }
        }

        [PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                // Reading this property has a side effect: it re-queries the parent form and may
                // raise an OutcomePaths change. The setter ignores its value.
                FillOutcomePaths();
                return this.outcomePaths;
            }
            set
            {
            }
        }

        [PropertyClassification(3, "Required Outcome Scenarios", "Data")]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] RequiredOnOutputs
        {
            get
            {
                return this.requiredOnOutputs;
            }
            set
            {
                // The equality check and the count checks below stop the two setters from calling
                // each other forever.
                if (ArrayUtilities.AreEqual<string>(this.requiredOnOutputs, value))
                    return;

                this.requiredOnOutputs = value;
                this.OnPropertyChanged("RequiredOnOutputs");

                // check each new required path isn't in optionals and remove it
                List<string> newOptionals = new List<string>(this.optionalOnOutputs ?? new string[0]);
                foreach (string path in this.requiredOnOutputs ?? new string[0])
                {
                    if (newOptionals.Contains(path))
                        newOptionals.Remove(path);
                }
                // A change in count is the only signal that something was removed. List.Remove
                // drops one occurrence per matching path.
                if ((this.optionalOnOutputs ?? new string[0]).Length != newOptionals.Count) // if there was a change
                    this.OptionalOnOutputs = newOptionals.ToArray(); // set optionals without each on required

                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }
        [PropertyClassification(4, "Optional Outcome Scenarios", "Data")]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get
            {
                return this.optionalOnOutputs;
            }
            set
            {
                if (ArrayUtilities.AreEqual<string>(this.optionalOnOutputs, value))
                    return;

                this.optionalOnOutputs = value;
                this.OnPropertyChanged("OptionalOnOutputs");
                this.OnPropertyChanged("UseAdditionalOutputProperties");

                // Mirror of the Required setter: a path made optional is taken out of Required.
                List<string> newRequireds = new List<string>(this.requiredOnOutputs ?? new string[0]);
                foreach (string path in this.optionalOnOutputs ?? new string[0])
                {
                    if (newRequireds.Contains(path))
                        newRequireds.Remove(path);
                }
                if ((this.requiredOnOutputs ?? new string[0]).Length != newRequireds.Count)
                    this.RequiredOnOutputs = newRequireds.ToArray();

                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }
        [PropertyClassification(5, "Not Used Outcome Scenarios", "Data")]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Derived rather than stored. With outcome paths [Done, Cancel, Back], Required
                // [Done] and Optional [Cancel], the result is [Back].
                string[] usedPaths = (this.optionalOnOutputs ?? new string[0]).Concat(this.requiredOnOutputs ?? new string[0]).ToArray();
                return (this.OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // The assigned value is treated as the set of paths to take out of both lists;
                // paths not in it keep their current selection.
                List<string> newRequireds = new List<string>(this.requiredOnOutputs ?? new string[0]);
                List<string> newOptionals = new List<string>(this.optionalOnOutputs ?? new string[0]);
                foreach (string path in value ?? new string[0])
                {
                    if (newRequireds.Contains(path))
                        newRequireds.Remove(path);
                    if (newOptionals.Contains(path))
                        newOptionals.Remove(path);
                }
                if ((this.requiredOnOutputs ?? new string[0]).Length != newRequireds.Count)
                    this.RequiredOnOutputs = newRequireds.ToArray();
                if ((this.optionalOnOutputs ?? new string[0]).Length != newOptionals.Count)
                    this.OptionalOnOutputs = newOptionals.ToArray();

                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }
        #endregion Form Set-Up Properties

        #region Main Properties
        /// <summary>
        /// Defines if we should restrict tags
        /// </summary>
        [PropertyClassification(1, "Restrict Tags", "Restricted Tags Only")]
        [WritableValue]
        public bool RestrictedTagsOnly
        {
            get
            {
                return this.restrictedTagsOnly;
            }
            set
            {
                this.restrictedTagsOnly = value;
                this.OnPropertyChanged("RestrictedTagsOnly");
            }
        }

        /// <summary>
        /// Absolute Type of tags
        /// </summary>
        [PropertyHiddenByValue("RestrictedTagsOnly", true, false)]
        [PropertyClassification(1, "Restrict Tags", "Restricted Tags Only")]
        [WritableValue]
        [AbstractEntityTypePickerEditor]
        public string RestrictByType
        {
            get
            {
                return this.restrictByType;
            }
            set
            {
                this.restrictByType = value;
                this.OnPropertyChanged("RestrictByType");
            }
        }
        #endregion



        #region Styling Properties
        [WritableValue]
        [PropertyClassification(10, "Output Data Type", "Data")]
        public CompactTagOutputType OutPutDataType
        {
            get
            {
                return this.outputType;
            }
            set
            {
                this.outputType = value;
                this.OnPropertyChanged("OutPutDataType");
            }
        }
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // Whether the stored attributes or the form font apply is decided by the base
                // helper from useFormFont.
                return base.GetLabelAttributes(this.useFormFont, this.labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }
            set
            {
                // LabelAttributes is listed because its getter depends on useFormFont.
                this.ChangeProperty(ref this.useFormFont, value,
                    new[] { "UseFormFont", "LabelAttributes" });
            }
        }

        #region Styling Properties
        [WritableValue]
        [PropertyClassification(-6, "Control Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Combobox)]
        public string ControlCssClass
        {
            get
            {
                return this.controlCssClass;
            }
            set
            {
                this.controlCssClass = value;
                this.OnPropertyChanged("ControlCssClass");
            }
        }
        [WritableValue]
        [PropertyClassification(-5, "TextBox Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Combobox)]
        public string TextBoxCssClass
        {
            get
            {
                return this.textBoxCssClass;
            }
            set
            {
                this.textBoxCssClass = value;
                this.OnPropertyChanged("TextBoxCssClass");
            }
        }
        [WritableValue]
        [PropertyClassification(-5, "Button Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Combobox)]
        public string ButtonCssClass
        {
            get
            {
                return this.buttonCssClass;
            }
            set
            {
                this.buttonCssClass = value;
                this.OnPropertyChanged("ButtonCssClass");
            }
        }
        [WritableValue]
        [PropertyClassification(-5, "DropDownList Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Combobox)]
        public string DropDownListCssClass
        {
            get
            {
                return this.dropDownListCssClass;
            }
            set
            {
                this.dropDownListCssClass = value;
                this.OnPropertyChanged("DropDownListCssClass");
            }
        }
        #endregion Styling Properties


        #endregion Styling Properties
        #endregion

        #region Events
        /// <summary>
        /// Bridges designer property changes to the hosted view. Each push uses the restriction
        /// settings current at that moment, and changing RestrictedTagsOnly or RestrictByType alone
        /// does not re-push.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "Tags")
            {
                // Tags carry no notes, so each TagData gets only its Tag. A null Tags clears the
                // view with an empty array.
                this.TypedContent.SetTagsData((this.Tags ?? new string[0]).Select(t => new TagData() { Tag = t }).ToArray(), this.RestrictedTagsOnly, this.RestrictByType);
            }
            else if (e.PropertyName == "TagsData")
            {
                var list = new List<TagData>();
                // A null TagsData is walked as an empty dictionary, so the view is cleared rather
                // than left as it was.
                foreach (KeyValuePair<string, string> kvp in this.TagsData ?? new Dictionary<string, string>())
                {
                    list.Add(new TagData()
                    {
                        Tag = kvp.Key,
                        TagNote = kvp.Value
                    });
                }
                this.TypedContent.SetTagsData(list.ToArray(), this.RestrictedTagsOnly, this.RestrictByType);
            }
        }
        #endregion

        #region ISilverFormDataConsumer Members
        public DataDescription[] InputData
        {
            get
            {
                // With static input no input is declared. Otherwise a single string input is
                // declared under the raw field, which, unlike DataName, can be null.
                return this.StaticInput ? null : new DataDescription[] { new DataDescription(typeof(string), this.dataName, true, false, true) };
            }
        }

        public void ConsumeData(IDictionary<string, object> data)
        {
            if (!this.StaticInput)
            {
                // Only runs when input is not static. The value is cast to a string array, and a
                // null value leaves the view unchanged.
                if (data.ContainsKey(DataName))
                {
                    object input = data[DataName];
                    if (input != null)
                        this.TypedContent.SetTagsData(((string[]) input).Select(t => new TagData() { Tag = t }).ToArray(), this.RestrictedTagsOnly, this.RestrictByType);
                }
            }
        }

        #endregion

        #region ISilverFormDataProducer Members

        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            var outputDataPairs = new Dictionary<string, object>();

            // Output is produced only for paths listed as Required or Optional; any other path
            // gets an empty dictionary.
            if ((this.RequiredOnOutputs != null && (Array.IndexOf(this.RequiredOnOutputs, outcomePath) != -1)) ||
                (this.OptionalOnOutputs != null && (Array.IndexOf(this.OptionalOnOutputs, outcomePath) != -1)))
            {
                if (this.OutPutDataType == CompactTagOutputType.Tags)
                {
                    var tagsData = this.TypedContent.GetCurrentTags();
                    // A null from the view becomes an empty array, so consumers of the output
                    // never see null.
                    outputDataPairs.Add(this.DataName, tagsData ?? new string[0]); 
                }
                else
                {
                    var tagsData = this.TypedContent.GetCurrentTagDatas();
                    outputDataPairs.Add(this.DataName, tagsData ?? new TagData[0]);
                } 
            }
            return outputDataPairs;

        }

        public void FillOutcomePaths()
        {
            // Without a parent form, outcomePaths keeps its previous value, which may be null.
            ISilverForm parentForm = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<ISilverForm>(this);
            if (parentForm == null)
                return;

            this.outcomePaths = parentForm.OutboundScenarioNames;

            bool same = true;
            // Changes are detected by count alone. When the count matches, paths keeps its stored
            // value and no change is raised.
            if (this.Paths.Length != parentForm.OutboundScenarioNames.Length)
            {
                same = false;
                this.paths = parentForm.OutboundScenarioNames;
            }
            // The notification fires only when the count differed above.
            if (this.outcomePaths.Length >= 0 && !same)
            {
                this.OnPropertyChanged("OutcomePaths");
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var scenarios = new List<OutcomeScenarioData>();
                // A blank data name produces no scenarios, because the outputs need a name.
                if (!string.IsNullOrWhiteSpace(this.DataName))
                {
                    foreach (string path in this.RequiredOnOutputs ?? new string[0])
                    {
                        // Each required path declares one output of the chosen type. It differs
                        // from the optional form below only in the fourth DataDescription
                        // argument.
                        scenarios.Add(new OutcomeScenarioData(path,
                            new DataDescription[] { this.OutPutDataType == CompactTagOutputType.Tags
                                ? new DataDescription(new DecisionsNativeType(typeof(string)), this.DataName, true, true, false)
                                : new DataDescription(new DecisionsNativeType(typeof(TagData)), this.DataName, true, true, false) }));
                    }
                    // Except skips optional paths that are also required, so no path is declared
                    // twice.
                    foreach (string path in (this.OptionalOnOutputs ?? new string[0]).Except(this.RequiredOnOutputs ?? new string[0]))
                    {
                        scenarios.Add(new OutcomeScenarioData(path,
                            new DataDescription[] { this.OutPutDataType == CompactTagOutputType.Tags
                                ? new DataDescription(new DecisionsNativeType(typeof(string)), this.DataName, true, false, false)
                                : new DataDescription(new DecisionsNativeType(typeof(TagData)), this.DataName, true, false, false) }));
                    }
                }
                return scenarios.ToArray();
            }
        }

        #endregion

        /// <summary>
        /// Design-time checks: the data name must be set, and at least one outcome path must be
        /// selected when the form has any.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());

            if (string.IsNullOrEmpty(this.DataName))
            {
                issues.Add(new ValidationIssue(this, "Property DataName must be supplied", null, BreakLevel.Fatal, "DataName"));
            }

            // Outcome scenarios

            if (ArrayUtilities.IsEmpty(this.OutcomePaths))
            {
                // Both selection lists are flagged, so the editor marks each of them.
                issues.Add(new ValidationIssue(this.OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "RequiredOnOutputs"));
                issues.Add(new ValidationIssue(this.OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "OptionalOnOutputs"));
            }
            else
            {
                //check that something is selected in either of the boxes 
                if (ArrayUtilities.IsEmpty(this.RequiredOnOutputs) && ArrayUtilities.IsEmpty(this.OptionalOnOutputs))
                {
                    // Attached to NotUsedOnOutputs, the list the designer picks from.
                    issues.Add(new ValidationIssue(this.RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Fatal, "NotUsedOnOutputs"));
                }
            }

            return issues.ToArray();
        }
        #region IReadComplete Members

        /// <summary>
        /// Runs after loading. It repeats the StaticInput setter's clearing so that tags saved
        /// while static input was on are not pushed into a non-static view.
        /// </summary>
        public void ReadComplete()
        {
            if (!this.StaticInput)
            {
                this.Tags = null;
                this.TagsData = null;
            }
        }

        #endregion

        #region IRuntimeValidationProvider Members

        public ValidationIssue[] GetRuntimeValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            // The check applies whenever the required array exists, even when it is empty, and
            // reports the data name when the view holds no tags.
            if (this.requiredOnOutputs != null)
            {
                string[] tags = this.TypedContent.GetCurrentTags();
                if (!tags.Any())
                    issues.Add(new ValidationIssue(this, string.Format("'{0}' must be specified", this.DataName)));
            }

            return issues.ToArray();
        }

        #endregion
    }
}
