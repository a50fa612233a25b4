/*
 * Provides a form component that shows a property editor over one object and hands that object
 * back to the flow on the form's outbound paths. Its input comes either from a named data item of
 * a chosen type, wrapped in a reflection-based context, or from a string provider id that opens a
 * remote context, and InputDataFrom selects between the two. ConsumeData must run before
 * ProduceData, because it stores the object that ProduceData later returns. Outbound path names
 * are read lazily from the hosting form and split into required, optional and unused lists that
 * are kept apart, and OutcomeScenarios turns those lists into typed outputs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Properties;
using System.Linq;
using S = NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Utilities;

namespace Welnotec.Components
{
    [SilverComponent("Property Grid")]
    [ValidationRules]
    public class SilverPropertyGrid
        : ContentBase<ContextEditor>,
          ISilverFormDataProducer,
          ISilverFormDataConsumer,
          IRuntimeValidationProvider,
          IConfigurableComponent,
          ISilverFormSubmittableDataProducer
    {
        /// <summary>
        /// Path names the user marked required or optional; the setters of RequiredOnOutputs and
        /// OptionalOnOutputs strip shared entries from the other list, and Read and Save store both
        /// explicitly.
        /// </summary>
        string[] requiredOnOutputs = null;
        string[] optionalOnOutputs = null;
        DecisionsType type = null;
        string inputDataName = null;
        string outputDataName = null;
        /// <summary>
        /// Set by ConsumeData in InputData mode and handed out as the same reference by
        /// ProduceData; it stays null until ConsumeData runs.
        /// </summary>
        object editedObject = null;
        DataFrom dataFrom = DataFrom.InputData;
        string providerIdDataName = null;
        /// <summary>
        /// paths keeps the last form path list seen by FillOutcomePaths, while outcomePaths holds
        /// the current list and stays null until a hosting form is found.
        /// </summary>
        string[] paths;
        string[] outcomePaths;
        string cssClass;

        /// <summary>
        /// Restores the same three keys that Save writes, after the base state, so the key strings
        /// in both methods must match.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
            this.type = stream.GetValue<DecisionsType>("Type");
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", this.requiredOnOutputs);
            stream.Add("OptionalOnOutputs", this.optionalOnOutputs);
            stream.Add("Type", this.type);
        }

        [WritableValue]
        [PropertyClassification(0, "Input Data From", new string[] { "Input Data" })]
        public DataFrom InputDataFrom
        {
            get
            {
                return this.dataFrom;
            }
            // InputData and OutcomeScenarios are announced as well, because both getters return
            // different results depending on this mode.
            set
            {
                this.dataFrom = value;
                this.OnPropertyChanged("InputDataFrom");
                this.OnPropertyChanged("InputData");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "ContextProviderId Data Name", new string[] { "Input Data" })]
        [PropertyHiddenByValue("InputDataFrom", DataFrom.ContextProviderId, false)]
        public string ContextProviderIdDataName
        {
            get
            {
                return this.providerIdDataName;
            }
            // InputData is announced too, since in provider-id mode it describes a string input
            // under this name.
            set
            {
                this.providerIdDataName = value;
                this.OnPropertyChanged("ContextProviderIdDataName");
                this.OnPropertyChanged("InputData");
            }
        }
        
        [WritableValue]
        [PropertyClassification(1, "Type", new string[] { "Input Data" })]
        [DecisionsTypePickerEditor(true)]
        [PropertyHiddenByValue("InputDataFrom", DataFrom.InputData, false)]
        public DecisionsType Type
        {
            get { return this.type; }
            // InputData and OutcomeScenarios both build their descriptions from this type, so both
            // are announced.
            set
            {
                this.type = value;
                this.OnPropertyChanged("Type"); 
                this.OnPropertyChanged("InputData");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Input Data Name", new string[] { "Input Data" })]
        [PropertyHiddenByValue("InputDataFrom", DataFrom.InputData, false)]
        public string InputDataName
        {
            get { return this.inputDataName; }
            set
            {
                this.inputDataName = value;
                this.OnPropertyChanged("InputDataName");
                this.OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Output Data Name", new string[] { "Output Data" })]
        [PropertyHiddenByValue("InputDataFrom", DataFrom.InputData, false)]
        public string OutputDataName
        {
            get { return this.outputDataName; }
            // OutcomeScenarios is empty while this name is blank, so it is announced on every
            // change.
            set
            {
                this.outputDataName = value;
                this.OnPropertyChanged("OutputDataName");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHidden]
        public string[] Paths
        {
            // Never returns null, so callers can read Length directly.
            get { return paths == null ? new string[0] : paths; }
            set
            {
                paths = value;
                base.OnPropertyChanged("Paths");
            }
        }

        [PropertyHidden]
        public string[] OutcomePaths
        {
            // Each read pulls the list from the hosting form again and may raise a change
            // notification; with no form the last stored value, possibly null, is returned.
            get
            {
                this.FillOutcomePaths();
                return outcomePaths;
            }
            // Assigned values are discarded; the list only ever comes from the form.
            set
            {}
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.AdhocDropDown)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        [PropertyClassification(3, "Required Outcome Scenarios", new string[] { "Output Data" })]
        [DecisionsFramework.Design.Properties.Attributes.StringList("OutcomePaths", "no outcome paths")]
        public string[] RequiredOnOutputs
        {
            get { return this.requiredOnOutputs; }
            // Unchanged values return early, which also ends the mutual calls between this setter
            // and OptionalOnOutputs.
            set
            {
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value))
                    return;

                this.requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");
                // Removes the new required paths from the optional list. Example: with optional
                // [A,B], setting required to [A] leaves optional [B].
                List<string> optionalOnOutputs = new List<string>(this.optionalOnOutputs ?? new string[0]);
                foreach (string p in this.requiredOnOutputs ?? new string[0])
                {
                    if (optionalOnOutputs.Contains(p))
                        optionalOnOutputs.Remove(p);
                }
                // The optional list is reassigned only when something was removed. In the example
                // its setter then finds nothing of [B] in required [A], so the calls stop.
                if ((this.optionalOnOutputs ?? new string[0]).Length != optionalOnOutputs.Count)
                    this.OptionalOnOutputs = optionalOnOutputs.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(4, "Optional Outcome Scenarios", new string[] { "Output Data" })]
        [DecisionsFramework.Design.Properties.Attributes.StringList("OutcomePaths", "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get { return this.optionalOnOutputs; }
            set
            {
                // Mirrors RequiredOnOutputs: equal arrays return at once, which bounds the
                // back-and-forth between the two setters.
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value))
                    return;

                this.optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");
                // Removes the new optional paths from the required list, so that a path moved to
                // optional is no longer required.
                List<string> requiredOnOutputs = new List<string>(this.requiredOnOutputs ?? new string[0]);
                foreach (string p in this.optionalOnOutputs ?? new string[0])
                {
                    if (requiredOnOutputs.Contains(p))
                        requiredOnOutputs.Remove(p);
                }
                if ((this.requiredOnOutputs ?? new string[0]).Length != requiredOnOutputs.Count)
                    this.RequiredOnOutputs = requiredOnOutputs.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(5, "Not Used Outcome Scenarios", new string[] { "Output Data" })]
        [DecisionsFramework.Design.Properties.Attributes.StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Unused paths are the form's paths that appear in neither list. Example: paths
                // [A,B,C], required [A], optional [C] gives [B].
                string[] usedPaths = (this.optionalOnOutputs ?? new string[0]).Concat(this.requiredOnOutputs ?? new string[0]).ToArray();
                return (this.OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // Each assigned path is removed from both lists, and each list is reassigned only
                // when it shrank. Example: required [A,B] and value [B] leave required [A].
                List<string> requiredOnOutputs = new List<string>(this.requiredOnOutputs ?? new string[0]);
                List<string> optionalOnOutputs = new List<string>(this.optionalOnOutputs ?? new string[0]);
                foreach (string p in value ?? new string[0])
                {
                    if (requiredOnOutputs.Contains(p))
                        requiredOnOutputs.Remove(p);
                    if (optionalOnOutputs.Contains(p))
                        optionalOnOutputs.Remove(p);
                }

                if ((this.requiredOnOutputs ?? new string[0]).Length != requiredOnOutputs.Count)
                    this.RequiredOnOutputs = requiredOnOutputs.ToArray();
                if ((this.optionalOnOutputs ?? new string[0]).Length != optionalOnOutputs.Count)
                    this.OptionalOnOutputs = optionalOnOutputs.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        public SilverPropertyGrid()
            : base(new Size(300, 300))
        {
        }

        // MAP
        public OutcomeScenarioData[] OutcomeScenarios
        {
            // Provider-id mode, a blank output name or a missing type all yield no scenarios.
            get
            {
                if (this.InputDataFrom == DataFrom.ContextProviderId)
                    return new OutcomeScenarioData[0];
                if (string.IsNullOrWhiteSpace(this.OutputDataName) || (this.Type == null))
                    return new OutcomeScenarioData[0];
                DataDescription dd = new DataDescription(this.Type, this.OutputDataName);
                List<OutcomeScenarioData> output = new List<OutcomeScenarioData>();
               
                if (this.RequiredOnOutputs != null)
                {
                    foreach (string s in this.RequiredOnOutputs)
                    {
                        // Required paths use the flag pair false,false on their description.
                        output.Add(new OutcomeScenarioData(s, new DataDescription(this.Type, this.OutputDataName, false, false)));
                    }
                }

                if (this.OptionalOnOutputs != null)
                {
                    // Except also drops duplicate names, and it skips any path that is in the
                    // required list; these optional paths use the flag pair false,true.
                    foreach (string s in this.OptionalOnOutputs.Except(this.RequiredOnOutputs ?? new string[0]))
                    {
                        output.Add(new OutcomeScenarioData(s, new DataDescription(this.Type, this.OutputDataName, false, true)));
                    }
                }
                
                return output.ToArray();
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Shows the editor expanded and without its own OK and Cancel buttons.
            this.TypedContent.EditorType = DecisionsFramework.ServiceLayer.Actions.Common.PropertyEditorType.Expanded;
            this.TypedContent.ShowOkCancelButtons = false;
        }

        public void FillOutcomePaths()
        {
            // Without a hosting form nothing changes, so OutcomePaths keeps its last value.
            ISilverForm form = this.GetProvidedStuff<ISilverForm>();
            if (form == null)
                return;
            this.outcomePaths = form.OutboundScenarioNames;
            bool same = true;
            // Only the path counts are compared; paths is replaced and OutcomePaths announced only
            // when the count differs.
            if (Paths.Length != form.OutboundScenarioNames.Length)
            {
                same = false;
                this.paths = form.OutboundScenarioNames;
            }

            if (outcomePaths.Length >= 0 && !same)
            {
                base.OnPropertyChanged("OutcomePaths");
            }
        }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // An empty InputDataName leaves the editor without a new context.
            if (this.InputDataFrom == DataFrom.InputData)
            {
                if (!string.IsNullOrEmpty(this.InputDataName))
                {
                    // The dictionary indexer throws when the key is absent, and a present null
                    // value is turned into a BusinessRuleException naming the input.
                    this.editedObject = data[this.InputDataName];
                    if (this.editedObject == null)
                        throw new BusinessRuleException(string.Format("Data passed to {0} [Property Grid] is null", this.InputDataName));
                    this.TypedContent.SetContextBuilder(new KnownContextBuilder(new DecisionsFramework.Design.Properties.ReflectionContextProvider(this.editedObject)));
                }
            }
            else
            {
                // The value is cast to string, and a null or empty id leaves the editor without a
                // remote context.
                string providerId = (string)data[this.ContextProviderIdDataName];
                if (!string.IsNullOrEmpty(providerId))
                {
                    this.TypedContent.SetContextBuilder(new RemoteContextBuilder(providerId, false));
                }
            }
        }

        // DATA

        public DataDescription[] InputData
        {
            get
            {
                // Holds at most one entry: the typed object in InputData mode or the string
                // provider id otherwise, and only once its name is set.
                List<DataDescription> data = new List<DataDescription>();
                if (this.InputDataFrom == DataFrom.InputData)
                { 
                    if (this.Type != null && !string.IsNullOrWhiteSpace(this.InputDataName))
                        data.Add(new DataDescription(this.Type, this.InputDataName));
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(this.ContextProviderIdDataName))
                        data.Add(new DataDescription(new DecisionsNativeType(typeof(string)), this.ContextProviderIdDataName));
                }
                return data.ToArray();
            }
        }

        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            // The same object is returned whatever outcomePath is asked for; provider-id mode
            // yields an empty dictionary.
            Dictionary<string, object> output = new Dictionary<string, object>();

            if (this.InputDataFrom == DataFrom.InputData)
            {
                if (this.Type != null & !string.IsNullOrEmpty(this.OutputDataName))
                {
                    output.Add(this.OutputDataName, this.editedObject);
                }
            }
            
            return output;
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Starts from the base issues and treats a null result as none.
            List<ValidationIssue> validationIssues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

            if (this.InputDataFrom == DataFrom.InputData)
            {
                if (string.IsNullOrEmpty(this.OutputDataName))
                    validationIssues.Add(new ValidationIssue(this, "Output Data Name must be specified", "", BreakLevel.Fatal, "OutputDataName"));
            
                if (string.IsNullOrEmpty(this.InputDataName))
                    validationIssues.Add(new ValidationIssue(this, "Input Data Name must be specified", "", BreakLevel.Fatal, "InputDataName"));

                if (this.Type == null)
                    validationIssues.Add(new ValidationIssue(this, "Type must be specified", "", BreakLevel.Fatal, "Type"));
            }
            else
            {
                if (string.IsNullOrEmpty(this.ContextProviderIdDataName))
                    validationIssues.Add(new ValidationIssue(this, "ContextProviderId Data Name must be specified", "", BreakLevel.Fatal, "ContextProviderIdDataName"));
            }

            // Reading OutcomePaths here also refreshes the path list from the form; with no paths,
            // both selection lists are flagged instead of the need to pick one.
            if (ArrayUtilities.IsEmpty(this.OutcomePaths))
            {
                validationIssues.Add(new ValidationIssue(this.OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "RequiredOnOutputs"));
                validationIssues.Add(new ValidationIssue(this.OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "OptionalOnOutputs"));
            }
            else
            {
                // At least one path has to be required or optional, so the issue is attached to
                // the unused-paths list.
                if (ArrayUtilities.IsEmpty(this.RequiredOnOutputs) && ArrayUtilities.IsEmpty(this.OptionalOnOutputs))
                {
                    validationIssues.Add(new ValidationIssue(this.RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Fatal, "NotUsedOnOutputs"));
                }
            }

            return validationIssues.ToArray();
        }

        public void Configure(ISilverContext context, Dictionary<string, object> data)
        {
            // Hides the OK and Cancel buttons again at configuration time, as Initialize also
            // does.
            this.TypedContent.ShowOkCancelButtons = false;
        }

        public ValidationIssue[] GetRuntimeValidationIssues()
        {
            // Runtime checks come from the editor's current state, not from this component's
            // settings.
            return this.TypedContent.GetCurrentValidationIssues();
        }

        public void Submit()
        {
            // Nothing is submitted until ConsumeData has given the editor a context.
            if (this.TypedContent.Context != null)
            this.TypedContent.Context.Submit();
        }
    }   
}
