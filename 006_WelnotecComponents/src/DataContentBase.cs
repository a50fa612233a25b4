using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Forms;
using DecisionsFramework.Utilities;

namespace Welnotec.Components {
    /// <summary>
    /// Base class for data-bound content controls. Provide both the native content control type (CT) and the datatype (DT) to create a
    /// eligible data component.
    /// </summary>
    /// <typeparam name="CT">The content control that is to be used, and to extend the capabilities of.</typeparam>
    /// <typeparam name="DT">The type of data that is to be exchanged.</typeparam>
    [Writable]
    public abstract class DataContentBase<CT, DT> : ContentBase<CT>, ISilverFormDataProducerEx, ISilverFormDataConsumer, IRuntimeValidationProvider, IRuntimeValidationRulesProvider
        where CT : FrameworkElement, new() {
        // Data settings
        #region Data properties
        private bool staticInput;
        private string dataName;
        private bool outputOnly;
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;
        private string valueRequiredMessage;
        private bool getRequiredFromInputData;
        private DT defaultValue;
        private string[] paths;
        private string[] outcomePaths;
        private string[] validationRules;
        private string[] actionType;

        #endregion

        /// <summary>
        /// Resolves some difficulties with data deserialization.
        /// </summary>
        /// <param name="stream">The read stream provided by the deserializer.</param>
        public override void Read(DecisionsFramework.Design.ConfigurationStorage.ReadStream stream)
        {
            // The two outcome lists are read explicitly by name after the base data. Save writes
            // them under the same keys, and both must stay in step.
            base.Read(stream);
            // Assigned to the fields directly, so the setters' disjointness rules and
            // notifications do not run during load.
            requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
        }

        /// <summary>
        /// Resolves some difficulties with data serialization.
        /// </summary>
        /// <param name="stream">The write stream provided by the serializer.</param>
        public override void Save(DecisionsFramework.Design.ConfigurationStorage.WriteStream stream)
        {
            // Keys must match those in Read, or saved selections are lost on reload.
            base.Save(stream);
            stream.Add("RequiredOnOutputs", requiredPromoted ? consumedRequiredOnOutputs : requiredOnOutputs);
            stream.Add("OptionalOnOutputs", optionalOnOutputs);
        }
        
        /// <summary>
        /// Obtains and sets the content control's value contained by this component, casted to
        /// the corresponding data type (DT). The setter should reject values that cannot be converted to the proper native type 
        /// of the control.
        /// Note that String.Empty defaults should be closely regarded, if possible, as null and String.Empty might behave
        /// in different manners in a data flow.
        /// </summary>
        protected abstract DT GetValue();
        protected abstract void SetValue(DT value);

        #region Form properties

        /// <summary>
        /// Gets or sets a value indicating whether the value of this form component is static.
        /// </summary>
        [PropertyClassification(100, "Static Input", "Common Properties")]
        [WritableValue]
        public virtual bool StaticInput
        {
            get
            {
                return staticInput;
            }

            set
            {
                // InputData depends on this flag, so its change is announced too.
                ChangeProperty(ref staticInput, value, new string[] { "StaticInput", "InputData" });
            }
        }

        /// <summary>
        /// Gets or sets the name of this component.
        /// </summary>
        /// <remarks>
        /// This string identifier is used within the flow model both as input and as result
        /// for this component.
        /// </remarks>
        [WritableValue]
        [PropertyClassification(101, "Data Name", "Common Properties")]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            get
            {
                return dataName;
            }

            set
            {
                // ChangeProperty returns true only on an actual change, so renaming runs once per
                // new data name.
                if(base.ChangeProperty(ref dataName, value, new string[] { "DataName", "InputData", "OutcomeScenarios" }))
                {
                    // The component name follows the data name only while it is still the default
                    // or ends in "[default]", e.g. "Age [default]". A name the user typed is kept.
                    if (this.ComponentName == defaultComponentName || this.ComponentName.EndsWith(String.Format("[{0}]", defaultComponentName))) { 
                        this.ComponentName = String.Format("{0} [{1}]", value, defaultComponentName);
                    }
                }
            }
        }

