/*
 * Hosts a property-grid editor that shows its first level as wizard steps, driven by separate next
 * and previous button components placed on the same form surface. At runtime ConsumeData takes
 * either an object from the form data or a context provider id, registers an editor on a
 * background thread, and then attaches a remote context builder back on the dispatcher. When the
 * form leaves by an outcome path, ProduceData hands on the editor id for string input, while
 * ProduceAsyncData fetches the edited object for form-value input. The setters of the required and
 * optional outcome lists keep the two lists disjoint, and OutcomeScenarios turns them into output
 * descriptions. Buttons are chosen by name from lists rebuilt from the surface, and assigning a
 * button raises an event that wires its Click to MoveNext or MovePrevious.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using Welnotec.Controls.Helpers;

namespace Welnotec.Components
{
    [SilverComponent("Wizard Property Grid")]
    [ValidationRules]
    public class SilverWizardPropertyGrid
        : ContentBase<NorbeTix.UI.Controls.PropertyGrid.ContextEditor>
        , ISilverFormDataProducer, IDataProducer, ISilverFormDataConsumer, IDataConsumer, IRuntimeValidationProvider, ISilverFormAsyncDataProducer, IConfigurableComponent
    {
        /// <summary>
        /// On load, the next-button name comes from the stored button component's name, and is
        /// read only when that key exists. The previous-button name comes from a plain string
        /// key.
        /// </summary>
        public override void Read(DecisionsFramework.Design.ConfigurationStorage.ReadStream stream)
        {
            base.Read(stream);
            requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
            type = stream.GetValue<DecisionsType>("Type");
            
            if(stream.ContainsValue("WizardNextButton"))
            {
                // Only the component's name is kept here; the wizardNextButton field is untouched
                // until WizardNextButton or NextButton is assigned.
                wizardNextButtonName = stream.GetValue<Welnotec.Components.SilverWizardNextButton>("WizardNextButton").ComponentName;
            }
            wizardPreviousButtonName = stream.GetValue<string>("PreviousButton");
           
        }

        /// <summary>
        /// Writes the outcome lists and the type under the same keys that Read loads them from.
        /// </summary>
        public override void Save(DecisionsFramework.Design.ConfigurationStorage.WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", requiredOnOutputs);
            stream.Add("OptionalOnOutputs", optionalOnOutputs);
            stream.Add("Type", type);
        }

        #region Properties

        [WritableValue]
        [PropertyClassification(0, "Input Data From", new string[] { "Input Data" })]
        public DataFrom InputDataFrom
        {
            get { return dataFrom; }
            set
            {
                // Switching the source changes which input InputData declares and which output
                // type OutcomeScenarios uses, so both are refreshed along with the property
                // itself.
                dataFrom = value;
                OnPropertyChanged("InputDataFrom");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Context ProviderId Data Name", new string[] { "Input Data" })]
        [PropertyHiddenByValue("InputDataFrom", DataFrom.InputString,false)]
        public string ContextProviderIdDataName
        {
            get { return providerIdDataName; }
            set
            {
                // Names the incoming value that ConsumeData casts to a string and registers as the
                // context provider id when the input is not a form value.
                providerIdDataName = value;
                OnPropertyChanged("ContextProviderIdDataName");
                OnPropertyChanged("InputData");

            }
        }

        [WritableValue]
        [PropertyClassification(1, "Type", new string[] { "Input Data" })]
        [DecisionsTypePickerEditor(true)]
        [PropertyHiddenByValue("InputDataFrom", DataFrom.FormValue, false)]
        public DecisionsType Type
        {
            get { return type; }
            set
            {
                // Used both as the declared input type and as the output type for form-value
                // input; while it is null in that mode, OutcomeScenarios is empty and
                // ProduceAsyncData returns nothing.
                type = value;
                OnPropertyChanged("Type");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Input Data Name", new string[] { "Input Data" })]
        [PropertyHiddenByValue("InputDataFrom", DataFrom.FormValue, false)]
        public string InputDataName
        {
            get { return inputDataName; }
            set
            {
                // Key under which ConsumeData reads the object to edit from the consumed data.
                inputDataName = value;
                OnPropertyChanged("InputDataName");
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue()]
        [PropertyClassification(0, "Output Data Name", new string[] { "Output Data" })]
        public string OutputDataName
        {
            get { return outputDataName; }
            set
            {
                // Name of the single output value on every outcome scenario; if it is null or
                // empty, OutcomeScenarios returns none and neither produce method adds an entry.
                outputDataName = value;
                OnPropertyChanged("OutputDataName");
                OnPropertyChanged("OutcomeScenarios");
            }
        }


        [PropertyHidden]
        public string[] Paths
        {
            get
            {
                // Holds the scenario names from the last fill that changed the count; returning an
                // empty array instead of null lets the Length comparison in FillOutcomePaths run
                // before the first fill.
                return paths == null ? new string[0] : paths;
            }
            set
            {
                paths = value;
                OnPropertyChanged("Paths");
            }
        }

        [PropertyHidden]
        public string[] OutcomePaths
        {
            // Each read goes back to the form, so the string-list editors see its current outbound
            // scenario names. If no form is provided, the last filled value, possibly null, is
            // returned. Assignments are discarded.
            get
            {
                // Fill the out come paths if we need to
                FillOutcomePaths();
                return outcomePaths;
            }
            set
            {
            }
        }

        [PropertyClassification(3, "Required Outcome Scenarios", new string[] { "Output Data" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] RequiredOnOutputs
        {
            get
            {
                return requiredOnOutputs;
            }
            set
            {
                // This equality check stops the two setters from calling each other without end:
                // each one reassigns the other only when that list's length changes, and an equal
                // assignment returns here.
                if (ArrayUtilities.AreEqual<string>(requiredOnOutputs, value))
                    return;

                requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");

                // Drops any newly required path from the optional list. Example: optional {A,B},
                // required set to {B}: optionalList becomes {A}, the lengths 2 and 1 differ, so
                // OptionalOnOutputs is set to {A}.
                List<string> optionalList = new List<string>(optionalOnOutputs ?? new string[] { });
                foreach (string path in requiredOnOutputs ?? new string[] { })
                {
                    if (optionalList.Contains(path))
                        optionalList.Remove(path);
                }

                // Going through the property raises its notifications. Its reverse pass then finds
                // nothing to remove from {B}, so RequiredOnOutputs is not assigned again.
                if ((optionalOnOutputs ?? new string[] { }).Length != optionalList.Count)
                    OptionalOnOutputs = optionalList.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");

            }
        }

        [PropertyClassification(4, "Optional Outcome Scenarios", new string[] { "Output Data" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get
            {
                return optionalOnOutputs;
            }
            set
            {
                // Mirrors RequiredOnOutputs: a path made optional leaves the required list, so the
                // latest choice for a path wins.
                if (ArrayUtilities.AreEqual<string>(optionalOnOutputs, value))
                    return;

                optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");

                List<string> requiredList = new List<string>(requiredOnOutputs ?? new string[] { });
                foreach (string path in optionalOnOutputs ?? new string[] { })
                {
                    if (requiredList.Contains(path))
                        requiredList.Remove(path);
                }

                if ((requiredOnOutputs ?? new string[] { }).Length != requiredList.Count)
                    RequiredOnOutputs = requiredList.ToArray();


                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");

            }
        }

        [PropertyClassification(5, "Not Used Outcome Scenarios", new string[] { "Output Data" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Computed, not stored: every outcome path that is in neither list. Example: paths
                // {A,B,C}, required {A}, optional {C} gives {B}.
                string[] usedPaths = (optionalOnOutputs ?? new string[] { }).Concat((requiredOnOutputs ?? new string[] { })).ToArray();
                return (OutcomePaths ?? new string[] { }).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // Listing a path here removes it from both the required and the optional list.
                // Paths missing from the value are not added anywhere, so shrinking this list
                // marks nothing as used.
                List<string> refil = new List<string>(requiredOnOutputs ?? new string[] { });
                List<string> optfil = new List<string>(optionalOnOutputs ?? new string[] { });

                foreach (string path in value ?? new string[] { })
                {
                    if (refil.Contains(path))
                        refil.Remove(path);

                    if (optfil.Contains(path))
                        optfil.Remove(path);
                }

                if ((requiredOnOutputs ?? new string[] { }).Length != refil.Count)
                    RequiredOnOutputs = refil.ToArray();

                if ((optionalOnOutputs ?? new string[] { }).Length != optfil.Count)
                    OptionalOnOutputs = optfil.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");

            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Dropdown, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Previous Button Visible On First Screen", new string[] { "Input Data" })]
        public bool PreviousButtonOnFirstScreen
        {
            get { return previousButtonOnFirstScreen; }
            set
            {
                // Read by Initialize and by MovePrevious on the first classification to decide
                // whether the previous button is shown there.
                previousButtonOnFirstScreen = value;
                OnPropertyChanged("PreviousButtonOnFirstScreen");
            }
        }

        [PropertyHidden]
        public string WizardNextButtonName
        {
            // Plain name holder. The NextButton accessors keep it equal to the selected button's
            // component name.
            get { return wizardNextButtonName; }
            set { wizardNextButtonName = value; }
        }
        [PropertyHidden]
        public string WizardPreviousButtonName
        {
            get
            {
                return wizardPreviousButtonName;
            }
            set
            {
                wizardPreviousButtonName = value;
            }
        }

        /// <summary>
        /// Raised only by the button setters, and only with a non-null button. The constructor
        /// subscribes the handlers that hook that button's Click.
        /// </summary>
        public event Action<SilverWizardNextButton> NextButtonSet;
        public event Action<SilverWizardPreviousButton> PreviousButtonSet;

        #endregion

        #region Data Process


        #region Output Data Process

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Output type is Type for form-value input and string otherwise, matching
                // ProduceData, which hands on the string editor id. Example: required {Save},
                // optional {Save, Skip}, output name Result gives Save with the required flags and
                // Skip with the optional flag.
                if (string.IsNullOrWhiteSpace(OutputDataName) || (InputDataFrom == DataFrom.FormValue && Type == null))
                    return new OutcomeScenarioData[0];


                DecisionsType outputType = null;
                if (InputDataFrom == DataFrom.FormValue)
                {
                    outputType = Type;
                }
                else
                {
                    outputType = (DecisionsNativeType)typeof(string);
                }

                List<OutcomeScenarioData> result = new List<OutcomeScenarioData>();

                foreach (string path in requiredOnOutputs ?? new string[] { })
                {
                    result.Add(new OutcomeScenarioData(path, new DataDescription(outputType, OutputDataName, false, false, false)));
                }

                //on basically means use in the context of this view.(as opposed to stored in context for later).
                foreach (string path in (optionalOnOutputs ?? new string[] { }).Except(requiredOnOutputs ?? new string[] { }))
                {
                    result.Add(new OutcomeScenarioData(path, new DataDescription(outputType, OutputDataName, false, true, false)));
                }

                return result.ToArray();
            }
        }

        #endregion

        #region Component Override

        public override void Initialize()
        {
            base.Initialize();

            // Hides the editor's own OK and Cancel buttons, because the separate wizard buttons
            // drive navigation.
            TypedContent.EditorType = PropertyEditorType.Simple;
            TypedContent.ShowOkCancelButtons = false;
            TypedContent.DisplayFirstLevelAsWizard = true;

            // Button state is changed only at runtime. This resets the next caption, which
            // MoveNext changes to DoneText on the last classification.
            if (WizardNextButton != null && this.EnvironmentState == SilverEnvironmentState.Runtime)
            {
                WizardNextButton.CurrentCaption = WizardNextButton.NextCaption;
            }
            if ((WizardPreviousButton != null) && (EnvironmentState == SilverEnvironmentState.Runtime))
            {
                if (PreviousButtonOnFirstScreen)
                    WizardPreviousButton.Visibility = Visibility.Visible;
                else
                    WizardPreviousButton.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        public void FillOutcomePaths()
        {
            // Without a provided form nothing changes, and the earlier paths stay in place.
            ISilverForm form = this.GetProvidedStuff<ISilverForm>();
            if (form == null)
                return;

            outcomePaths = form.OutboundScenarioNames;
            bool same = true;
            // same is false when the path count differs. In that case the
            // cached paths are updated and OutcomePaths listeners are notified. Only a change in
            // count is detected, not renamed paths.
            if (Paths.Length != form.OutboundScenarioNames.Length)
            {
                same = false;
                paths = form.OutboundScenarioNames;
            }

            if (outcomePaths.Length >= 0 && !same)
            {
                // Lets the string-list editors bound to OutcomePaths refresh their choices.
                OnPropertyChanged("OutcomePaths");
            }
        }
        #endregion

        /// <summary>
        /// Runtime checks go to the edit context behind the grid, which ConsumeData attaches, not
        /// to the designer rules in GetValidationIssues.
        /// </summary>
        public DecisionsFramework.ValidationIssue[] GetRuntimeValidationIssues()
        {
            // get all validation issues
            return TypedContent.Context.GetInvalidReasons(new string[0]);
        }

        #region Silverlight related.
        /// <summary>
        /// Set by ConsumeData's background work and read by both produce methods. It stays null
        /// until registration finishes, so output produced before then has no id and no fetched
        /// object.
        /// </summary>
        string editorId = null;


        public void ConsumeData(IDictionary<string, object> data)
        {
            if (InputDataFrom == DataFrom.FormValue)
            {
                // First we're going to request an edit context from the server
                // This needs to be done in a new thread.
                if (!string.IsNullOrEmpty(InputDataName))
                {
                    String contextId = null;
                    // Read and checked before any server call, so null input fails at once on the
                    // calling thread.
                    editedObject = data[InputDataName];

                    if (editedObject == null)
                        throw new BusinessRuleException(string.Format("Data passed to {0} [Property Grid] is null", InputDataName));


                    // Server calls run off the UI thread. contextId is known only after the first
                    // call returns, and the editor is then registered against it.
                    SilverDispatcher.StartSafeThread(() =>
                    {
                        FormEditServiceClient client = new FormEditServiceClient();
                        contextId = client.GetEditObjectContext(SilverServices.Context, new DataPair
                        {
                            Name = InputDataName,
                            OutputValue = editedObject
                        });

                        ContextProviderServiceClient serverClient = new ContextProviderServiceClient();

                        editorId = serverClient.RegisterEditor(SilverServices.Context, contextId);

                        // Send returns to the dispatcher because TypedContent is a UI control. An
                        // empty context id leaves the grid without a context builder.
                        SilverDispatcher.Send(() =>
                        {
                            if (!string.IsNullOrEmpty(contextId))
                                TypedContent.SetContextBuilder(new RemoteContextBuilder(contextId, false));
                        });
                    });
                }
            }
            else
            {
                // The cast throws if the value is not a string. A null value still goes to
                // RegisterEditor, but then no builder is attached.
                String contextProviderId = (string)data[ContextProviderIdDataName];
                SilverDispatcher.StartSafeThread(() =>
                    {
                        ContextProviderServiceClient serverClient = new ContextProviderServiceClient();
                        this.editorId = serverClient.RegisterEditor(SilverServices.Context, contextProviderId);
                        SilverDispatcher.Send(() =>
                        {
                            if (!string.IsNullOrEmpty(contextProviderId))
                            {
                                TypedContent.SetContextBuilder(new RemoteContextBuilder(contextProviderId,false));
                            }
                        });
                    });
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // Declares one input when its settings are complete and none otherwise. For
                // InputString the input is the provider id string.
                List<DataDescription> data = new List<DataDescription>();

                if (this.InputDataFrom == DataFrom.FormValue)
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
            // Runs synchronously. For form-value input it returns an empty dictionary, and the
            // value comes only from ProduceAsyncData.
            Dictionary<string, object> outputData = new Dictionary<string, object>();

            //If, we are editing a given string we pass that Id to the next guy so it can persist itself later
            //If we are populating an object through this component we save that on produce async
            if (InputDataFrom == DataFrom.InputString
                && !string.IsNullOrEmpty(OutputDataName))
            {
                outputData.Add(OutputDataName, editorId);
            }

            return outputData;
        }

        #endregion

        #region Async support
        public Dictionary<string, object> ProduceAsyncData(string outcomePath)
        {
            Dictionary<string, object> outputData = new Dictionary<string, object>();

            // Fetches the edited object from the server by editor id on the caller's thread.
            // Nothing is returned for InputString input or before an editor has been registered.
            if (InputDataFrom == DataFrom.FormValue && !string.IsNullOrWhiteSpace(editorId))
            {
                FormEditServiceClient formEditServiceClient = new FormEditServiceClient();

                DataPair dataPair = formEditServiceClient.GetEditedObject(SilverServices.Context, this.editorId);
                

                // A null reply from the server gives an empty dictionary rather than a null output
                // value.
                if (Type != null && !string.IsNullOrEmpty(OutputDataName)&& 
                    dataPair != null)
                {
                    outputData.Add(OutputDataName, dataPair.OutputValue);
                }
            }
            return outputData;
        }
        #endregion

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

            // The checks follow the two input modes: form-value input needs the input name, the
            // output name and the type, while string input needs only the provider id name.
            if(InputDataFrom == DataFrom.FormValue)
            { 
                if (string.IsNullOrEmpty(OutputDataName))
                    issues.Add(new ValidationIssue(this, "Output Data Name must be specified", "", BreakLevel.Fatal, "OutputDataName"));

                if (string.IsNullOrEmpty(InputDataName))
                    issues.Add(new ValidationIssue(this, "Input Data Name must be specified", "", BreakLevel.Fatal, "InputDataName"));

                if (Type == null)
                    issues.Add(new ValidationIssue(this, "Type must be specified", "", BreakLevel.Fatal, "Type"));
            }
            else
            {
                if (string.IsNullOrEmpty(ContextProviderIdDataName))
                    issues.Add(new ValidationIssue(this, "ContextProviderId Data Name must be specified", "", BreakLevel.Fatal, "ContextProviderIdDataName"));
            }

            // With no outcome paths, the issue is raised against both list properties so each
            // editor shows it.
            if (ArrayUtilities.IsEmpty(OutcomePaths))
            {
                issues.Add(new ValidationIssue(OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "RequiredOnOutputs"));
                issues.Add(new ValidationIssue(OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "OptionalOnOutputs"));
            }
            else
            {
                // There are outcome paths                
                if (ArrayUtilities.IsEmpty(RequiredOnOutputs) && ArrayUtilities.IsEmpty(OptionalOnOutputs))
                {
                    issues.Add(new ValidationIssue(RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Fatal, "NotUsedOnOutputs"));
                }
            }

            // Reading NextButton rescans the surface. If the form has no next buttons, the
            // selection is cleared and this issue is raised.
            if (string.IsNullOrEmpty(NextButton))
            {
                issues.Add(new ValidationIssue(this, " Wizard Next button must be selected", "", BreakLevel.Fatal, "NextButton"));
            }
            if (string.IsNullOrEmpty(PreviousButton))
            {
                issues.Add(new ValidationIssue(this, " Wizard Previous button must be selected", "", BreakLevel.Fatal, "PreviousButton"));
            }
            return issues.ToArray();
        }

        #region Private Variables
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;
        private DecisionsType type;
        private string inputDataName;
        private string outputDataName;
        private object editedObject;
        private DataFrom dataFrom;
        private string providerIdDataName;
        private string[] paths;
        private string[] outcomePaths;

        /// <summary>
        /// Names chosen in the designer. When a button component has been resolved, the getters
        /// overwrite these fields with its component name.
        /// </summary>
        private string nextButton;
        private string previousButton;
        /// <summary>
        /// Filled by Read and by the NextButton and PreviousButton accessors, which keep them in
        /// step with the selected names.
        /// </summary>
        private string wizardNextButtonName;
        private string wizardPreviousButtonName;

        private bool previousButtonOnFirstScreen;
        private string cssClass;
        #endregion

        #region Wizard Next Button

        SilverWizardNextButton wizardNextButton;

        /// <summary>
        /// Refilled by GetAllNextButtons on every read of NextButtonsList. The NextButton setter
        /// looks up the chosen name in it.
        /// </summary>
        List<SilverWizardNextButton> wizardNextButtonsList = new List<SilverWizardNextButton>();

        [PropertyHidden]
        public List<SilverWizardNextButton> WizardNextButtonsList
        {
            get
            {
                if (wizardNextButtonsList == null)
                    wizardNextButtonsList = new List<SilverWizardNextButton>();

                return wizardNextButtonsList;
            }
            set
            {
                wizardNextButtonsList = value;
            }
        }

        [WritableValue]
        [PropertyHidden]
        public SilverWizardNextButton WizardNextButton
        {
            get { return wizardNextButton; }
            set
            {
                // A non-null button raises NextButtonSet, which hooks its Click to MoveNext.
                // Assigning null raises no event.
                wizardNextButton = value;
                if (wizardNextButton != null && NextButtonSet != null)
                {
                    NextButtonSet(wizardNextButton);
                }
                OnPropertyChanged("NextButton");
            }
        }

        [PropertyHidden]
        public string[] NextButtonsList    //Used by the selectstringeditor
        {
            get { return GetAllNextButtons(); }
        }

        [PropertyClassification(0, "Next Button", new string[] { "Input Data" })]
        [SelectStringEditor("NextButtonsList", SelectStringEditorType.Dropdown, true)]
        public string NextButton
        {
            get
            {
                // Reading has side effects. NextButtonsList rescans the surface, and it is read
                // twice when non-empty. With no next buttons the selection is cleared; otherwise
                // the name is synced from the resolved component.
                if (NextButtonsList == null || NextButtonsList.Length == 0)
                {
                    nextButton = null;
                    wizardNextButton = null;
                }
                if (wizardNextButton != null)
                {
                    nextButton = wizardNextButton.ComponentName;
                    wizardNextButtonName = wizardNextButton.ComponentName;
                }
                return nextButton;
            }
            set
            {
                nextButton = value;
                wizardNextButtonName = value;

                // Uses the list from the last scan. If no component has the name, WizardNextButton
                // is set to null.
                if (!string.IsNullOrEmpty(nextButton))
                {
                    if (wizardNextButtonsList != null)
                    {
                        WizardNextButton = wizardNextButtonsList.Where(n => n.ComponentName == nextButton).FirstOrDefault();
                    }
                }
                OnPropertyChanged("NextButton");
            }
        }


        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            MoveNext();
        }

        public void MoveNext()
        {
            // Acts on the first WizardPropertyGridView found under the editor. Both
            // WizardNextButton and WizardPreviousButton must already be assigned, because they are
            // dereferenced without a check.
            var container = ControlTreeHelper.FindDownInTree(TypedContent, typeof(WizardPropertyGridView));
            if (container != null && container.Length > 0)
            {
                WizardPropertyGridView view = container[0] as WizardPropertyGridView;
                if (view != null)
                {
                    // On the last classification the done action runs before the view is asked to
                    // advance. After advancing, the previous button is shown. Example: with three
                    // classifications, moving from the second to the third sets the caption to
                    // DoneText, and the next click calls DoneButtonClick.
                    if (view.IsLastClassification())
                    {
                        WizardNextButton.DoneButtonClick();
                    }
                    view.MoveNext();
                    WizardPreviousButton.Visibility = Visibility.Visible;
                    if (view.IsLastClassification())
                    {
                        WizardNextButton.CurrentCaption = WizardNextButton.DoneText;
                    }
                }
            }
        }
        #endregion

        #region Wizard Previous Button

        SilverWizardPreviousButton wizardPreviousButton;

        List<SilverWizardPreviousButton> wizardPreviousButtonsList = new List<SilverWizardPreviousButton>();

        [PropertyHidden]
        public List<SilverWizardPreviousButton> WizardPreviousButtonsList
        {
            get
            {
                if (wizardPreviousButtonsList == null)
                    wizardPreviousButtonsList = new List<SilverWizardPreviousButton>();

                return wizardPreviousButtonsList;
            }
            set
            {
                wizardPreviousButtonsList = value;
            }
        }

        [WritableValue]
        [PropertyHidden]
        public SilverWizardPreviousButton WizardPreviousButton
        {
            get { return wizardPreviousButton; }
            set
            {
                wizardPreviousButton = value;
                if (wizardPreviousButton != null && PreviousButtonSet != null)
                {
                    PreviousButtonSet(wizardPreviousButton);
                }
                OnPropertyChanged("WizardPreviousButton");
            }
        }

        [PropertyHidden]
        public string[] PreviousButtonsList    //Used by the selectstringeditor
        {
            get { return GetAllPreviousButtons(); }
        }

        [WritableValue]
        [PropertyClassification(0, "Previous Button", new string[] { "Input Data" })]
        [SelectStringEditor("PreviousButtonsList", SelectStringEditorType.Dropdown, true)]
        public string PreviousButton
        {
            get
            {
                // Same side effects as the NextButton getter, using the rescanned previous-button
                // list.
                if (PreviousButtonsList == null || PreviousButtonsList.Length == 0)
                {
                    previousButton = null;
                    wizardPreviousButton = null;
                }
                if (wizardPreviousButton != null)
                {
                    previousButton = wizardPreviousButton.ComponentName;
                    wizardPreviousButtonName = wizardPreviousButton.ComponentName;
                }
                return previousButton;
            }
            set
            {
                previousButton = value;
                wizardPreviousButtonName = value;

                if (!string.IsNullOrEmpty(previousButton))
                {
                    // Unlike the NextButton setter, this also reads PreviousButtonsList, which
                    // rescans the surface before the lookup.
                    if ((WizardPreviousButtonsList != null) && (PreviousButtonsList.Length > 0))
                    {
                        WizardPreviousButton = wizardPreviousButtonsList.Where(n => n.ComponentName == previousButton).FirstOrDefault();
                    }
                }
                OnPropertyChanged("PreviousButton");
            }
        }

        private void previousButton_Click(object sender, RoutedEventArgs e)
        {
            MovePrevious();
        }

        public void MovePrevious()
        {
            var container = ControlTreeHelper.FindDownInTree(TypedContent, typeof(WizardPropertyGridView));
            if (container != null && container.Length > 0)
            {
                WizardPropertyGridView view = container[0] as WizardPropertyGridView;
                if (view != null)
                {
                    // Stepping back from the first classification also sends the form along the
                    // go-back path, before the view itself steps back.
                    if (view.IsFirstClassification())
                        GoToPrevious();

                    view.MovePrevious();

                    // Restores the first-screen visibility rule. The caption returns to the next
                    // caption unless the view is on the last classification.
                    if (view.IsFirstClassification())
                    {
                        if (PreviousButtonOnFirstScreen)
                            WizardPreviousButton.Visibility = Visibility.Visible;
                        else
                            WizardPreviousButton.Visibility = Visibility.Collapsed;
                    }

                    if (!view.IsLastClassification())
                    {
                        WizardNextButton.CurrentCaption = WizardNextButton.NextCaption;
                    }
                }
            }
        }

        public void GoToPrevious()
        {
            // Acts only at runtime, and only when the surface provides ISilverRuntimeFormSurface.
            // Elsewhere the call returns without effect, so navigation stays inside the grid.
            if (this.EnvironmentState != SilverEnvironmentState.Runtime)
                return;

            ISilverRuntimeFormSurface runtimeFormSurface = this.GetProvidedStuff<ISilverRuntimeFormSurface>();
            if (null == runtimeFormSurface)
                return;

            runtimeFormSurface.SelectPath(GO_BACK_PATH, true);
        }

        #endregion

        /// <summary>
        /// Outcome path name selected by GoToPrevious.
        /// </summary>
        private const string GO_BACK_PATH = "GO_TO_PRIOR_STEP";

        public SilverWizardPropertyGrid()
            : base(new Size(300, 300))
        {
            // Subscribing to its own events means every non-null assignment through
            // WizardNextButton or WizardPreviousButton wires that button's Click.
            NextButtonSet += new Action<SilverWizardNextButton>(OnNextButtonSet);
            PreviousButtonSet += new Action<SilverWizardPreviousButton>(OnPreviousButtonSet);
        }

        void OnPreviousButtonSet(SilverWizardPreviousButton silverWizardPreviousButton)
        {
            // Removing before adding leaves exactly one handler when the same button is assigned
            // again. A button whose Content is not a Button gets no handler.
            if (silverWizardPreviousButton.Content as Button != null)
            {
                (silverWizardPreviousButton.Content as Button).Click -= new RoutedEventHandler(previousButton_Click);
                (silverWizardPreviousButton.Content as Button).Click += new RoutedEventHandler(previousButton_Click);
            }
        }

        void OnNextButtonSet(SilverWizardNextButton silverWizardNextButton)
        {
            // Same guard against a doubled handler for the next button, tied to MoveNext.
            if (silverWizardNextButton.Content as Button != null)
            {
                (silverWizardNextButton.Content as Button).Click -= new RoutedEventHandler(nextButton_Click);
                (silverWizardNextButton.Content as Button).Click += new RoutedEventHandler(nextButton_Click);
            }
        }

        #region GetButtons

        private string[] GetAllNextButtons()
        {
            if (WizardNextButtonsList == null)
                WizardNextButtonsList = new List<SilverWizardNextButton>();

            // Cleared and refilled on each call, so it matches the surface's current next buttons.
            // With no surface, the list ends up empty.
            WizardNextButtonsList.Clear();

            if (this.Surface != null)
            {
                WizardNextButtonsList.AddRange(SilverFormExtenders.FilterChildren<SilverWizardNextButton>(this.Surface));
            }

            return WizardNextButtonsList.Select(d => d.ComponentName).ToArray();
        }

        private string[] GetAllPreviousButtons()
        {
            if (WizardPreviousButtonsList == null)
                WizardPreviousButtonsList = new List<SilverWizardPreviousButton>();

            // Same rebuild as GetAllNextButtons, for previous buttons.
            WizardPreviousButtonsList.Clear();

            if (this.Surface != null)
            {
                WizardPreviousButtonsList.AddRange(SilverFormExtenders.FilterChildren<SilverWizardPreviousButton>(this.Surface));
            }
            return WizardPreviousButtonsList.Select(d => d.ComponentName).ToArray();
        }

        #endregion

        public void Configure(ISilverContext context, Dictionary<string, object> data)
        {
            // Keeps the editor's own OK and Cancel buttons hidden, as Initialize does, because the
            // wizard buttons replace them.
            TypedContent.ShowOkCancelButtons = false;
        }
    }
}
