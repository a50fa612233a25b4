/*
 * Runs a loaded form at run time, without editing. It checks the form's components against the
 * outcome path a user picks and shows the results as badges or tooltips. It also runs visibility
 * and editability rules through the form service and gathers the form's data. Public entry points
 * move onto the UI thread and then hand the heavy work to a pool thread, which reads component
 * state back through SilverDispatcher.Send. formIssues holds the issues from the latest validation
 * run and is read by the display and completion code; the two adorner dictionaries, keyed by
 * component id, hold the badge and its issues for each component. Subclasses supply outcome
 * selection and closing.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnotec.Components;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Designers.Common.Validation;
using Welnotec.Designers.Forms;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Interfaces;
using DecisionsFramework.Utilities;
using Microsoft.Windows;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Flow.Service.Execution;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.NativeThread;
using DecisionsFramework.ServiceLayer.Services.Parameters;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Flow.Entities;
using DecisionsFramework.ServiceLayer.Utilities.Storage;
using NorbeTix.UI.Communication;
using DecisionsFramework.Design.Project;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.Urls;
using System.Net.Browser;
using System.Windows.Browser;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Adorners;
using System.Windows.Input;
using Welnotec.Designers.Forms.MobilePreview;
#endregion

// BaseFormRunSurface
//
// UI Render of a designer surface with the mecessary dependancies missing
// This surface is a UI designer stripped of the Designer / Property elements
// using provided properties it can load a UI but it cannot "Edit".
namespace Welnotec.Designers.Forms {
    /// <summary>
    /// A member renderer run time designer
    ///
    /// Renders and runs a component set
    ///
    /// the full process for running an action needs the following
    /// </summary>
    public abstract class BaseFormRunSurface : PreviewSurface, ISilverRuntimeFormSurface, ISilverRuntimeFormValidationProvider
    {

        #region Fields

        /// <summary>
        /// One badge per component id. An entry is added on the first non-empty issue set and
        /// removed when an empty set is shown, so the key set always matches
        /// validationAdornerIssues.
        /// </summary>
        private Dictionary<Guid, ValidationAdorner> validationAdorners = new Dictionary<Guid, ValidationAdorner>();
        /// <summary>
        /// The issues last shown on each badge. The hover handler reads them when the pointer
        /// enters, so a badge reused across runs always lists its latest issues.
        /// </summary>
        private Dictionary<Guid, ValidationIssue[]> validationAdornerIssues = new Dictionary<Guid, ValidationIssue[]>();
        /// <summary>
        /// The outcome component last marked invalid by RunFormValidation. It is reset to null at
        /// the start of each outcome validation.
        /// </summary>
        private ISilverFormComponent formValidationComponent;
        /// <summary>
        /// Every issue from the latest validation run. Each run replaces this with a new set rather
        /// than clearing it, and completion callbacks read the field after the run has filled it.
        /// </summary>
        private HashSet<ValidationIssue> formIssues = new HashSet<ValidationIssue>();
        /// <summary>
        /// When non-null, the surface is running from a flow instruction; IsRunningFromFlow and
        /// FlowTrackingId are derived from it.
        /// </summary>
        private BaseFormInSessionInstruction currentInstruction = null;
        /// <summary>
        /// Input values handed to the form. MapRuleInputs, GetFormData and GetCurrentInputData read
        /// it, and each treats a null value as having no inputs.
        /// </summary>
        private Dictionary<string, object> currentFormData;
        #endregion

        #region Constructor

        /// <summary>
        /// Initalize a surface form a flow Instruction ( BaseFormInSessionInstruction )
        /// </summary>
        public BaseFormRunSurface()
            : base("form", new Dictionary<string, string>())
        {

        }

        #endregion

        #region Abstract Members

        /// <summary>
        /// Selects the outcome path with the specified name.
        /// </summary>
        /// <param name="outcomeName">Name of the outcome.</param>
        public abstract void SelectPath(string outcomeName);

        /// <summary>
        /// Closes the surface.
        /// </summary>
        /// <param name="dialogResult">The dialog result.</param>
        public abstract void Close(bool? dialogResult);

        #endregion

        #region Run

        /// <summary>
        /// Call to create the renderer to try and show the full UI from a flow's instruction.
        /// </summary>
        /// <param name="flowId">Flow id</param>
        public virtual void Run(string flowId)
        {
        }

        #endregion

        #region Validation

        /// <summary>
        /// Runs the validation on the components of the specified outcome and rules.
        /// </summary>
        /// <param name="outcomeComp">The outcome comp.</param>
        /// <param name="outcomePath">The path of the form being produced by the component.</param>
        /// <param name="validationCompleted">The validation completed.</param>
        public void RunFormValidation(ISilverFormComponent outcomeComp, string outcomePath, Action<bool> validationCompleted)
        {
            // Should not receive CustomRules as null from frameowrk, should be empty.
            FormCustomRule[] rulesForOutcome = (this.CustomRules ?? new FormCustomRule[] { }).Where(cr => cr != null && (cr.ProcessOnAllOutcomes || (cr.ProcessForOutcomes ?? new string[] { }).Contains(outcomePath))).ToArray();
            
            // Both values are reset before the run starts, so an outcome marked invalid by an
            // earlier run is not carried over. The private RunValidation replaces formIssues again
            // on its pool thread.
            this.formValidationComponent = null;
            this.formIssues = new HashSet<ValidationIssue>();
            // The callback runs after every component and rule issue has been gathered. Any issue
            // at all, including a warning, marks the outcome component invalid, even though x may
            // still be true.
            RunValidation(new string[] { outcomePath }, rulesForOutcome, delegate(bool x)
            {
                // if there are issues
                if (this.formIssues != null && this.formIssues.Count > 0)
                {
                    // show outcome component as invalid
                    SetInvalidFormOutcomeComponent(outcomeComp);
                }
                // A null callback is allowed; only the outcome marking happens.
                if (validationCompleted != null)
                    validationCompleted.Invoke(x);
            });
        }

        /// <summary>
        /// Runs all validation and heads it in the correct place
        /// </summary>
        /// <param name="paths">
        /// The paths.
        /// </param>
        /// <param name="rules">
        /// The rules.
        /// </param>
        /// <param name="validationComplete">
        /// The validation complete.
        /// </param>
        public void RunValidation(string[] paths, FormCustomRule[] rules, Action<bool> validationComplete)
        {
            // A call from a background thread is re-sent to the UI thread, because Submit and
            // GetComponents touch controls.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(this.RunValidation, paths, rules, validationComplete);
                return;
            }
            // The component array is taken once on the UI thread and then passed to the pool
            // thread, so components added later in the run are not validated.
            ISilverFormComponent[] components = GetComponents().ToArray() ?? new ISilverFormComponent[0];
            foreach (ISilverFormComponent c in components)
            {
                // Submittable producers commit their pending edits first, so the data produced
                // during validation reflects what the user has typed.
                if (c is ISilverFormSubmittableDataProducer)
                {
                    ((ISilverFormSubmittableDataProducer)c).Submit();
                }
            }
            // Validation calls the service and waits on the UI thread through Send, so it must run
            // off the UI thread to avoid blocking the dispatcher.
            RemoteContextProvider.ExecuteInPool(delegate {
                RunValidation(components, paths, rules, validationComplete);
            });
            
        }

        /// <summary>
        /// The run validation.
        /// </summary>
        /// <param name="components">
        /// The components.
        /// </param>
        /// <param name="paths">
        /// The paths.
        /// </param>
        /// <param name="rules">
        /// The rules.
        /// </param>
        /// <param name="validationComplete">
        /// The validation complete.
        /// </param>
        private void RunValidation(ISilverFormComponent[] components, string[] paths, FormCustomRule[] rules, Action<bool> validationComplete)
        {
            // Callers such as ProvidedValueChanged reach this overload on the UI thread, so the
            // work is bounced to the pool. The code below throws if it is run on the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                RemoteContextProvider.ExecuteInPool(() => RunValidation(components, paths, rules, validationComplete));
            }
            else
            {
                // A fresh set per run. For a single-component run from ProvidedValueChanged, this
                // means the set afterwards holds only that component's issues.
                this.formIssues = new HashSet<ValidationIssue>();
                foreach (var dataProvider in components)
                {
                    // Components that produce no data cannot have missing-data issues and are
                    // skipped.
                    var producer = dataProvider as ISilverFormDataProducer;
                    if (producer == null)
                        continue;
                    // The set merges issues across paths, so an issue reported for both "Submit"
                    // and "Save" is stored once, as far as ValidationIssue equality allows.
                    HashSet<ValidationIssue> issues = new HashSet<ValidationIssue>();
                    foreach (var path in paths ?? new string[0])
                    {
                        var componentIssues = GetComponentIssues(producer, path);
                        foreach (var issue in componentIssues)
                        {
                            issues.Add(issue);
                        }
                    }
                    foreach (var i in issues)
                    {
                        this.formIssues.Add(i);
                    }
                }

                // Every outcome button's badge is cleared before the new issues are drawn, so
                // stale outcome errors disappear even when this run only covered one component.
                ClearOutcomeValidation();

                // Custom rules need the current form data for the same paths as their inputs, so
                // the data is gathered before the rules are run.
                if (rules != null && rules.Length > 0)
                {
                    var data = GetFormData(paths);
                    RunValidationRules(rules, data, components, (b) =>
                    {
                        // Component issues are drawn only after the rules finish, and the rule
                        // result b is passed on to the caller unchanged.
                        DisplayComponentValidation(components, this.formIssues);

                        if (validationComplete != null)
                            validationComplete(b);
                    });
                }
                else
                {
                    // With no rules, success means no issue has BreakLevel.Break; warnings alone
                    // still report true. The callback is invoked on the UI thread through Send.
                    DisplayComponentValidation(components, this.formIssues);
                    SilverDispatcher.Send(() =>
                    {
                        if (validationComplete != null)
                            validationComplete(!formIssues.Any(i => i.Level == BreakLevel.Break));
                    });
                    
                }
            }
        }

        /// <summary>
        /// Builds the rule's argument list from two sources. Each IncomingFormData input takes the
        /// value under FormDataName from the gathered formData, and each CurrentFormInput input
        /// takes the value under FormInputName from CurrentFormData. Both are named by the rule's
        /// IName.
        /// </summary>
        private DataPair[] MapRuleInputs(Dictionary<string, object> formData, FormCustomRuleInput[] ruleInputs)
        {
            List<DataPair> mappedInputs = new List<DataPair>();
            // There is exactly one entry per rule input, in order. For example, inputs [A, B],
            // where only B's source key exists, give [null, pair(B)].
            foreach (FormCustomRuleInput ruleInput in ruleInputs)
            {
                DataPair mappedInput = null;
                if (ruleInput.InputType == FormCustomRuleInputType.IncomingFormData)
                {
                    // A blank name or a key that is not present leaves mappedInput null, rather
                    // than sending a pair with a null value.
                    if (!string.IsNullOrWhiteSpace(ruleInput.FormDataName) && formData.ContainsKey(ruleInput.FormDataName))
                    {
                        mappedInput = new DataPair { Name = ruleInput.IName, OutputValue = formData[ruleInput.FormDataName] };
                    }
                }
                else if (ruleInput.InputType == FormCustomRuleInputType.CurrentFormInput)
                {
                    // CurrentFormData may be null when the form was opened without inputs, and
                    // this check covers that case.
                    if (!string.IsNullOrWhiteSpace(ruleInput.FormInputName)
                        && CurrentFormData != null && CurrentFormData.ContainsKey(ruleInput.FormInputName))
                    {
                        mappedInput = new DataPair { Name = ruleInput.IName, OutputValue = CurrentFormData[ruleInput.FormInputName] };
                    }
                }
                // Null is added as well, to keep each position aligned with its rule input.
                mappedInputs.Add(mappedInput);
            }
            return mappedInputs.ToArray();
        }

        /// <summary>
        /// Draws the whole form's issues on the outcome component and opens its tooltip. A null
        /// component, as when no outcome button is known, is ignored.
        /// </summary>
        private void SetInvalidFormOutcomeComponent(ISilverFormComponent outcomeComp)
        {
            if (outcomeComp == null)
                return;
            // If the component draws its own validation UI, no badge is created for it, and
            // ShowComponentValidationToolTip then returns without opening a tooltip.
            DisplayComponentValidation(outcomeComp, formIssues.ToArray());

            // The component is remembered so it can be reset at the start of the next
            // RunFormValidation.
            this.formValidationComponent = outcomeComp;
            ShowComponentValidationToolTip(formValidationComponent, this.formIssues.ToArray());
        }

        /// <summary>
        /// Combines two kinds of issue for one producer and one path: data that is required but
        /// missing, and the producer's own runtime checks. Both steps read UI state through Send,
        /// so calling this on the UI thread would deadlock the dispatcher; the guard turns that
        /// into an exception.
        /// </summary>
        private IEnumerable<ValidationIssue> GetComponentIssues(ISilverFormDataProducer producer, string outcomePath)
        {
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called on the UI thread.");


            // Both sequences are built here rather than deferred, because each helper returns a
            // list or an array.
            IEnumerable<ValidationIssue> dataValidationIssues = GetDataValidationIssues(producer, outcomePath);
            IEnumerable<ValidationIssue> customValidationIssues = GetCustomValidationIssues(producer, outcomePath);

            // Return aggregate
            return dataValidationIssues
                .Concat(customValidationIssues);
        }

        /// <summary>
        /// Checks that every non-nullable output of the scenario whose ExitPointName equals
        /// outcomePath has a non-null value. A producer with no matching scenario reports no
        /// issues.
        /// </summary>
        private IEnumerable<ValidationIssue> GetDataValidationIssues(ISilverFormDataProducer producer, string outcomePath)
        {
            OutcomeScenarioData outcomeScenario = null;
            // OutcomeScenarios belongs to a UI component and is therefore read on the UI thread.
            SilverDispatcher.Send(delegate
            {
                outcomeScenario = (((IDataProducer)producer).OutcomeScenarios ?? new OutcomeScenarioData[0]).FirstOrDefault(s => s.ExitPointName == outcomePath);
            });
            if (outcomeScenario == null)
                return new ValidationIssue[] { };

            List<ValidationIssue> issues = new List<ValidationIssue>();

            Dictionary<string, object> data = null;
            SilverDispatcher.Send(delegate
            {
                // ProduceData reads control values, so it also runs on the UI thread. A null
                // result is treated as an empty dictionary below.
                data = producer.ProduceData(outcomePath);
            });
            if (data == null)
                data = new Dictionary<string, object>();

            if (producer is ISilverFormAsyncDataProducer)
            {
                // Async values overwrite synchronous ones with the same key. For example, sync {X:
                // null} with async {X: 5} passes the check for X.
                foreach (var kvp in (Dictionary<string, object>)((ISilverFormAsyncDataProducer)producer).ProduceAsyncData(outcomePath) ?? new Dictionary<string, object>())
                {
                    data[kvp.Key] = kvp.Value;
                }
            }

            foreach (DataDescription dataDescription in (outcomeScenario.OutputData))
            {
                // Outputs marked CanBeNull are never reported, even when they are missing.
                if (!dataDescription.CanBeNull)
                {
                    // if the data doesn't exist or it is null
                    if (!data.ContainsKey(dataDescription.Name) || data[dataDescription.Name] == null)
                    {
                        string errorMsg;
                        // A producer with its own message provider can suppress the issue by
                        // returning null or an empty message.
                        if (producer is IDataMissingErrorMessageProvider)
                        {
                            errorMsg = ((producer as IDataMissingErrorMessageProvider)).GetDataValidationErrorMessage(dataDescription);
                            if (!string.IsNullOrEmpty(errorMsg))
                                issues.Add(new ValidationIssue(producer, errorMsg, ""));
                        }
                        else
                        {
                            // The default message names the output. An output called Email gives
                            // "'Email' must be specified".
                            errorMsg = string.Format("'{0}' must be specified", (dataDescription.Name ?? ""));
                            issues.Add(new ValidationIssue(producer, errorMsg, ""));
                        }
                        
                    }
                }
            }

            return issues.AsEnumerable();
        }

        /// <summary>
        /// Collects the producer's own runtime checks, but only when the producer declares
        /// outcomePath among RequiredOnOutputs. Off the UI thread, it re-runs itself through Send
        /// and returns an array, so provider calls always happen on the UI thread.
        /// </summary>
        private IEnumerable<ValidationIssue> GetCustomValidationIssues(ISilverFormDataProducer producer, string outcomePath)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                ValidationIssue[] syncIssues = null;
                SilverDispatcher.Send(delegate { syncIssues = GetCustomValidationIssues(producer, outcomePath).ToArray(); });
                return syncIssues;
            }
            // These early exits return an empty array rather than null, so the caller's Concat
            // never receives null.
            if (producer == null)
                return new ValidationIssue[] { };
            if (!(producer is NorbeTix.UI.Core.FormDesignerModel.IRuntimeValidationProvider))
                return new ValidationIssue[] { };
            // A producer that is not required on this outcome skips its custom checks entirely.
            // For example, RequiredOnOutputs ["Submit"] with path "Cancel" gives no custom issues.
            if (producer.RequiredOnOutputs == null || !producer.RequiredOnOutputs.Contains(outcomePath))
                return new ValidationIssue[] { };
            return ((NorbeTix.UI.Core.FormDesignerModel.IRuntimeValidationProvider)producer).GetRuntimeValidationIssues();
        }

        /// <summary>
        /// Clears the badge or custom UI of every outcome-path component inside RootContainer. Off
        /// the UI thread, it re-invokes itself through Send.
        /// </summary>
        private void ClearOutcomeValidation()
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(this.ClearOutcomeValidation);
                return;
            }

            // Only outcome path providers are cleared here. Other components are cleared by
            // DisplayComponentValidation when their issue set is empty.
            foreach (var outcomeCompon in RootContainer.EnumerateChildren())
            {
                if (!(outcomeCompon is ISilverFormOutcomePathProvider))
                    continue;

                this.DisplayComponentValidation(outcomeCompon, new ValidationIssue[]{});
            }
        }

        /// <summary>
        /// Displays the component validation.
        /// </summary>
        /// <param name="components">The components.</param>
        /// <param name="issues">The issues.</param>
        private void DisplayComponentValidation(IEnumerable<ISilverFormComponent> components, IEnumerable<ValidationIssue> issues)
        {
            // A null issue list returns before anything is touched, so no component is cleared in
            // that case.
            if (issues == null)
                return;

            if (!SilverDispatcher.IsOnUIThread)
            {
                // The display code creates and moves adorners, so it runs on the UI thread.
                SilverDispatcher.Send(DisplayComponentValidation, components, issues);
                return;
            }
            List<ISilverFormComponent> validatedComponents = new List<ISilverFormComponent>();
            // Issues are grouped by their Source. Sources that are not form components are
            // dropped, and a component that is not in the components list is still drawn if it
            // reports issues.
            foreach (var issuesOfComponents in issues.GroupBy(vi => vi.Source).Where(g => g.Key is ISilverFormComponent))
            {
                ISilverFormComponent component = (ISilverFormComponent)issuesOfComponents.Key;
                DisplayComponentValidation(component, issuesOfComponents.ToArray());
                validatedComponents.Add(component);
            }

            // Every listed component without an issue in this run gets an empty set, which removes
            // its previous badge.
            if (null != components)
            {
                foreach (var component in components)
                {
                    if (validatedComponents.Contains(component))
                        continue;

                    DisplayComponentValidation(component, new ValidationIssue[] { });
                }
            }
        }

        /// <summary>
        /// Displays the component validation.
        /// </summary>
        /// <param name="comp">The comp.</param>
        /// <param name="issues">The issues.</param>
        /// <exception cref="System.ArgumentNullException">comp</exception>
        private void DisplayComponentValidation(ISilverFormComponent comp, ValidationIssue[] issues)
        {
            if (comp == null)
                throw new ArgumentNullException("comp");

            // Components with their own validation UI render the issues themselves; all other
            // components get a badge on the VALIDATION adorner layer.
            if (comp is IRuntimeValidationUIProvider)
            {
                ((IRuntimeValidationUIProvider)comp).ShowValidation(issues);
            }
            else
            {
                ShowValidationAdorner(comp, issues);
            }
        }

        /// <summary>
        /// Shows the validation issues on the component.
        /// </summary>
        /// <param name="outcomeComp">The outcomeComp to dispaly against.</param>
        /// <param name="issues">The issues.</param>
        public void ShowValidationIssues(ISilverFormComponent outcomeComp, ValidationIssue[] issues)
        {
            // Without a VALIDATION layer, for example before the template applies, nothing can be
            // shown.
            var al = GetAdornerLayer("VALIDATION");
            if (al == null)
                return;

            
            // Unlike DisplayComponentValidation, this always uses a badge, even for components
            // that draw their own validation UI.
            ShowValidationAdorner(outcomeComp, issues);
        }

        /// <summary>
        /// Shows the validation adorner.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <param name="issues">The issues.</param>
        private void ShowValidationAdorner(ISilverFormComponent component, ValidationIssue[] issues)
        {
            // Creates, updates or removes the badge for one component. An empty issue set removes
            // the badge and its stored issues, and a non-empty set creates the badge once and then
            // reuses it.
            var al = GetAdornerLayer("VALIDATION");
            if (al == null)
                return;



            if (issues.IsEmpty())
            {
                if (validationAdorners.ContainsKey(component.ComponentId))
                {
                    var ova = validationAdorners[component.ComponentId];
                    // Tag holds the open tooltip. It is cleared before the badge is removed, so a
                    // stale reference is not kept.
                    ova.Tag = null;
                    al.RemoveAdorner(ova);
                    validationAdorners.Remove(component.ComponentId);
                    validationAdornerIssues.Remove(component.ComponentId);
                }
                return;
            }

            ValidationAdorner adorner;
            // Hover handlers are wired only when a badge is created, so a reused badge never gets
            // duplicate handlers.
            if (!validationAdorners.ContainsKey(component.ComponentId))
            {
                adorner = new ValidationAdorner()
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center
                };
                validationAdorners.Add(component.ComponentId, adorner);
                // The id is captured in a local so the handler can find this badge's issues in
                // validationAdornerIssues.
                Guid componentId = component.ComponentId;
                adorner.MouseEnter += (s, e) =>
                {
                    // A tooltip that is still open, for example one opened by
                    // ShowComponentValidationToolTip, is closed before a new one is created.
                    ValidationToolTipLayer toolTip = (ValidationToolTipLayer)adorner.Tag;
                    if (toolTip != null)
                    {
                        if (toolTip.IsShown)
                            toolTip.Close();
                    }

                    // A fresh tooltip is built on each hover from the issues last shown on this
                    // badge.
                    toolTip = GetToolTipFor(validationAdornerIssues[componentId]);
                    adorner.Tag = toolTip;
                    toolTip.Show(adorner);
                };
                // Leaving the badge closes its tooltip and clears Tag, so the next hover starts
                // fresh.
                adorner.MouseLeave += (s, e) =>
                {
                    ValidationToolTipLayer toolTip = (ValidationToolTipLayer)adorner.Tag;
                    if (toolTip != null)
                    {
                        toolTip.Close();
                        adorner.Tag = null;
                    }
                };
            }
            else
            {
                adorner = validationAdorners[component.ComponentId];
            }
            // The issues are stored before any hover, so the MouseEnter handler always finds an
            // entry for this id.
            validationAdornerIssues[component.ComponentId] = issues;
            // Errors and warnings are flagged separately, so a badge can show both.
            adorner.HasErrors = issues.Any(vi => vi.Level == BreakLevel.Break);
            adorner.HasWarnings = issues.Any(vi => vi.Level == BreakLevel.Warn);
            // Create and show the validation Adorner
            double relativeLeft = 1.0;
            // The anchor is at the right edge (1.0) and halfway down (0.5) of the component.
            double relativeTop = 0.5;
            // The badge normally sits 4 pixels to the right of the edge.
            double leftOffset = 4;
            double topOffset = 0;
            if (component is SilverButton)
            {
                // On buttons, the badge is pulled back over the edge by half its width. For a
                // width of 16, the offset is -8.
                leftOffset = -(adorner.Width / 2);
            }
            // Ensure the adorner is showing
            al.EnsureAdorner((UIElement)component, adorner, relativeLeft, relativeTop);
            // Set adorner settings
            al.SetAdornerOffsets(adorner, leftOffset, topOffset, double.NaN, double.NaN);
        }

        /// <summary>
        /// Shows the component validation ToolTip.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <param name="issues">The issues.</param>
        private void ShowComponentValidationToolTip(ISilverFormComponent component, ValidationIssue[] issues)
        {
            // Only components with a badge can show this tooltip, so components that draw their
            // own validation UI get none.
            if (!validationAdorners.ContainsKey(component.ComponentId))
                return;
            ValidationAdorner validationAdorner = validationAdorners[component.ComponentId];
            ValidationToolTipLayer toolTip = (ValidationToolTipLayer)validationAdorner.Tag;
            if (toolTip != null)
            {
                // Any tooltip still open on the badge is closed first, so only one tooltip shows
                // at a time.
                if (toolTip.IsShown)
                    toolTip.Close();
            }

            // The tooltip shows the issues passed in, which may differ from the badge's stored
            // issues. The next hover replaces it with the stored ones.
            toolTip = GetToolTipFor(issues);
            validationAdorner.Tag = toolTip;
            toolTip.Show(validationAdorner);
        }

        /// <summary>
        /// Wraps the issues in a tooltip layer with no overlay that closes itself. Each call builds
        /// a new instance.
        /// </summary>
        private static ValidationToolTipLayer GetToolTipFor(ValidationIssue[] issues)
        {
            ValidationToolTipLayer toolTip = new ValidationToolTipLayer();
            ValidationToolTip vtt = new ValidationToolTip
            {
                Issues = issues
            };
            toolTip.Content = vtt;
            toolTip.ShowOverlay = false;
            toolTip.AutoClose = true;
            return toolTip;
        }



        #endregion

        #region Misc
        /// <summary>
        /// A flag indicating whether this surface is running from a flow instruction
        /// </summary>
        public bool IsRunningFromFlow
        {
            // The value is derived, so it changes only through the CurrentInstruction setter,
            // which raises its change notification.
            get { return currentInstruction != null; }
        }

        /// <summary>
        /// The flow tracking id used for submitting data
        /// </summary>
        public string FlowTrackingId
        {
            // This returns an empty string, not null, when no instruction is set.
            get { return (currentInstruction == null ? string.Empty : currentInstruction.FlowTrackingId); }
        }

        /// <summary>
        /// A current fow instruction that is running to Show on this surface
        /// </summary>
        public BaseFormInSessionInstruction CurrentInstruction
        {
            get { return currentInstruction; }
            set
            {
                // The two derived properties are notified together with CurrentInstruction,
                // because their values follow the field.
                currentInstruction = value;
                OnPropertyChanged("IsRunningFromFlow");
                OnPropertyChanged("FlowTrackingId");
                OnPropertyChanged("CurrentInstruction");
            }
        }

        /// <summary>
        /// Gets or sets the current form data.
        /// </summary>
        /// <value>The current form data.</value>
        public Dictionary<string, object> CurrentFormData
        {
            get { return currentFormData; }
            set
            {
                // No change notification is raised, so bindings to CurrentFormData do not see a
                // new dictionary.
                currentFormData = value;
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Whens a value is changed in a component
        /// It will attempt to find all controls dependant on this data
        /// and change the state of them 
        /// eg, disable an input or hide people are dependant
        /// </summary>
        /// <param name="component"></param>
        public void ProvidedValueChanged(ISilverFormComponent component)
        {
            // Components may report changes from other threads, so the call is re-sent to the UI
            // thread before any controls are read.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(this.ProvidedValueChanged, component);
                return;
            }
            // A rules provider is re-checked alone, against every distinct outcome name on the
            // surface. Only the custom rules named in RunCustomRulesOnValueChange are run, and no
            // completion callback is given.
            if (component is IRuntimeValidationRulesProvider)
            {
                var rulesToRun = ((IRuntimeValidationRulesProvider)component).RunCustomRulesOnValueChange ?? new string[] { };
                // new[] { component } is an ISilverFormComponent array, so this calls the private
                // overload, which moves the work to the pool and skips the Submit step.
                RunValidation(new[] { component },
                    this.FilterChildren<ISilverFormOutcomePathProvider>()
                        .Select(pp => pp.PossibleOutcomeNames)
                        .ExpandLists()
                        .Distinct<string>(StringComparer.InvariantCulture)
                        .ToArray(),
                    (CustomRules ?? new FormCustomRule[0]).Where(r => rulesToRun.Contains(r.RuleName)).ToArray(),
                    null);
            }

            // Visibility rules are run again after any value change, because their inputs may
            // depend on the changed value.
            if (HasVisibilityRules && VisibilityRules != null && VisibilityRules.Length > 0)
            {
                Dictionary<string, ISilverFormComponent> components = new Dictionary<string, ISilverFormComponent>();
                // Unnamed components cannot be targeted by a rule. If two components share a name,
                // the later one overwrites the earlier.
                foreach (ISilverFormComponent c in GetComponents().Where(c => c != null && !string.IsNullOrWhiteSpace(c.ComponentName)))
                {
                    components[c.ComponentName] = c;
                }

                // RunVisibilityRules calls the form service and throws on the UI thread, so it
                // gets its own thread.
                SilverDispatcher.StartSafeThread<Dictionary<string, ISilverFormComponent>>(RunVisibilityRules, components);
            }

            // ComponentDependencyChanged
            if (component is ISilverFormDataProducer)
            {
                // Gathers each distinct output name across all of the producer's outcome
                // scenarios, so dependent components learn which data items may have changed.
                List<string> dataNames = new List<string>();
                foreach (OutcomeScenarioData osd in ((IDataProducer)(ISilverFormDataProducer)component).OutcomeScenarios ?? new OutcomeScenarioData[0])
                {
                    foreach (var dd in osd.OutputData ?? new DataDescription[0])
                    {
                        if (!dataNames.Contains(dd.Name))
                            dataNames.Add(dd.Name);
                    }
                }
                var outputDataForProducer = dataNames.ToArray();
                // Every data-dependent child is notified, and each one decides for itself whether
                // the names concern it.
                foreach (var dataDependentComponent in this.FilterChildren<IDataDependentComponent>())
                {
                    if (dataDependentComponent != null) dataDependentComponent.FormDataChanged(outputDataForProducer);
                }
            }
        }
        #endregion

        #region Utility Methods

        /// <summary>
        /// Gets the form data.
        /// </summary>
        /// <returns></returns>
        protected Dictionary<string, object> GetFormData()
        {
            // Reads components through Send and must therefore run on a background thread.
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("You cannot call this method on the UI thread.");

            string[] paths = null;
            SilverDispatcher.Send(delegate
            {
                // The paths are every distinct outcome name offered by the surface's components.
                // Duplicates are removed with culture-aware string comparison.
                paths = GetComponents()
                    .OfType<ISilverFormOutcomePathProvider>()
                    .Select(pp => pp.PossibleOutcomeNames)
                    .ExpandLists()
                    .Distinct(StringComparer.CurrentCulture)
                    .ToArray();
            });

            return GetFormData(paths);

        }
        /// <summary>
        /// Gets the form data.
        /// </summary>
        /// <param name="paths">The paths.</param>
        /// <returns></returns>
        protected Dictionary<string, object> GetFormData(string[] paths)
        {
            // Builds the data for the given paths and must run off the UI thread.
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("You cannot call this method on the UI thread.");
            Dictionary<string, object> currentModel = CurrentFormData ?? new Dictionary<string, object>();
            Dictionary<string, object> curModel = new Dictionary<string, object>();
            foreach (var fidd in InputData ?? new FormInputDataDescription[0])
            {
                // An input is kept only if one of its OutputScenarios is among the paths. For
                // example, an input for ["Submit"] is dropped when the paths are ["Cancel"].
                if (fidd == null || !(paths ?? new string[0]).Any(p => (fidd.OutputScenarios ?? new string[0]).Contains(p)))
                    continue;
                // An input with no value in CurrentFormData is still added, with a null value.
                var val = currentModel.ContainsKey(fidd.Name) ? currentModel[fidd.Name] : null;
                // Add throws if two kept input descriptions share a Name.
                if (currentModel != null)
                    curModel.Add(fidd.Name, val);
            }
            // Producer values below are written into fd, which is built over curModel. curModel is
            // the dictionary returned at the end.
            FormDataDictionary fd = new FormDataDictionary(curModel);
            IEnumerable<ISilverFormComponent> formComponents = null;
            SilverDispatcher.Send(delegate
            {
                formComponents = GetComponents().ToArray();
            });

            foreach (ISilverFormComponent fc in formComponents ?? new ISilverFormComponent[0])
            {
                if (!(fc is ISilverFormDataProducer))
                    continue;
                ISilverFormDataProducer producer = (ISilverFormDataProducer)fc;
                // Each producer is read once per path. A later path or a later producer overwrites
                // an earlier value with the same key.
                foreach (string outcomePath in paths ?? new string[0])
                {
                    Dictionary<string, object> curData = new Dictionary<string, object>();
                    // ProduceData runs on the UI thread and is copied into curData, so the result
                    // can be read back on this thread.
                    SilverDispatcher.Send(delegate(Dictionary<string, object> d, ISilverFormDataProducer p)
                    {
                        foreach (var kvp in p.ProduceData(outcomePath) ?? new Dictionary<string, object>())
                        {
                            d[kvp.Key] = kvp.Value;
                        }
                    }, curData, producer);
                    foreach (var kvp in curData)
                    {
                        fd[kvp.Key] = kvp.Value;
                    }
                    if (producer is ISilverFormAsyncDataProducer)
                    {
                        // Async values are read on this background thread and overwrite
                        // synchronous ones with the same key.
                        foreach (var kvp in (Dictionary<string, object>)((ISilverFormAsyncDataProducer)producer).ProduceAsyncData(outcomePath) ?? new Dictionary<string, object>())
                        {
                            fd[kvp.Key] = kvp.Value;
                        }
                    }
                }
            }

            return curModel;
        }

        /// <summary>
        /// Runs the visibility rules.
        /// </summary>
        /// <param name="components">The components.</param>
        protected void RunVisibilityRules(Dictionary<string, ISilverFormComponent> components)
        {
            // Calls the form service synchronously, so it must stay off the UI thread.
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called from the UI thread.");
            Dictionary<string, object> formData = GetFormData();
            FormServiceClient fc = new FormServiceClient();
            // Holds one state per target name: component, visible, editable. Each state starts as
            // true, true and is only ever narrowed with AND.
            Dictionary<string, Storage<ISilverFormComponent, bool, bool>> updatableComponents = new Dictionary<string, Storage<ISilverFormComponent, bool, bool>>();
            foreach (FormVisibilityRule r in VisibilityRules ?? new FormVisibilityRule[0])
            {
                // Each rule's inputs are mapped from the gathered form data and from
                // CurrentFormData.
                DataPair[] ruleParams = MapRuleInputs(formData, r.RuleInputs);
                bool? result = new bool?();
                try
                {
                    // Any exception from the service leaves result null, and the rule is then
                    // ignored, not counted as false.
                    result = fc.RunRuleOrFlow(SilverServices.Context, null, r.RuleId, ruleParams);
                }
                catch { result = new bool?(); }
                if (result.HasValue)
                {
                    // create component state storage
                    bool conditionIsMet = result.Value;

                    // Unknown target names are skipped, because the map only contains named
                    // components.
                    foreach (string targetComp in r.ApplyToControls ?? new string[] { })
                    {
                        var target = components.ContainsKey(targetComp) ? components[targetComp] : null;
                        if (target == null)
                            continue;

                        Storage<ISilverFormComponent, bool, bool> compState = null;
                        if (updatableComponents.ContainsKey(targetComp))
                            compState = updatableComponents[targetComp];
                        else
                        {
                            compState = new Storage<ISilverFormComponent, bool, bool>(target, true, true);
                            updatableComponents[targetComp] = compState;
                        }

                        // Rules combine by AND, so every applicable rule must return true. For
                        // example, two visibility rules returning true and false give Second =
                        // false, and the target is hidden.
                        if (r.Behavior == FormVisibilityRuleType.Visibility)
                            compState.Second &= conditionIsMet;
                        else if (r.Behavior == FormVisibilityRuleType.Editability)
                            compState.Third &= conditionIsMet;
                    }
                }
            }

            // Only targets of rules that returned a value are updated. Components no rule touched
            // keep their current state.
            if (updatableComponents.Count > 0)
                SilverDispatcher.Send(UpdateComponentsBasedOnRule, updatableComponents.Values.ToArray());
        }

        /// <summary>
        /// Applies the combined states on the UI thread. It changes a property only when the state
        /// actually changes: Visible becomes Collapsed, an enabled control becomes disabled, and
        /// the reverse.
        /// </summary>
        void UpdateComponentsBasedOnRule(Storage<ISilverFormComponent, bool, bool>[] components)
        {
            foreach (var component in components)
            {
                var uiElement = component.First as FrameworkElement;
                // Targets that are not FrameworkElements cannot be hidden and are skipped.
                if (uiElement == null)
                    continue;

                // visibility
                if ((uiElement.Visibility == Visibility.Visible) && !component.Second)
                {
                    // A hidden component's badge is removed, so no error badge is left floating
                    // over empty space.
                    uiElement.Visibility = Visibility.Collapsed;
                    this.ShowValidationAdorner(component.First, new ValidationIssue[] { });
                }
                else if (uiElement.Visibility == Visibility.Collapsed && component.Second)
                    uiElement.Visibility = Visibility.Visible;

                // editability
                var c = component.First as Control;
                // Elements that are not Controls have no IsEnabled here, so only their visibility
                // is handled.
                if (c == null)
                    continue;

                if (c.IsEnabled && !component.Third)
                {
                    // Disabling a control also clears its badge, because a disabled input cannot
                    // be fixed by the user.
                    c.IsEnabled = false;
                    this.ShowValidationAdorner(component.First, new ValidationIssue[] { });
                }
                else if (!c.IsEnabled && component.Third)
                    c.IsEnabled = true;
            }
        }
        #endregion

        // ISilverRuntimeFormSurface methods


        /// <summary>
        /// Gets the current data from the surface
        ///     
        ///     used by SilverForm property as dynamic source for data in a mapping results function
        ///     exposed via the mapping system
        /// </summary>
        /// <param name="paths"></param>
        public Dictionary<string, object> GetCurrentData(params string[] paths)
        {
            // The data comes from GetFormData, which runs only off the UI thread.
            return GetFormData();
        }

        /// <summary>
        /// Gets the current input data.
        /// Gets the current value of the specified input data in the current form.
        /// </summary>
        /// <param name="dataName">Name of the data.</param>
        /// <returns></returns>
        public object GetCurrentInputData(string dataName)
        {

            // A null CurrentFormData, a blank name or a missing key all give null.
            if ((CurrentFormData != null)
                && !String.IsNullOrWhiteSpace(dataName)
                && CurrentFormData.ContainsKey(dataName))
            {
                // A stored null value also returns null, which cannot be told apart from a missing
                // key.
                return CurrentFormData[dataName];
            }
            return null;
        }
    }
}