        /// <summary>
        /// Indicates whether this component is not to receive any data at any time.
        /// </summary>
        [WritableValue]
        [PropertyClassification(102, "Output only", "Common Properties")]
        public virtual bool OutputOnly
        {
            get
            {
                return outputOnly;
            }

            set
            {
                // InputData also depends on OutputOnly, so it is re-announced together with it.
                ChangeProperty(ref outputOnly, value, new string[] { "OutputOnly", "InputData" });
            }
        }

        /// <summary>
        /// Gets or sets the value shown in this control by default (when runtime data is not present).
        /// </summary>
        [WritableValue]
        [PropertyClassification(102, "Default Value", "Common Properties")]
        public virtual DT DefaultValue
        {
            get
            {
                return defaultValue;
            }

            set
            {
                defaultValue = value;
                OnPropertyChanged("DefaultValue");
            }
        }

        /// <summary>
        /// Gets the literally named properties that will be exposed as the output scenarios of this data component
        /// for which data will be present if any data is present at all on the output stream.
        /// </summary>
        [PropertyClassification(103, "Required Outcome Scenarios", "Common Properties")]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] RequiredOnOutputs
        {
            get
            {
                return requiredOnOutputs;
            }

            set
            {
                // Equal arrays return early. This ends the mutual updates between
                // RequiredOnOutputs and OptionalOnOutputs, which would otherwise keep calling each
                // other.
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value)) return;

                requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");

                // A name may be either required or optional, never both. Any name newly made
                // required is removed from the optional list, e.g. required {A,B} with optional
                // {B,C} leaves optional {C}.
                List<string> newOptionals = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (var newReq  in requiredOnOutputs ?? new string[0]) {
                    if (newOptionals.Contains(newReq)) newOptionals.Remove(newReq);
                }

                // The optional list is reassigned only when removals actually happened, so the
                // nested setter runs only when there is something to change.
                if ((optionalOnOutputs ?? new string[0]).Length != newOptionals.Count) OptionalOnOutputs = newOptionals.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        /// <summary>
        /// Gets the literally-named properties that will be exposed as the output scenarios of this data component
        /// which need not be present on the scenario even if data is present on the stream.
        /// </summary>
        [PropertyClassification(104, "Optional Outcome Scenarios", "Common Properties")]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get
            {
                return optionalOnOutputs;
            }

            set
            {
                if(ArrayUtilities.AreEqual(optionalOnOutputs, value)) return;

                optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");

                // Mirror of the RequiredOnOutputs setter: names made optional are removed from the
                // required list, keeping the two lists disjoint.
                List<string> newRequireds = new List<string>(requiredOnOutputs ?? new string[0]);
				foreach (var newOpt in optionalOnOutputs ?? new string[0]) {
					if(newRequireds.Contains(newOpt)) newRequireds.Remove(newOpt);
				}

                if ((requiredOnOutputs ?? new string[0]).Length != newRequireds.Count) RequiredOnOutputs = newRequireds.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        /// <summary>
        /// Gets or sets the outcome scenarios that will not be exposed on this DataContent at all, even if present in the flow.
        /// </summary>
        [PropertyClassification(105, "Not Used Outcome Scenarios", "Common Properties")]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // NotUsedOnOutputs is derived, not stored. It holds every form outcome path that
                // is in neither list, e.g. paths {A,B,C} with required {A} give {B,C}.
                string[] usedPaths = (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }

            set
            {
                // Setting NotUsedOnOutputs only removes the given names from both lists. Names
                // left out of the value are not added back, so they do not become used again.
                List<string> newRequireds = new List<string>(requiredOnOutputs ?? new string[0]);
                List<string> newOptionals = new List<string>(optionalOnOutputs ?? new string[0]);

                foreach (var notUsedp in value ?? new string[0]) {
                    if(newRequireds.Contains(notUsedp)) newRequireds.Remove(notUsedp);
                    if(newOptionals.Contains(notUsedp)) newOptionals.Remove(notUsedp);
                }

                if ((requiredOnOutputs ?? new string[0]).Length != newRequireds.Count) RequiredOnOutputs = newRequireds.ToArray();
                if ((optionalOnOutputs ?? new string[0]).Length != newOptionals.Count) OptionalOnOutputs = newOptionals.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHidden]
        public bool UseAdditionalOutputProperties {
            get {
                // True only when at least one optional scenario is selected. It drives the
                // visibility of GetRequiredFromInputData and VariableName.
                return optionalOnOutputs != null && optionalOnOutputs.Length > 0;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to get the required value from the runtime data.
        /// </summary>
        [WritableValue]
        [PropertyClassification(6, "Get required from input data", "Data")]
        [PropertyHiddenByValue("UseAdditionalOutputProperties", false, true)]
        public bool GetRequiredFromInputData {
            get {
                return getRequiredFromInputData;
            }

            set {
                if(value == getRequiredFromInputData) return;

                getRequiredFromInputData = value;
                OnPropertyChanged("GetRequiredFromInputData");
            }
        }

        /// <summary>
        /// Gets the name of the input variable that makes the optional outcome scenarios required.
        /// </summary>
        /// <remarks>
        /// The setter ignores any value, so the name stays read-only.
        /// </remarks>
        [PropertyEditor("Welnotec.Editors.DisplayStringEditor, Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DisplayStringEditor")]
        [PropertyClassification(7, "Variable name", "Data")]
        [PropertyHiddenByValue("GetRequiredFromInputData", false, true)]
        [PropertyHiddenByValue("UseAdditionalOutputProperties", false, true)]
        public string VariableName {
            get {
                // Derived from DataName, e.g. a DataName of "Age" gives "Age required"; this is
                // the input variable name ConsumeData looks up.
                return String.Format("{0} required", DataName ?? "name");
            }

            set {
            }
        }

        /// <summary>
        /// Gets or sets the error message to show when the value of this component is not present.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string ValueRequiredMessage {
            get {
                return valueRequiredMessage;
            }
            set {
                valueRequiredMessage = value;
                OnPropertyChanged("ValueRequiredMessage");
            }
        }

        /// <summary>
        /// Gets or sets the outbound scenario names last taken from the hosting form.
        /// </summary>
		[PropertyHidden]
		public string[] Paths
		{
			get
			{
				return paths ?? new string[0];
			}

			set
			{
				paths = value;
				base.OnPropertyChanged("Paths");
			}
		}

        /// <summary>
        /// Gets the outbound scenario names of the hosting form, sorted. The literal name "OutcomePaths"
        /// is used by the string list editors of the outcome scenario properties.
        /// </summary>
        [PropertyHidden]
        public string[] OutcomePaths {
            get {
                FillOutcomePaths();
                // Sorted so the outcome path editors list names in a stable order, whatever order
                // the form reports them in.
                return (outcomePaths ?? new string[0]).OrderBy(k => k).ToArray();
            }

            set {
                // nothing to do
            }
        }

        /// <summary>
        /// Indicates whether the "custom rules" (sometimes called "outcome scenarios") feature is available for this
        /// component.
        /// </summary>
        [PropertyHidden]
        public virtual bool SupportsValidationRules
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Validation
        /// <summary>
        /// Indicates all available custom rules by name. The custom rules are selected by the component designer within a
        /// data component when exposing this data component to the form designer.
        /// </summary>
        [PropertyHidden]
        public string[] AllRules
        {
            get
            {
                var surface = Extenders.GetProvidedStuff<ISilverFormSurface>(this);
                if (surface == null) return new string[] { };
				// Rules that are null or have blank names are skipped. No form surface means no
				// rules.
				return (surface.CustomRules ?? new FormCustomRule[0]).Where(r => r != null && !string.IsNullOrWhiteSpace(r.RuleName)).Select(r => r.RuleName).ToArray();
            }
        }

        /// <summary>
        /// Indicates whether the hosting form design-time interface offers custom rules ("outcome"/"validation" scenarios).
        /// </summary>
        [PropertyHidden]
        public bool FormHasRules
        {
            get
            {
                var surface = Extenders.GetProvidedStuff<ISilverFormSurface>(this);
                if (surface == null) return false;
                // Controls the visibility of RunCustomRulesOnValueChange, which is hidden when the
                // form has no custom rules.
                return (surface.CustomRules ?? new FormCustomRule[0]).Count() > 0;
            }
        }

        /// <summary>
        /// Indicates which validation "scenarios" ("outcomes"/"custom rules") are to be used to run the component validations
        /// on change.
        /// </summary>
        [WritableValue]
        [PropertyClassification(8, "Run Rules On Change", "Data")]
        [PropertyHiddenByValue("FormHasRules", false, true)]
        [StringList("AllRules")]
        public string[] RunCustomRulesOnValueChange
        {
            get
            {
                // Components that do not support validation rules always report an empty list,
                // whatever is stored.
                return SupportsValidationRules ? validationRules : new string[0];
            }

            set
            {
                validationRules = value;
                OnPropertyChanged("RunCustomRulesOnValueChange");
            }
        }

        /// <summary>
        /// Gets or sets the setting indicating whether to use the validation settings specified on the form (if any) or
        /// a component-specific setting.
        /// </summary>
        [WritableValue]
        [PropertyClassification(9, "Control Validation Settings", "View", "Validations")]
        public ControlValidationSetting FormValidationSetting { get; set; }
        #endregion
       
        public virtual SilverFormEvent[] ProvidedEvents {
            get {
                return new SilverFormEvent[]{SilverFormEvents.ValueChanged, SilverFormEvents.Exit};
            }
        }

        /// <summary>
        /// Baseline for change detection. ValueChanged is raised only when the control's value
        /// differs from this by object.Equals.
        /// </summary>
        DT lastSetValue = default(DT);
        /// <summary>
        /// Set to false by the first ConsumeData, whichever branch it takes.
        /// </summary>
        private bool isFirstConsume = true;
        private string[] consumedRequiredOnOutputs;
        private bool requiredPromoted;

        /// <summary>The name the form designer gives a new component of this kind (GetDefaultName).</summary>
        private string defaultComponentName
        {
            get { return this.GetDefaultName(); }
        }

        public DataContentBase(Size defaultSize) :
            base(defaultSize)
        {
            // As in Silverlight, the focus leaving the inner control is the component's focus loss (WPF calls
            // OnLostFocus only for the element that had the focus itself).
            this.AddHandler(LostFocusEvent, new RoutedEventHandler((s, e) => { if (e.OriginalSource != this) CheckNewValue(SilverFormEvents.Exit); }), true);
        }

        // Data component processing

        /// <summary>
        /// Gets the data to be mapped as inputs to the node's data flow.
        /// </summary>
        public virtual DataDescription[] InputData
        {
            get
            {
                List<DataDescription> result = new List<DataDescription>();
                // Output-only and static components declare no input for their value. The boolean
                // "required" variable is still declared when enabled.
                if(!OutputOnly) {
                    if (!StaticInput) {
                        bool isThreeState = false;
                        Type theType = typeof(DT);
                        // A Nullable<T> data type is described as its inner type flagged
                        // three-state, e.g. bool? becomes bool with isThreeState true.
                        if (theType.IsGenericType && theType.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                            theType = theType.GetGenericArguments()[0];
                            isThreeState = true;
                        }

                        result.Add(new DataDescription(theType, this.dataName, false, isThreeState, true));
                    }
                }

                // The extra boolean input exists only while optional scenarios are selected and
                // GetRequiredFromInputData is on. ConsumeData reads it under the same condition.
                if (UseAdditionalOutputProperties && GetRequiredFromInputData) {
                    result.Add(new DataDescription(new DecisionsNativeType(typeof(bool)), VariableName));
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Handles data consumption for static input, output-only, and standard value consumption.
        /// </summary>
        /// <param name="data">Requested value.</param>
        public virtual void ConsumeData(IDictionary<string, object> data)
        {
            if (requiredPromoted) {
                requiredOnOutputs = consumedRequiredOnOutputs;
                requiredPromoted = false;
            }
            if (UseAdditionalOutputProperties && GetRequiredFromInputData) {
                object value;
                if (data.TryGetValue(VariableName, out value)) {
                    // The unboxing cast throws if the input variable holds anything other than a
                    // bool.
                    if ((bool)value) {
                        // A true flag promotes every optional scenario to required for this run.
                        // The field is written directly, bypassing the RequiredOnOutputs setter,
                        // so no change notifications are raised and the optional list is left as
                        // it is. The designed list is kept aside and restored on the next consume.
                        consumedRequiredOnOutputs = requiredOnOutputs;
                        requiredPromoted = true;
                        requiredOnOutputs = (requiredOnOutputs ?? new string[0]).Concat((optionalOnOutputs ?? new string[0]).Except(requiredOnOutputs ?? new string[0])).ToArray();
                    }
                }
            }

            // Normal value consumption (no-static-input solution)
            if (!string.IsNullOrEmpty(DataName))
            { 
                object val;
                if (data.TryGetValue(DataName, out val)) {
                    // Conduct proper type resolution for the object of the value
                    object result = val;
                    // For a Nullable<T> data type the incoming value is converted to the inner
                    // type, e.g. an Int64 of 5 becomes Int32 5 for int?. Values that are not
                    // IConvertible pass through unchanged, and the cast to DT below throws if
                    // their type does not match.
                    if (typeof(DT).IsNullable()) {
                        Type rawType = typeof(DT).GetInnerType();
                        result = (val is IConvertible) ? Convert.ChangeType(val, rawType, null) : result;
                    } else {
                        // Convert.ChangeType throws on a failed conversion, e.g. the string "abc"
                        // into an int, so an unconvertible input value stops this method.
                        result = (val is IConvertible) ? Convert.ChangeType(val, typeof(DT), null) : val;
                    }

                    // Only the first consume takes the incoming value as the baseline in
                    // lastSetValue without raising events, so loading the form never reports a
                    // change; later consumes go through CheckNewValue and can raise ValueChanged.
                    if (isFirstConsume) { // On form load the value should be the value of the data field
                        isFirstConsume = false;
                        if (result != null)
                        {
                            SetValue(lastSetValue = (DT)result);
                        }
                        else SetValue(lastSetValue);
                    } else {
                        // A null result keeps the control on the last value seen instead of
                        // clearing it, so CheckNewValue sees a change only when the value differs
                        // from that baseline.
                        SetValue(result == null ? lastSetValue : (DT)result);
						CheckNewValue();
                    } 
                    // Returning here skips the default-value fallback below whenever the data name
                    // is present in the input.
                    return;
                } 
            }
            // Otherwise, fall back to the default value.
            
            isFirstConsume = false;
            if(DefaultValue != null)
            {
                lastSetValue = DefaultValue;
                SetValue(lastSetValue);
            }
        }
        
        /// <summary>
        /// Gets the outcome scenarios provided by this authoring time component. 
        /// The returned data describes what to expect from this at runtime.
        /// </summary>
        public virtual OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                DataDescription data;

                // Scenarios are listed in required-then-optional order. With no data name or no
                // selected scenario, the component describes no outcomes at all.
                var componentName = DataName;
                var componentOutputNames = new List<string>();
					if(RequiredOnOutputs !=null && requiredOnOutputs.Length>0) componentOutputNames.AddRange(RequiredOnOutputs);
					if(OptionalOnOutputs !=null && optionalOnOutputs.Length>0) componentOutputNames.AddRange(OptionalOnOutputs);
                var scenarioNames = componentOutputNames.ToArray();

                if (String.IsNullOrEmpty(componentName) || scenarioNames.Length == 0) return new OutcomeScenarioData[0];
                else {
                    bool isThreeState = false;
                    Type theType = typeof(DT);
                    // A Nullable<T> type is described by its inner type. It is three-state unless
                    // the component is a SilverCheckBox, whose own IsThreeState setting decides.
                    if (theType.IsGenericType && theType.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                        theType = theType.GetGenericArguments()[0];
                        object self = this;
                        isThreeState = self is SilverCheckBox ? (self as SilverCheckBox).IsThreeState : true;
                    }
                    data = new DataDescription(theType, componentName, false, isThreeState, false);

                    // Filter out any outcomes that are not in available scenarios
                    var surface = Extenders.GetProvidedStuff<ISilverForm>(this);
                    // Selected names that are no longer exit paths of the hosting form are
                    // dropped. When no form is provided, the selection is returned unfiltered.
                    if (surface != null) {
                        HashSet<string> exitPoints = new HashSet<string>(surface.OutboundScenarioNames ?? new string[0]);
                        scenarioNames = scenarioNames.Where(path => exitPoints.Contains(path)).ToArray();
                    }
                    return scenarioNames.Select(path => new OutcomeScenarioData(path, new DataDescription[] { data })).ToArray();
                }
            }
        }

        /// <summary>
        /// Gets data produced on a requested outcome path at design time.
        /// </summary>
        public virtual Dictionary<string, object> ProduceData(string outcomePath)
        {
            var result = new Dictionary<string, object>();
			if (!String.IsNullOrWhiteSpace(DataName) ){
                // A value is produced only on paths selected as required or optional, and a null
                // value is left out of the result.
                if ((RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1) || (OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1)) {
                    var val = GetValue();
                    if (val != null)
                    {
                        result.Add(DataName, val);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets required data produced at runtime on an array of outcome paths.
        /// </summary>
        public virtual Dictionary<string, Dictionary<string, object>> ProduceData(string[] outcomePaths)
        {
            var result = new Dictionary<string, Dictionary<string, object> >();
            if (!String.IsNullOrWhiteSpace(DataName)) {
                var val = GetValue();
                // Unlike the single-path overload, the value is added even when it is null, for
                // every selected path.
                var appliableOutcomePaths = (outcomePaths ?? new string[0]).Where(p => (RequiredOnOutputs ?? new string[0]).Contains(p) || (OptionalOnOutputs ?? new string[0]).Contains(p)).ToArray();
                
                foreach (var outcomePath in outcomePaths)
                {
                    if (!appliableOutcomePaths.Contains(outcomePath))
                    { 
                        continue;
                    }
                    
                    result[outcomePath] = new Dictionary<string, object>();
                    result[outcomePath][DataName] = val;
                }
            }
            return result;
        }

        // Validation

        /// <summary>
        /// Gets issues with the design-time configuration of this component.
        /// </summary>
        public override DecisionsFramework.ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>();
            if (string.IsNullOrEmpty(DataName))
            {
                result.Add(new ValidationIssue(DataName, "Data Name cannot be empty", null, BreakLevel.Fatal, "DataName"));
            }
            // "Title" is rejected because it can clash with the form's own title.
            if (DataName != null && DataName.Equals("Title")) {
                result.Add(new ValidationIssue(DataName, "Data Name should not be Title, because this can conflict with the form title itself.", "DataName cannot be Title", BreakLevel.Fatal, "DataName"));
            }

            // Property-editor-supporting maximum-size validation
            if (SetMaxSize)
            {
                // NaN counts as unset, so enabling a maximum size requires a value no smaller than
                // the current size; equal values pass.
                if (Double.IsNaN(RequestedMaxWidth) || RequestedMaxWidth < RequestedWidth)
                {
                    result.Add(new ValidationIssue(RequestedMaxWidth, "Maximum Width should be greater than Width", null, BreakLevel.Fatal, "RequestedMaxWidth"));
                }

                if (Double.IsNaN(RequestedMaxHeight) || RequestedMaxHeight < RequestedHeight)
                {
                    result.Add(new ValidationIssue(RequestedMaxHeight, "Maximum Height should be greater than Height", null, BreakLevel.Fatal, "RequestedMaxHeight"));
                }
            }

            // Property-editor-supporting minimum-size validation
            if (SetMinSize)
            {
                // NaN counts as unset, so enabling a minimum size requires a value no larger than
                // the current size; equal values pass.
                if (Double.IsNaN(RequestedMinWidth) || RequestedMinWidth > RequestedWidth)
                {
                    result.Add(new ValidationIssue(RequestedMinWidth, "Minimum Width should be less than Width", null, BreakLevel.Fatal, "RequestedMinWidth"));
                }

                if (Double.IsNaN(RequestedMinHeight) || RequestedMinHeight > RequestedHeight)
                {
                    result.Add(new ValidationIssue(RequestedMinHeight, "Minimum Height should be less than Height", null, BreakLevel.Fatal, "RequestedMinHeight"));
                }
            }

            // The same issue is raised on both lists so that each property editor shows it.
            if (ArrayUtilities.IsEmpty(OutcomePaths))
            {
                result.Add(new ValidationIssue(OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "RequiredOnOutputs"));
                result.Add(new ValidationIssue(OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "OptionalOnOutputs"));
            }
            else
            {
                // The issue is attached to NotUsedOnOutputs because all paths currently sit there.
                if (ArrayUtilities.IsEmpty(RequiredOnOutputs) && ArrayUtilities.IsEmpty(OptionalOnOutputs))
                {
                    result.Add(new ValidationIssue(RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Fatal, "NotUsedOnOutputs"));
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Populates this component's form outcome paths at design time.
        /// </summary>
        public void FillOutcomePaths()
        {
            var formSurface = Extenders.GetProvidedStuff<ISilverForm>(this);
            if (formSurface == null) return;

            // Paths keeps the last names seen so that a change of count raises OutcomePaths. A
            // change of names with the same count does not raise it.
            outcomePaths = formSurface.OutboundScenarioNames;
            var pathSame = true;
            if (Paths.Length != formSurface.OutboundScenarioNames.Length)
            {
                pathSame = false;
                paths = formSurface.OutboundScenarioNames;
            }

			if (outcomePaths.Length >= 0 && !pathSame)
			{
                OnPropertyChanged("OutcomePaths");
            }
        }
        // Runtime Validation

        /// <summary>
        /// Gets the runtime validation issues for this component; none by default.
        /// </summary>
        public virtual ValidationIssue[] GetRuntimeValidationIssues()
        {
            return new ValidationIssue[0];
        }

        #region Recognition of component change
        /// <summary>
        /// Raises the exit event (and a value change, if any) when the component loses focus.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Every focus loss raises Exit, and ValueChanged is added first only if the value
            // changed.
            CheckNewValue(SilverFormEvents.Exit);
        }

        /// <summary>
        /// Raises the value-changed event together with the given events when the value differs from the last one seen;
        /// otherwise raises only the given events.
        /// </summary>
        protected bool CheckNewValue(params SilverFormEvent[] eventsToSend)
        {
            DT tempValue = GetValue();

            // object.Equals handles nulls and boxed value types, e.g. two boxed 5s compare equal.
            if (!object.Equals(tempValue, lastSetValue))
            {
                lastSetValue = tempValue;
                // ValueChanged is always sent first, followed by the caller's events.
                SilverFormEvents.RaiseSilverFormEvents(this, new SilverFormEvent[] { SilverFormEvents.ValueChanged }.Concat(eventsToSend ?? new SilverFormEvent[0] ).ToArray());
                return true;
            }
            else
            {
                // With no change, the caller's events such as Exit are still raised; with none
                // given, nothing is raised.
                if (eventsToSend != null && eventsToSend.Length>0) SilverFormEvents.RaiseSilverFormEvents(this, eventsToSend);
                return false;
            }
        }

        /// <summary>
        /// Clears the validation issues shown for this component on the runtime form surface.
        /// </summary>
        protected virtual void RemoveValidation()
        {
            var surface = Extenders.GetProvidedStuff<ISilverRuntimeFormSurface>(this);
            if (surface == null) return;

			// Showing an empty issue list clears the display; surfaces without validation support
			// are skipped.
			if(surface is ISilverRuntimeFormValidationProvider) ((ISilverRuntimeFormValidationProvider)surface).ShowValidationIssues(this, new ValidationIssue[0]);
        }

        /// <summary>
        /// Gathers the most-applicable default error message for an object that has failed runtime validations that does
        /// not have a developer-created custom message.
        /// </summary>
        protected string GetRuntimeErrorMessage()
        {
            // An empty string stands in for a null DataName, e.g. "'' must be specified".
            return String.Format("'{0}' must be specified", DataName ?? "");
        }
        #endregion

    }
}
