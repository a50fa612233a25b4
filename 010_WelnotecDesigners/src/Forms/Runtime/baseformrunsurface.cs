/*
 * Runs a designed form at runtime: it collects data from the form's components, decides visibility
 * and enabled state from rule results, shows validation markers, and chooses an outcome path.
 * Components that produce or consume data are registered as they are added or when reading
 * completes. Data is gathered on a worker thread, with each component touched only through
 * SilverDispatcher.Send on the UI thread. Rule results come back through UpdateVisibilityRules,
 * UpdateValidationRules and UpdateDataFlowsData and are cached in the dictionaries below. Setting
 * CurrentInstruction empties all of these caches. SelectPath validates the chosen outcome and
 * hands it to the subclass only when no issue is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DecisionsFramework;
using DecisionsFramework.Design.Form;
using DecisionsFramework.SL;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.Utilities;
using Welnotec.Designers.Flows.Executioner;
using Welnotec.Components;
using Welnotec.Designers.Common.Validation;
using System.Windows.Controls;
using NorbeTix.UI.Adorners;
using System.Windows;
using System.Windows.Input;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Security;
using DecisionsFramework.Data.DataTypes;


namespace Welnotec.Designers.Forms.Runtime
{
    public abstract partial class BaseFormRunSurface : PreviewSurface, ISilverRuntimeFormSurface, ISilverRuntimeFormValidationProvider
    {
        /// <summary>
        /// Names of the postback components whose Click event was raised, in order. Rules read them
        /// under the "___postbackButtons" key. ReadComplete starts a new list.
        /// </summary>
        private List<string> postbackButtonsHistory = new List<string>();
        /// <summary>
        /// Rule name mapped to the rule and its last reported boolean. Each entry starts as true
        /// when the cache is built, and null means the cache has not been built yet.
        /// </summary>
        internal Dictionary<string, Tuple<FormVisibilityRule, bool>> visibilityRulesCache = null;
        /// <summary>
        /// Component name mapped to the names of the show/hide rules that target it. A component is
        /// visible only while every one of these rules is true.
        /// </summary>
        internal Dictionary<string, List<string>> componentVisibilityRules = null;
        /// <summary>
        /// Component name mapped to the names of the EnableDisable rules that target it. It is
        /// filled in the same pass as componentVisibilityRules, and all three caches are set to
        /// null together in ClearCaches.
        /// </summary>
        internal Dictionary<string, List<string>> componentEnableRules = null;

        /// <summary>
        /// Component name mapped to its data and custom validation issues from
        /// UpdateComponentValidation. A key is removed once a check finds no issues, so a present
        /// key always holds at least one issue.
        /// </summary>
        private Dictionary<string, ValidationIssue[]> componentIssues = null;
        /// <summary>
        /// Custom rules by RuleName, built on the first UpdateValidationRules call. A later rule
        /// with the same name replaces an earlier one.
        /// </summary>
        private Dictionary<string, FormCustomRule> customRulesByName = null;
        /// <summary>
        /// Component name mapped to the names of the custom rules whose ApplyToControls lists it.
        /// </summary>
        private Dictionary<string, List<string>> customRuleComponents = null;
        /// <summary>
        /// Last issues each custom rule reported, keyed by rule name. An empty array is kept so
        /// that it can clear issues shown before.
        /// </summary>
        private Dictionary<string, ValidationIssue[]> customRuleIssues = null;
        /// <summary>
        /// Component name mapped to the merged issues of all custom rules that target it, each
        /// cloned with the component as its Source.
        /// </summary>
        private Dictionary<string, ValidationIssue[]> componentRuleIssues = null;

        /// <summary>
        /// Guards currentlySelectingPath so that only one SelectPath run proceeds at a time.
        /// </summary>
        private object currentlySelectingPathLock = new object();
        /// <summary>
        /// Outcome being selected, or null or empty when no selection is running.
        /// </summary>
        private string currentlySelectingPath = string.Empty;

        public BaseFormRunSurface()
            : base("form", new Dictionary<string, string>())
        {
        }

        public abstract void Close(bool? dialogResult);

        /// <summary>
        /// Called from the public SelectPath once validation passes or is skipped, with the data
        /// gathered for that outcome.
        /// </summary>
        protected abstract void SelectPath(string outcomePath, Dictionary<string, object> data);

        /// <summary>
        /// SelectPath passes true when a call arrives while another selection is still running.
        /// </summary>
        protected abstract void ShowSpinner(bool overrideSettings = false);

        protected abstract void HideSpinner();

        /// <summary>
        /// Does nothing here; a subclass may override it.
        /// </summary>
        public virtual void Run(string flowId) { }

        void ISilverRuntimeFormValidationProvider.RunFormValidation(ISilverFormComponent outcomeComp, string outcomePath, Action<bool> validationCompleted)
        {
        }

        void ISilverRuntimeFormValidationProvider.RunValidation(string[] paths, FormCustomRule[] rules, Action<bool> validationComplete)
        {
        }

        /// <summary>
        /// True only while a flow instruction is assigned.
        /// </summary>
        public bool IsRunningFromFlow
        {
            get
            {
                return this.currentInstruction != null;
            }
        }

        /// <summary>
        /// Empty when the form is not run from a flow. Rule runs receive this value.
        /// </summary>
        public string FlowTrackingId
        {
            get
            {
                return (this.currentInstruction == null ? string.Empty : this.currentInstruction.FlowTrackingId);
            }
        }

        /// <summary>
        /// Data the form was opened with, which data-flow results update in place.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> currentFormData = null;

        /// <summary>
        /// Separate dictionary filled with the same pairs when CurrentFormData is set. It is not
        /// updated by UpdateDataFlowsData.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> initialFormData = null;

        private BaseFormInSessionInstruction currentInstruction = null;

        /// <summary>
        /// Assigning an instruction resets all cached rule, validation and registration state,
        /// because ClearCaches runs before the field changes.
        /// </summary>
        public BaseFormInSessionInstruction CurrentInstruction
        {
            get { return this.currentInstruction; }
            set
            {
                // This also empties the producer and consumer lists, so components must be
                // registered again through ReadComplete or OnComponentAdded.
                this.ClearCaches();

                this.currentInstruction = value;
                OnPropertyChanged("IsRunningFromFlow");
                OnPropertyChanged("FlowTrackingId");
                OnPropertyChanged("CurrentInstruction");
            }
        }

        /// <summary>
        /// Input values handed to the form.
        /// </summary>
        public Dictionary<string, object> CurrentFormData
        {
            // Never returns null, because a missing store is read as an empty dictionary before
            // the conversion.
            get { return (this.currentFormData ?? new Dictionary<string, object>()).ToDataPairArray().ToDictionary(); }
            set
            {
                // The stored field keeps the caller's dictionary, while initialFormData gets its
                // own dictionary holding the same keys and values.
                this.currentFormData = value;
                if (value == null)
                {
                    this.initialFormData = null;
                }
                else
                {
                    this.initialFormData = new Dictionary<string, object>();
                    foreach (var pair in value)
                    {
                        this.initialFormData[pair.Key] = pair.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gathers data for every outcome the form can reach. This covers each outcome named by
        /// path-provider components plus each non-blank OutcomePath of the outcome rule groups.
        /// Example: buttons offering "Save" and "Cancel" plus a rule group for "Save" give the
        /// paths {"Save", "Cancel"}.
        /// </summary>
        protected Dictionary<string, object> GetFormData(IEnumerable<ISilverFormDataProducer> involvedProducers = null, bool useAllInputData = false, bool forRules = false)
        {
            // The work below waits on Send calls to the UI thread, so calling it from that thread
            // is refused.
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("You cannot call this method on the UI thread.");

            string[] paths = null;
            // Components are read on the UI thread; the path list is then passed to the overload
            // below on the calling thread.
            SilverDispatcher.Send(() =>
            {
                paths = this.GetComponents()
                    .OfType<ISilverFormOutcomePathProvider>()
                    .Select(pp => pp.PossibleOutcomeNames)
                    .ExpandLists<string>().Concat((this.OutcomeRuleGroups ?? new FormOutcomeRuleGroup[0]).Where(g => g != null && string.IsNullOrWhiteSpace(g.OutcomePath) == false).Select(g => g.OutcomePath)).Distinct(StringComparer.CurrentCulture).ToArray();
            });

            return this.GetFormData(paths, involvedProducers, useAllInputData, forRules);
        }

        /// <summary>
        /// Builds the data for the given outcome paths. It starts from the input data, then merges
        /// the output of synchronous producers on the UI thread and of async producers on the
        /// calling thread. Must not be called on the UI thread.
        /// </summary>
        protected Dictionary<string, object> GetFormData(string[] paths, IEnumerable<ISilverFormDataProducer> involvedProducers = null, bool useAllInputData = false, bool forRules = false)
        {
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("You cannot call this method on the UI thread.");

            // CurrentFormData never returns null.
            Dictionary<string, object> allData = this.CurrentFormData ?? new Dictionary<string, object>();
            Dictionary<string, object> result;

            // Rule runs pass true here to see every input value, whichever outcome it belongs to.
            if (useAllInputData == true)
            {
                result = allData;
            }
            else
            {
                result = new Dictionary<string, object>();

                // Otherwise only inputs declared for at least one of the requested paths are kept.
                // Example: an input with OutputScenarios {"Save"} is kept for paths {"Save"} but
                // dropped for {"Cancel"}, and an input absent from the data is still added with a
                // null value.
                var inputData = this.InputData ?? new FormInputDataDescription[0];
                for (var i = 0; i < inputData.Length; i++)
                {
                    var idd = inputData[i];
                    // A null paths array is not allowed here; the overload above always passes an
                    // array.
                    if (idd == null || paths.Any(p => (idd.OutputScenarios ?? new string[0]).Contains(p)) == false)
                        continue;

                    object value = (allData.ContainsKey(idd.Name) ? allData[idd.Name] : null);

                    if (allData != null)
                        result.Add(idd.Name, value);
                }
            }

            // Producer output is written through this wrapper around result.
            var formData = new FormDataDictionary(result);
            // Synchronous producers are read on the UI thread. When involvedProducers is null,
            // every registered producer takes part.
            SilverDispatcher.Send((fd, ps) =>
            {
                foreach (var producer in ps)
                {
                    Dictionary<string, Dictionary<string, object>> producedData = null;
                    if (producer is ISilverFormDataProducerEx)
                    {
                        producedData = this.GetDataFromProducerEx((ISilverFormDataProducerEx)producer, paths ?? new string[0], forRules);
                    }
                    else
                    {
                        producedData = this.GetDataFromProducer(producer, paths ?? new string[0], forRules);
                    }


                    UpdateFormData(fd, producedData);
                }
            }, formData, involvedProducers ?? this.producers);

            // Now run all Async producers
            foreach (var producer in (involvedProducers ?? this.producers))
            {
                // Each async producer is read on this worker thread so that slow production does
                // not block the UI. The Ex form takes all paths at once, while the older form is
                // called once per path.
                Dictionary<string, Dictionary<string, object>> producedData = null;
                if (producer is ISilverFormAsyncDataProducerEx)
                {
                    producedData = ((ISilverFormAsyncDataProducerEx)producer).ProduceAsyncData(paths ?? new string[0]);
                }
                else if (producer is ISilverFormAsyncDataProducer)
                {
                    // Paths for which the producer returned null are left out.
                    producedData = new Dictionary<string, Dictionary<string, object>>();

                    var prdPaths = paths ?? new string[0];
                    for (var i = 0; i < prdPaths.Length; i++)
                    {
                        var path = prdPaths[i];
                        var data = ((ISilverFormAsyncDataProducer)producer).ProduceAsyncData(path);
                        if (data != null)
                            producedData[path] = data;
                    }
                }

                // Merged in producer order, so a later producer overwrites a key an earlier one
                // set.
                UpdateFormData(formData, producedData);
            }

            // The dictionary the inputs were copied into is returned.
            return result;
        }

        /// <summary>
        /// Copies every keyed value of every path into the form data. Null path entries and blank
        /// keys are skipped, and when two paths give the same key the later one wins.
        /// </summary>
        private static void UpdateFormData(FormDataDictionary formData, Dictionary<string, Dictionary<string, object>> producerData)
        {
            if (producerData != null)
            {
                foreach (var producedData in producerData.Values)
                {
                    if (producedData == null)
                        continue;

                    foreach (var data in producedData)
                    {
                        if (string.IsNullOrWhiteSpace(data.Key))
                            continue;

                        formData[data.Key] = data.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Asks a producer for its data per path, calling itself on the UI thread when invoked
        /// elsewhere. With forRules set, a producer that also implements
        /// ISilverFormRuleDataProducer supplies its rule-specific data instead.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> GetDataFromProducer(ISilverFormDataProducer producer, string[] paths, bool forRules = false)
        {
            Dictionary<string, Dictionary<string, object>> result = null;
            if (SilverDispatcher.IsOnUIThread == false)
            {
                SilverDispatcher.Send((prod, ps) => { result = this.GetDataFromProducer(prod, ps, forRules); }, producer, paths);
            }
            else
            {
                result = new Dictionary<string, Dictionary<string, object>>();

                var prdPaths = paths ?? new string[0];
                for (var i = 0; i < prdPaths.Length; i++)
                {
                    var path = prdPaths[i];
                    // Example: forRules true on a plain producer still calls ProduceData(path).
                    var data = (forRules == true && producer is ISilverFormRuleDataProducer ? ((ISilverFormRuleDataProducer)producer).ProduceDataForRules(path) : producer.ProduceData(path));
                    if (data != null)
                        result[path] = data;
                }
            }
            return result;
        }

        /// <summary>
        /// Like GetDataFromProducer but hands all paths to the producer in one call, and returns
        /// whatever dictionary the producer builds.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> GetDataFromProducerEx(ISilverFormDataProducerEx producer, string[] paths, bool forRules = false)
        {
            Dictionary<string, Dictionary<string, object>> result = null;
            if (SilverDispatcher.IsOnUIThread == false)
            {
                SilverDispatcher.Send((prod, ps) => { result = this.GetDataFromProducerEx(prod, ps, forRules); }, producer, paths);
            }
            else
            {
                result = (forRules == true && producer is ISilverFormRuleDataProducerEx ? ((ISilverFormRuleDataProducerEx)producer).ProduceDataForRules(paths) : producer.ProduceData(paths));
            }
            return result;
        }

        /// <summary>
        /// Returns GetFormData() over all outcome paths of the form.
        /// </summary>
        public Dictionary<string, object> GetCurrentData(params string[] paths)
        {
            return GetFormData();
        }

        /// <summary>
        /// Null for a blank or unknown name, or when the key maps to null.
        /// </summary>
        public object GetCurrentInputData(string dataName)
        {
            if (this.CurrentFormData != null && string.IsNullOrWhiteSpace(dataName) == false && this.CurrentFormData.ContainsKey(dataName))
                return this.CurrentFormData[dataName];
            else
                return null;
        }

        /// <summary>
        /// Components that take input data. UpdateDataFlowsData pushes changed values to them.
        /// </summary>
        private List<ISilverFormDataConsumer> consumers = new List<ISilverFormDataConsumer>();

        /// <summary>
        /// Components that produce output data, read by GetFormData, validation and SelectPath.
        /// </summary>
        private List<ISilverFormDataProducer> producers = new List<ISilverFormDataProducer>();

        /// <summary>
        /// Registers each component as it joins the surface.
        /// </summary>
        protected override void OnComponentAdded(ISilverFormContainer source, SilverFormContainerEventArgs args)
        {
            base.OnComponentAdded(source, args);

            this.AddAsConsumerOrProducer(args.Target);
        }

        /// <summary>
        /// After the form definition is read, every component is registered and the click history
        /// starts over.
        /// </summary>
        public override void ReadComplete()
        {
            base.ReadComplete();

            this.postbackButtonsHistory = new List<string>();

            foreach (var comp in this.GetComponents())
            {
                this.AddAsConsumerOrProducer(comp);
            }
        }

        /// <summary>
        /// Adds the component without a duplicate check. A component that both consumes and
        /// produces is put in both lists.
        /// </summary>
        private void AddAsConsumerOrProducer(ISilverFormComponent component)
        {
            if (component is ISilverFormDataConsumer)
                this.consumers.Add((ISilverFormDataConsumer)component);

            if (component is ISilverFormDataProducer)
                this.producers.Add((ISilverFormDataProducer)component);
        }

        /// <summary>
        /// Unregisters the component from whichever lists hold it.
        /// </summary>
        protected override void OnComponentRemoved(ISilverFormComponent component)
        {
            base.OnComponentRemoved(component);

            if (component is ISilverFormDataConsumer)
            {
                var c = (ISilverFormDataConsumer)component;
                if (this.consumers.Contains(c))
                    this.consumers.Remove(c);
            }

            if (component is ISilverFormDataProducer)
            {
                var p = (ISilverFormDataProducer)component;
                if (this.producers.Contains(p))
                    this.producers.Remove(p);
            }
        }

        /// <summary>
        /// Distinct outcome names of all path providers. It is built on first use and reset to null
        /// by ClearCaches.
        /// </summary>
        private string[] cachedOutcomePaths = null;

        /// <summary>
        /// Unlike the GetFormData overload, this list does not include outcome rule groups.
        /// </summary>
        protected string[] GetOutcomePaths()
        {
            if (this.cachedOutcomePaths == null)
            {
                this.cachedOutcomePaths = this.GetComponents()
                    .OfType<ISilverFormOutcomePathProvider>()
                    .Select(pp => (pp.PossibleOutcomeNames ?? new string[0]))
                    .ExpandLists<string>().Distinct().ToArray();
            }

            return this.cachedOutcomePaths;
        }

        /// <summary>
        /// Value edits go through the same event handling as other form events.
        /// </summary>
        public void ProvidedValueChanged(ISilverFormComponent component)
        {
            this.RaiseEvents(component, NorbeTix.UI.Core.FormDesignerModel.SilverFormEvents.ValueChanged);
        }

        /// <summary>
        /// Records postback clicks and runs the rule checks for the events. If the component
        /// produces data, it tells every data-dependent child which data names it can output.
        /// </summary>
        public void RaiseEvents(ISilverFormComponent component, params SilverFormEvent[] events)
        {
            // Returns at once when no events are given.
            if (events == null || events.Length == 0)
                return;

            // If we have a component here, we are either a postback button or we are on form load
            if (component is ISilverFormPostbackComponent && (events ?? new SilverFormEvent[0]).Any(e => e.Name == NorbeTix.UI.Core.FormDesignerModel.SilverFormEvents.Click.Name))
            {
                // Only a Click on a postback component is recorded; other events and components
                // leave the history as it is.
                this.postbackButtonsHistory.Add(component.ComponentName); // Here we keep track of how people reached this form
            }

            bool valueChanged = events.Any(e => e.ValueChanged);

            // The false flag marks this as an event-driven check rather than the startup run.
            this.CheckRulesToBeRun(component, events, false);

            // If it is a provider, notify appropriate consumers!
            if (component is ISilverFormDataProducer)
            {
                // Gathers each output data name across all of the producer's outcome scenarios,
                // once each. Example: scenarios Save {A,B} and Submit {B,C} give [A,B,C].
                List<String> data = new List<string>();
                var producer = (IDataProducer)component;
                foreach (var os in producer.OutcomeScenarios ?? new OutcomeScenarioData[0])
                {
                    foreach (var dd in os.OutputData ?? new DataDescription[0])
                    {
                        if (data.Contains(dd.Name) == false)
                            data.Add(dd.Name);
                    }
                }

                string[] dataResult = data.ToArray();


                // Every IDataDependentComponent child is notified, whether or not it uses those
                // names.
                foreach (var consumer in this.FilterChildren<IDataDependentComponent>())
                {
                    if (consumer != null)
                        consumer.FormDataChanged(dataResult);
                }
            }
        }

        // ### RULES ###
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ProcessFormRules(ISilverFormDataProducer[] involvedProducers, IFormRuleHandler[] handlers)
        {
            // With no handlers there is nothing to run, and no data is gathered.
            if (handlers == null || handlers.Length == 0)
                return;

            // Rules see all input data plus the rule-specific output of the given producers,
            // across every outcome path.
            var formData = this.GetFormData(involvedProducers, true, true);
            // The click history is exposed to rule inputs under a fixed key.
            formData["___postbackButtons"] = (this.postbackButtonsHistory == null ? new string[0] : this.postbackButtonsHistory.ToArray());

            // RUN THE RULES!!!
            FormRuleHandlerFactory.RunRules(handlers, this.FlowTrackingId, formData);

            // Rules are run first and their results applied afterwards. ProcessRules receives this
            // surface.
            FormRuleHandlerFactory.ProcessRules(handlers, this);
        }

        /// <summary>
        /// Runs the startup rule check on the UI thread with no component, no events and the
        /// startup flag set.
        /// </summary>
        protected void RunStartupRules()
        {
            SilverDispatcher.Send(x => CheckRulesToBeRun(x, new SilverFormEvent[] { }, true), (ISilverFormComponent)null);
        }

        /// <summary>
        /// Applies show/hide and enable/disable rule results, given as (rule name, result) pairs.
        /// It works on the UI thread, moving there if needed.
        /// </summary>
        internal void UpdateVisibilityRules(Tuple<string, bool>[] results)
        {
            if (results == null || results.Length == 0)
                return;

            // Send runs this method again on the UI thread; the off-thread call then stops.
            if (SilverDispatcher.IsOnUIThread == false)
            {
                SilverDispatcher.Send(UpdateVisibilityRules, results);
                return;
            }

            // Rules without both a name and an id are ignored.
            var allRules = (this.VisibilityRules ?? new FormVisibilityRule[0]).Where(r => r != null && String.IsNullOrWhiteSpace(r.RuleName) == false && String.IsNullOrWhiteSpace(r.RuleId) == false).ToArray();

            if (allRules == null || allRules.Length == 0)
                return;

            // The lookup tables are built once and kept until ClearCaches.
            bool creatingRuleCache = (this.visibilityRulesCache == null);
            if (creatingRuleCache == true)
            {
                this.visibilityRulesCache = new Dictionary<string, Tuple<FormVisibilityRule, bool>>();
                this.componentVisibilityRules = new Dictionary<string, List<string>>();
                this.componentEnableRules = new Dictionary<string, List<string>>();

                foreach (var r in allRules)
                {
                    if (this.visibilityRulesCache.ContainsKey(r.RuleName) == true)
                        continue;

                    // Only the first rule with a given name is kept. Every rule starts as true, so
                    // a component counts as visible and enabled until a rule reports false.
                    this.visibilityRulesCache[r.RuleName] = new Tuple<FormVisibilityRule, bool>(r, true);

                    // EnableDisable rules drive the enabled state; every other behavior drives
                    // visibility.
                    var targetDic = (r.Behavior == FormVisibilityRuleType.EnableDisable ? this.componentEnableRules : this.componentVisibilityRules);
                    foreach (var compName in r.ApplyToControls ?? new string[0])
                    {
                        if (String.IsNullOrWhiteSpace(compName))
                            continue;

                        if (targetDic.ContainsKey(compName) == false)
                            targetDic[compName] = new List<string>();

                        if (targetDic[compName].Contains(r.RuleName) == false)
                            targetDic[compName].Add(r.RuleName);
                    }
                }
            }

            // Collects the names of components targeted by rules whose result has actually
            // changed.
            HashSet<string> involvedComponents = new HashSet<string>();
            foreach (var r in results)
            {
                if (this.visibilityRulesCache.ContainsKey(r.Item1) == false)
                    continue;

                var cachedData = this.visibilityRulesCache[r.Item1];
                // Example: a rule cached as true that reports true again changes nothing. Because
                // of the seeding, a first report of true is also ignored.
                if (cachedData.Item2 == r.Item2)
                {
                    continue; // Value translates the same -- let's ignore it!
                }

                // Stores the new result so that the next identical report is skipped.
                this.visibilityRulesCache[r.Item1] = new Tuple<FormVisibilityRule, bool>(cachedData.Item1,r.Item2);

                foreach (var compName in cachedData.Item1.ApplyToControls ?? new string[0])
                {
                    if (String.IsNullOrWhiteSpace(compName))
                        continue;

                    involvedComponents.Add(compName);
                }
            }

            if (involvedComponents.Count == 0 && involvedComponents.Count == 0)
                return;

            // We need to update the components based on the new visible/enabled status
            var allComps = new Dictionary<string, ISilverFormComponent>();
            // Maps current components by name. A later component with the same name replaces an
            // earlier one.
            foreach (var comp in this.GetComponents())
            {
                if (comp == null || String.IsNullOrWhiteSpace(comp.ComponentName))
                    continue;

                allComps[comp.ComponentName] = comp;
            }

            // Names with no current component are skipped.
            foreach (string componentName in involvedComponents)
            {
                if (String.IsNullOrWhiteSpace(componentName) || allComps.ContainsKey(componentName) == false)
                    continue;

                // Set visibility
                if (this.componentVisibilityRules.ContainsKey(componentName))
                {
                    // Visible only when all of the component's visibility rules are true. Example:
                    // rules A=true and B=false hide the component, and it reappears only once B
                    // reports true.
                    bool compVisible = this.componentVisibilityRules[componentName]
                                                .Where(r => this.visibilityRulesCache.ContainsKey(r))
                                                .Select(r => this.visibilityRulesCache[r].Item2)
                                                .All(b => b);

                    // Validation markers are refreshed after the change, because a hidden
                    // component shows no issues.
                    SetComponentVisibility(allComps[componentName], compVisible);

                    // ### UPDATE VALIDATION ADORNERS VISIBILITY ##
                    this.RefreshValidationUI(allComps[componentName]);
                }


                // Set (Focus) enabled state
                if (this.componentEnableRules.ContainsKey(componentName))
                {
                    // Enabled only when all of its EnableDisable rules are true, the same way as
                    // visibility.
                    bool compEnabled = this.componentEnableRules[componentName]
                                                .Where(r => this.visibilityRulesCache.ContainsKey(r))
                                                .Select(r => this.visibilityRulesCache[r].Item2)
                                                .All(b => b);

                    SetComponentEnabledState(allComps[componentName], compEnabled);
                }
            }
        }

        /// <summary>
        /// Only FrameworkElements are changed. Hiding uses Collapsed, so the element gives up its
        /// layout space, and the value is set only when it actually changes.
        /// </summary>
        private void SetComponentVisibility(ISilverFormComponent component, bool visibility)
        {
            FrameworkElement fe = component as FrameworkElement;
            if (fe == null)
                return;

            if (fe.Visibility == System.Windows.Visibility.Visible && visibility == false)
            {
                fe.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (fe.Visibility != System.Windows.Visibility.Visible && visibility == true)
            {
                fe.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Only Controls are changed, and only when the enabled state actually differs.
        /// </summary>
        private void SetComponentEnabledState(ISilverFormComponent component, bool enabled)
        {
            System.Windows.Controls.Control c = component as System.Windows.Controls.Control;
            if (c == null)
                return;

            if (c.IsEnabled == true && enabled == false)
            {
                c.IsEnabled = false;
                // A control being disabled has its validation marker removed by passing no issues.
                this.ShowValidationAdorner(component, new ValidationIssue[] { });
            }
            else if (c.IsEnabled == false && enabled == true)
                c.IsEnabled = true;
        }

        /// <summary>
        /// Validates at load time only the outcomes listed in RunOutcomeRulesAtStartup that the
        /// form actually offers. Example: {"Save","Archive"} against outcome paths
        /// {"Save","Cancel"} validates only "Save".
        /// </summary>
        protected void RunStartupValidation()
        {
            // First Filter us to only the relevant paths
            var paths = (this.RunOutcomeRulesAtStartup ?? new string[0])
                            .Intersect(this.GetOutcomePaths())
                            .ToArray();

            // Nothing runs when no listed outcome exists on the form.
            if (paths == null || paths.Length == 0)
                return;

            // Only components that are also data producers are checked.
            this.UpdateComponentsValidation(this.producers.OfType<ISilverFormComponent>(), paths);
        }

        /// <summary>
        /// Recomputes the stored validation issues of the given components for the given paths.
        /// Synchronous producers are checked in one UI-thread pass, then async producers on the
        /// calling worker thread.
        /// </summary>
        private void UpdateComponentsValidation(IEnumerable<ISilverFormComponent> components, string[] paths)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                // When called on the UI thread, the whole run moves to a new background thread and
                // this call returns before it finishes.
                SilverDispatcher.StartSafeThread((cs, ps) => UpdateComponentsValidation(cs, ps), components, paths);
            }
            else
            {
                // First we do all our non-async data producers
                var syncC = new List<ISilverFormComponent>(components ?? new ISilverFormComponent[0]);
                // Components without a name are skipped, and async producers are left for the next
                // loop.
                SilverDispatcher.Send((x,y) =>
                {
                    foreach (var c in x)
                    {
                        if (c == null || String.IsNullOrWhiteSpace(c.ComponentName))
                            continue;

                        if (c is ISilverFormAsyncDataProducer)
                            continue;

                        UpdateComponentValidation(c, y);
                    }
                }, syncC, paths);
                
                // Then finish it off with Async producers
                foreach (var c in syncC)
                {
                    // Async producers are checked here off the UI thread. GetDataValidationIssues
                    // adds their async data only when it runs off the UI thread.
                    if (c == null || string.IsNullOrWhiteSpace(c.ComponentName) || c is ISilverFormAsyncDataProducer == false)
                        continue;

                    UpdateComponentValidation(c, paths);
                }
            }
        }

        
        /// <summary>
        /// Stores custom rule results, given as (rule name, issues) pairs, per rule and merged per
        /// targeted component, then refreshes the markers of the affected components. It must not
        /// run on the UI thread, because it waits on Send calls.
        /// </summary>
        internal void UpdateValidationRules(Tuple<string, ValidationIssue[]>[] issues)
        {
            if (issues == null || issues.Length == 0)
                return;

            // The rule lookup and issue stores are built on the first call after ClearCaches.
            bool newCustRuleCache = (this.customRulesByName == null);
            if (newCustRuleCache == true)
            {
                this.customRulesByName = new Dictionary<string, FormCustomRule>();
                this.customRuleComponents = new Dictionary<string, List<string>>();

                foreach (FormCustomRule r in this.CustomRules ?? new FormCustomRule[0])
                {
                    if (r == null || String.IsNullOrWhiteSpace(r.RuleName))
                        continue;

                    customRulesByName[r.RuleName] = r;
                    foreach (var comp in r.ApplyToControls ?? new string[0])
                    {
                        if (String.IsNullOrWhiteSpace(comp))
                            continue;

                        if (customRuleComponents.ContainsKey(comp) == false)
                            customRuleComponents[comp] = new List<string>();

                        if (customRuleComponents[comp].Contains(r.RuleName) == false)
                            customRuleComponents[comp].Add(r.RuleName);
                    }
                }

                // Issue stores start empty each time the lookup is rebuilt.
                this.customRuleIssues = new Dictionary<string, ValidationIssue[]>();
                this.componentRuleIssues = new Dictionary<string, ValidationIssue[]>();
            }

            // Going to compile a list of all components that were affected (HashSet cause there will likely be many repetitions w/ components
            HashSet<string> involvedComponents = new HashSet<string>();

            // Pairs for unknown rule names are ignored. An empty result for a rule that never
            // reported issues is dropped, because it has nothing to clear.
            foreach (Tuple<string, ValidationIssue[]> issue in issues)
            {
                // Ignore issues that aren't for rues
                if (issue == null || String.IsNullOrWhiteSpace(issue.Item1) || customRulesByName.ContainsKey(issue.Item1) == false)
                    continue;

                var r = customRulesByName[issue.Item1];

                // KEEP EMPTY ...used to clear out issues
                if ((issue.Item2 == null || issue.Item2.Length == 0) && customRuleIssues.ContainsKey(r.RuleName) == false)
                    continue;

                // An empty array is stored on purpose: it replaces earlier issues, so the
                // component's merged list loses them.
                customRuleIssues[r.RuleName] = issue.Item2;

                // Rules without target controls keep their issues here only; SelectPath shows them
                // on the outcome components.
                if (r.ApplyToControls == null || r.ApplyToControls.Length == 0)
                    continue;

                foreach (var compName in r.ApplyToControls)
                {
                    if (String.IsNullOrWhiteSpace(compName))
                        continue;

                    // Going to compile a list of all components that were affected (HashSet cause there will likely be many repetitions w/ components
                    involvedComponents.Add(compName);
                }
            }

            // Current components are looked up on the UI thread before being touched.
            if (involvedComponents.Count > 0)
            {
                var allComponents = new Dictionary<string, ISilverFormComponent>();
                SilverDispatcher.Send(dic =>
                {
                    foreach (var comp in this.GetComponents())
                    {
                        if (comp == null || String.IsNullOrWhiteSpace(comp.ComponentName))
                            continue;
                        
                        dic[comp.ComponentName] = comp;
                    }
                }, allComponents);

                var updatedComponents = new List<ISilverFormComponent>();
                foreach (string compName in involvedComponents)
                {
                    if (allComponents.ContainsKey(compName) == false)
                        continue;

                    ISilverFormComponent comp = allComponents[compName];

                    // Only components that some custom rule targets are merged.
                    if (String.IsNullOrWhiteSpace(compName) == true || customRuleComponents.ContainsKey(compName) == false || customRuleComponents[compName] == null)
                        continue;
                    
                    // Example: rules R1 with issue X and R2 with an empty array, both on "Name",
                    // give "Name" the single issue X.
                    List<ValidationIssue> ruleIssues = new List<ValidationIssue>();
                    foreach (var r in customRuleComponents[compName])
                    {
                        if (String.IsNullOrWhiteSpace(r) || customRuleIssues.ContainsKey(r) == false)
                            continue;

                        ruleIssues.AddRange(customRuleIssues[r] ?? new ValidationIssue[] { });
                    }

                    // With no issues left, the component's entry is removed; otherwise it is
                    // replaced.
                    if (ruleIssues.Count == 0 && componentRuleIssues.ContainsKey(compName) == true)
                        componentRuleIssues.Remove(compName);
                    else if (ruleIssues.Count > 0)
                        this.componentRuleIssues[compName] =
                            ruleIssues.Select(vi =>
                            {
                                // Each issue is cloned and given the component as its Source. This
                                // keeps the rule's own issue objects unchanged.
                                var result = vi.Clone();
                                result.Source = comp;
                                return result;
                            }).Distinct().ToArray();

                    // Every merged component is refreshed, even when its entry was only removed.
                    updatedComponents.Add(comp);
                }

                // Markers are redrawn on the UI thread.
                if (updatedComponents.Count > 0)
                {
                    SilverDispatcher.Send(x =>
                    {
                        foreach (var c in x)
                        {
                            RefreshValidationUI(c);
                        }
                    }, updatedComponents);
                }
            }

        }

        /// <summary>
        /// Recomputes one component's stored data and custom issues across the given paths, then
        /// redraws its marker. Only data producers can collect issues, so any other component ends
        /// with no stored issues.
        /// </summary>
        private void UpdateComponentValidation(ISilverFormComponent component, string[] paths)
        {
            if (component == null || String.IsNullOrWhiteSpace(component.ComponentName))
                return;


            // First we Data Issues
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // A null paths array is treated as empty.
            foreach (var path in paths ?? new string[0])
            {
                if (component is ISilverFormDataProducer)
                    issues.AddRange(this.GetComponentIssues((ISilverFormDataProducer)component, path) ?? new ValidationIssue[] { });
            }

            if (this.componentIssues == null)
                this.componentIssues = new Dictionary<string, ValidationIssue[]>();

            // Duplicates across paths are removed.
            var result = issues.Distinct().ToArray();
            // An empty result removes the stored entry, so no empty arrays are kept.
            if (this.componentIssues.ContainsKey(component.ComponentName) && result.Length == 0)
                this.componentIssues.Remove(component.ComponentName);
            else if (result.Length > 0)
                this.componentIssues[component.ComponentName] = result;

            // Update the UI
            this.RefreshValidationUI(component);
        }

        /// <summary>
        /// Returns both kinds of issue for one path: missing required output data, and the
        /// component's own runtime checks.
        /// </summary>
        private IEnumerable<ValidationIssue> GetComponentIssues(ISilverFormDataProducer producer, string outcomePath)
        {
            var dataIssues = this.GetDataValidationIssues(producer, outcomePath);
            var customIssues = this.GetCustomValidationIssues(producer, outcomePath);
            // An issue found by both checks is returned once.
            return dataIssues.Concat(customIssues).Distinct();
        }

        /// <summary>
        /// Removes a component's stored data and rule issues, and redraws the marker only if
        /// something was removed.
        /// </summary>
        private void ClearValidation(ISilverFormComponent component)
        {
            if (component == null || String.IsNullOrWhiteSpace(component.ComponentName))
                return;

            bool updated = false;

            // ### DATA ###
            if (this.componentIssues != null && this.componentIssues.ContainsKey(component.ComponentName))
            {
                this.componentIssues.Remove(component.ComponentName);
                updated = true;
            }

            // ### RULES ###
            if (this.componentRuleIssues != null && this.componentRuleIssues.ContainsKey(component.ComponentName))
            {
                this.componentRuleIssues.Remove(component.ComponentName);
                updated = true;
            }

            if (updated == true)
                this.RefreshValidationUI(component);
        }

        /// <summary>
        /// Redraws a component's marker from the stored data issues followed by its rule issues. A
        /// component that is not visible gets an empty list, which removes its marker.
        /// </summary>
        private void RefreshValidationUI(ISilverFormComponent component)
        {
            if (component == null || String.IsNullOrWhiteSpace(component.ComponentName))
                return;

            // Send runs this method again on the UI thread.
            if (SilverDispatcher.IsOnUIThread == false)
            {
                SilverDispatcher.Send(this.RefreshValidationUI, component);
                return;
            }

            // First we need the issues!
            ValidationIssue[] issues = null;

            // Stored issues are kept while the component is hidden and shown again once it becomes
            // visible.
            if (component.IsFormComponentVisible() == true)
            {
                issues = (this.componentIssues != null && this.componentIssues.ContainsKey(component.ComponentName) ? this.componentIssues[component.ComponentName] : null);

                // ### RULES ###
                if (this.componentRuleIssues != null && this.componentRuleIssues.ContainsKey(component.ComponentName))
                {
                    issues = (issues ?? new ValidationIssue[] { }).Concat(this.componentRuleIssues[component.ComponentName] ?? new ValidationIssue[] { }).ToArray();
                }
            }

            // Passing an empty array clears the marker rather than skipping the update.
            this.DisplayComponentValidation(component, issues ?? new ValidationIssue[] { });
        }

        /// <summary>
        /// Marker for each component, keyed by ComponentId and created on first use.
        /// </summary>
        private Dictionary<Guid, ValidationAdorner> validationAdorners = new Dictionary<Guid, ValidationAdorner>();

        /// <summary>
        /// Shows issues on a component. Issues with the same Reason are merged, the last one
        /// winning, and those with a blank Reason are dropped. A component with its own validation
        /// UI receives the list; any other gets an adorner marker.
        /// </summary>
        private void DisplayComponentValidation(ISilverFormComponent comp, ValidationIssue[] issues)
        {
            if (comp == null)
                throw new ArgumentNullException("comp");

            // First we are going to filter out Identical validation issues (i.e. two rules returning the same exact issue message)
            Dictionary<string, ValidationIssue> dic = new Dictionary<string, ValidationIssue>();
            foreach (var issue in issues ?? new ValidationIssue[0])
            {
                if (issue == null || String.IsNullOrWhiteSpace(issue.Reason))
                    continue;

                dic[issue.Reason] = issue;
            }
            // Example: two rules both reporting "Required" show a single entry.
            issues = dic.Values.ToArray();

            // An empty list is passed along too, which is how a marker gets cleared.
            if (comp is IRuntimeValidationUIProvider)
                (comp as IRuntimeValidationUIProvider).ShowValidation(issues);
            else
                ShowValidationAdorner(comp, issues);
        }

        /// <summary>
        /// Public entry point. It does nothing when the surface has no VALIDATION adorner layer.
        /// </summary>
        public void ShowValidationIssues(ISilverFormComponent outcomeComp, ValidationIssue[] issues)
        {
            IAdornerLayer layer = GetAdornerLayer("VALIDATION");
            if (layer == null)
                return;

            this.ShowValidationAdorner(outcomeComp, issues);
        }

        /// <summary>
        /// Adds, updates or removes a component's marker in the VALIDATION layer. No issues, or a
        /// hidden component, removes the marker together with its tooltip reference.
        /// </summary>
        private void ShowValidationAdorner(ISilverFormComponent component, ValidationIssue[] issues)
        {
            IAdornerLayer layer = GetAdornerLayer("VALIDATION");
            if (layer == null)
                return;
            
            // Alignment and offset values passed to EnsureAdorner and SetAdornerOffsets below.
            double oVert = 1;
            double hOff = 0.5;
            double oHori = 4;
            double oY = 0;
            // issues must not be null here; every caller in this class passes an array.
            if (issues.IsEmpty() || component.IsFormComponentVisible() == false)
            {
                if (this.validationAdorners.ContainsKey(component.ComponentId))
                {
                    ValidationAdorner oldAdorner = this.validationAdorners[component.ComponentId];
                    oldAdorner.Tag = null;
                    layer.RemoveAdorner(oldAdorner);
                    this.validationAdorners.Remove(component.ComponentId);
                }
            }
            else
            {
                ValidationAdorner validationAdorner;
                // An existing marker is reused so that each component has at most one.
                if (!validationAdorners.ContainsKey(component.ComponentId))
                {
                    validationAdorner = new ValidationAdorner() { HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                    this.validationAdorners.Add(component.ComponentId, validationAdorner);
                }
                else
                    validationAdorner = validationAdorners[component.ComponentId];

                // Any issue but a warning is marked as an error, whatever its level (missing
                // required data is Fatal, a failed rule run Error, a failed rule its own level).
                validationAdorner.HasErrors = issues.Any(vi => vi.Level != BreakLevel.Warning);
                // A list may set both flags, for example one Warning with one Error.
                validationAdorner.HasWarnings = issues.Any(vi => vi.Level == BreakLevel.Warning);

                // Hovering replaces any open tooltip with a new one for these issues. The handlers
                // are attached again on every update of an existing marker.
                validationAdorner.MouseEnter += (s, e) =>
                {
                    var tt = (ValidationToolTipLayer)validationAdorner.Tag;
                    if (tt != null)
                    {
                        if (tt.IsShown)
                            tt.Close();
                    }
                    tt = GetToolTipFor(issues);
                    validationAdorner.Tag = tt;
                    tt.Show(validationAdorner);
                };

                // Leaving closes the tooltip and clears the Tag, so the next hover creates a new
                // one.
                validationAdorner.MouseLeave += (s, e) =>
                {
                    var tt = (ValidationToolTipLayer)validationAdorner.Tag;
                    if (tt != null)
                    {
                        tt.Close();
                        validationAdorner.Tag = null;
                    }
                };

                // Buttons get their marker moved left by half the marker's width instead of the
                // default 4.
                if (component is SilverButton)
                {
                    oHori = -(validationAdorner.Width / 2);
                }
                // The component must be a UIElement for the adorner to attach.
                layer.EnsureAdorner((UIElement)component, validationAdorner, oVert, hOff);
                layer.SetAdornerOffsets(validationAdorner, oHori, oY, double.NaN, double.NaN);
            }
        }

        /// <summary>
        /// Shows issues on the outcome components. Those offering this outcome get the full list,
        /// and every other path component is cleared. Example: issues for "Save" mark the Save
        /// button and clear the Cancel button.
        /// </summary>
        private void ShowPathValidationIssues(string outcomePath, ValidationIssue[] issues)
        {
            if (SilverDispatcher.IsOnUIThread == false)
            {
                SilverDispatcher.Send(ShowPathValidationIssues, outcomePath, issues);
            }
            else
            {
                // Components are enumerated only on the UI thread.
                var pathComponents = GetComponents().OfType<ISilverFormOutcomePathProvider>(); // Don't Manipulate componetns off the thread
                // Path providers that are not form components are skipped.
                foreach (var pathComp in pathComponents)
                {
                    if (pathComp == null)
                        continue;
                    
                    // cast the pathcomponent as ISilverFormComponent which every path comp should be
                    ISilverFormComponent silverComp = pathComp as ISilverFormComponent;
                    if (silverComp == null)
                        continue;
                    
                    // If the component is the involved outcome path - simply present validation and I'm done
                    if ((pathComp.PossibleOutcomeNames ?? new string[0]).Contains(outcomePath))
                        this.DisplayComponentValidation(silverComp, issues);
                    else
                        this.DisplayComponentValidation(silverComp, new ValidationIssue[] { });
                }
            }
        }

        /// <summary>
        /// Clears the markers of all outcome path components, on the UI thread.
        /// </summary>
        private void ClearOutcomeValidation()
        {
            if (SilverDispatcher.IsOnUIThread == false)
                SilverDispatcher.Send(this.ClearOutcomeValidation);
            else
            {
                foreach (var comp in this.GetComponents().OfType<ISilverFormOutcomePathProvider>().OfType<ISilverFormComponent>())
                {
                    this.DisplayComponentValidation(comp, new ValidationIssue[] { });
                }
            }
        }

        /// <summary>
        /// Lists missing required data for one outcome. Each output of the matching scenario that
        /// cannot be null must have a non-null value. A producer without a scenario for the path
        /// yields no issues.
        /// </summary>
        private IEnumerable<ValidationIssue> GetDataValidationIssues(ISilverFormDataProducer producer, string outcomePath)
        {
            OutcomeScenarioData outcomeScenario = null;
            // The scenario is found by ExitPointName on the UI thread; the first match wins.
            SilverDispatcher.Send(() => outcomeScenario = (producer.OutcomeScenarios ?? new OutcomeScenarioData[0]).FirstOrDefault(s => s.ExitPointName == outcomePath));
            if (outcomeScenario == null)
                return new ValidationIssue[0];

            var result = new List<ValidationIssue>();
            Dictionary<string, object> data = null;
            // Synchronous data is read on the UI thread; a null result counts as empty.
            SilverDispatcher.Send(() => data = producer.ProduceData(outcomePath));
            if (data == null)
                data = new Dictionary<string, object>();

            // Do Async
            if (producer is ISilverFormAsyncDataProducer && SilverDispatcher.IsOnUIThread == false)
            {
                // Async values overwrite synchronous ones with the same key.
                foreach (var asyncData in ((ISilverFormAsyncDataProducer)producer).ProduceAsyncData(outcomePath) ?? new Dictionary<string, object>())
                    data[asyncData.Key] = asyncData.Value;
            }
            
            // Example: output "Email" with CanBeNull false and no value gives "'Email' must be
            // specified".
            foreach (var dd in outcomeScenario.OutputData)
            {
                if (dd.CanBeNull == false && (data.ContainsKey(dd.Name) == false || data[dd.Name] == null))
                {
                    string message = null;
                    // A producer with its own message supplies the text, and an empty message from
                    // it means no issue is added.
                    if (producer is IDataMissingErrorMessageProvider)
                    {
                        message = ((IDataMissingErrorMessageProvider)producer).GetDataValidationErrorMessage(dd);
                        if (String.IsNullOrEmpty(message) == false)
                            result.Add(new ValidationIssue(producer, message, String.Empty));
                    }
                    else
                    {
                        message = String.Format("'{0}' must be specified", (dd.Name ?? ""));
                        result.Add(new ValidationIssue(producer, message, String.Empty));
                    }
                }
            }
            return result.AsEnumerable();
        }

        /// <summary>
        /// Returns a producer's runtime validation issues only when the producer implements
        /// IRuntimeValidationProvider and lists the path in RequiredOnOutputs; otherwise it returns
        /// an empty array.
        /// </summary>
        private IEnumerable<ValidationIssue> GetCustomValidationIssues(ISilverFormDataProducer producer, string outcomePath)
        {
            // Off the UI thread, the check runs on the UI thread and the result is materialized
            // there.
            if (SilverDispatcher.IsOnUIThread == false)
            {
                ValidationIssue[] syncIssues = null;
                SilverDispatcher.Send(() => syncIssues = this.GetCustomValidationIssues(producer, outcomePath).ToArray());
                return syncIssues;
            }

            // A null producer is reached only on the UI thread, because the Send above
            // dereferences nothing first.
            if (producer == null || producer is IRuntimeValidationProvider == false)
                return new ValidationIssue[0];

            // Null RequiredOnOutputs means no outcome requires the check.
            if (producer.RequiredOnOutputs == null || producer.RequiredOnOutputs.Contains(outcomePath) == false)
                return new ValidationIssue[0];

            return ((IRuntimeValidationProvider)producer).GetRuntimeValidationIssues();
        }

        /// <summary>
        /// Shows each issue on the component given as its Source, then clears every listed
        /// component that received none. Issues whose Source is not a form component are not shown.
        /// </summary>
        private void DisplayComponentValidation(IEnumerable<ISilverFormComponent> components, IEnumerable<ValidationIssue> issues)
        {
            // A null issue list leaves every marker unchanged, while an empty one clears the given
            // components.
            if (issues == null)
                return;

            // We need to switch back to the UI thread!
            if (SilverDispatcher.IsOnUIThread == false)
            {
                SilverDispatcher.Send(DisplayComponentValidation, components, issues);
                return;
            }

            // Update first the components we can
            List<ISilverFormComponent> shown = new List<ISilverFormComponent>();
            // All issues of one component are shown together in a single update.
            foreach (var grp in issues.GroupBy(vi => vi.Source).Where(g => g.Key is ISilverFormComponent))
            {
                ISilverFormComponent comp = (ISilverFormComponent)grp.Key;
                DisplayComponentValidation(comp, grp.ToArray());
                shown.Add(comp);
            }

            // Clear out the remaining componensts
            if (components != null)
            {
                // Example: components A and B with issues only for A mark A and clear B.
                foreach (var c in components)
                {
                    if (shown.Contains(c))
                        continue;

                    DisplayComponentValidation(c, new ValidationIssue[] { });
                }
            }
        }

        /// <summary>
        /// Opens the tooltip of a component's existing marker, closing any tooltip already shown.
        /// Components without a marker are ignored.
        /// </summary>
        private void ShowComponentValidationToolTip(ISilverFormComponent component, ValidationIssue[] issues)
        {
            if (!validationAdorners.ContainsKey(component.ComponentId))
                return;
            var adorner = validationAdorners[component.ComponentId];

            var tt = (ValidationToolTipLayer)adorner.Tag;
            if (tt != null)
            {
                if (tt.IsShown)
                    tt.Close();
            }
            tt = GetToolTipFor(issues);
            adorner.Tag = tt;
            tt.Show(adorner);
        }

        /// <summary>
        /// Builds a tooltip layer listing the issues. It closes on its own and shows no overlay.
        /// </summary>
        private static ValidationToolTipLayer GetToolTipFor(ValidationIssue[] issues)
        {
            ValidationToolTipLayer tooltipLayer = new ValidationToolTipLayer();
            ValidationToolTip tooltip = new ValidationToolTip();
            tooltip.Issues = issues;
            tooltipLayer.Content = tooltip;
            tooltipLayer.ShowOverlay = false;
            tooltipLayer.AutoClose = true;
            // The layer (and the overlay an AutoClose layer keeps) must not take the mouse from the marker, or
            // its MouseLeave closes the tooltip at once.
            tooltipLayer.IsHitTestVisible = false;
            return tooltipLayer;
        }

        /// <summary>
        /// Applies data-flow results as (data name, value) pairs to the current data. It then
        /// pushes the whole data set, on the UI thread, to consumers that declare any changed name
        /// as input.
        /// </summary>
        internal void UpdateDataFlowsData(Tuple<string, object>[] results)
        {
            // Marks the data as updated by data flows; consumers receive this key with the rest.
            this.currentFormData["__fromDataFlows"] = true;

            var changedData = new HashSet<string>();
            // A blank name is skipped. A null value removes a key that is present, and any other
            // value sets it. Example: [("Amount", 5), ("Note", null)] with "Note" present changes
            // both, while a null for an absent key changes nothing.
            foreach (var item in results ?? new Tuple<string, object>[0])
            {
                if (item == null || String.IsNullOrWhiteSpace(item.Item1))
                    continue;
                else if (this.currentFormData.ContainsKey(item.Item1) == true && item.Item2 == null)
                {
                    this.currentFormData.Remove(item.Item1);
                    changedData.Add(item.Item1);
                }
                else if (item.Item2 != null)
                {
                    this.currentFormData[item.Item1] = item.Item2;
                    changedData.Add(item.Item1);
                }
            }

            // Names are matched with FormDesigner.IsDataNameInList rather than direct string
            // equality.
            var consumers = this.consumers.Where(c => c != null && (c.InputData ?? new DataDescription[0]).Any(dd => dd != null && FormDesigner.IsDataNameInList(changedData, dd.Name))).ToArray();
            if (consumers != null && consumers.Length > 0)
            {
                // Every affected consumer receives the same full data set, not only the changed
                // values.
                var formData = new FormDataDictionary(this.CurrentFormData);
                SilverDispatcher.Send((cs) =>
                {
                    foreach (var consumer in cs)
                    {
                        consumer.ConsumeData(formData);
                    }
                }, consumers);
            }
        }

        /// <summary>
        /// Chooses an outcome on a worker thread. Unless validation is skipped, it clears and
        /// recomputes the issues of the outcome's producers and runs the custom rules for the
        /// outcome. Issues are gathered from visible components, from untargeted rules and from
        /// runtime validators. Any issue is shown on the outcome components and stops the
        /// selection; with none, the abstract SelectPath receives the data.
        /// </summary>
        public void SelectPath(string outcomeName, bool runValidation = true)
        {
            // Called on the UI thread, the work moves to a background thread and this call returns
            // at once.
            if (SilverDispatcher.IsOnUIThread == true)
            {
                SilverDispatcher.StartSafeThread(this.SelectPath, outcomeName, runValidation);
                return;
            }

            bool somethingElseShowingSpinner = false;
            try
            {
                // A second call while one is running only shows the spinner and returns. The
                // finally block then leaves the running call's state and spinner alone.
                lock (this.currentlySelectingPathLock)
                {
                    if (String.IsNullOrWhiteSpace(this.currentlySelectingPath) == false)
                    {
                        this.ShowSpinner(true);
                        somethingElseShowingSpinner = true;
                        return;
                    }
                    
                    // Claims the selection; the finally block releases it.
                    this.currentlySelectingPath = outcomeName;
                }

                // Producers having a scenario for this outcome, whose data and issues are checked.
                ISilverFormDataProducer[] producers = null;
                SilverDispatcher.Send(() =>
                {
                    producers = this.producers.Where(p => (p.OutcomeScenarios ?? new OutcomeScenarioData[0]).Any(s => s != null && s.ExitPointName == outcomeName)).ToArray();
                });

                // Producers that must run their own runtime checks for this outcome.
                IRuntimeValidationProvider[] validationProviders = null;
                SilverDispatcher.Send(() =>
                {
                    validationProviders = this.producers.Where(p => (p.RequiredOnOutputs ?? new string[0]).Contains(outcomeName))
                                                        .OfType<IRuntimeValidationProvider>()
                                                        .ToArray();
                });

                // Data is gathered before validation, and the same dictionary goes to the subclass
                // on success.
                Dictionary<string, object> data = this.GetFormData(paths: new string[] { outcomeName });
                // With validation off, or nothing to check, the outcome is selected directly.
                if (runValidation == false || ((producers == null || producers.Length == 0) && (validationProviders == null || validationProviders.Length == 0)))
                    this.SelectPath(outcomeName, data);
                else
                {
                    // First we validation the components
                    SilverDispatcher.Send(() =>
                    {
                        // Old issues are dropped so that fixed problems no longer block the
                        // outcome.
                        foreach (var comp in producers.OfType<ISilverFormComponent>())
                        {
                            this.ClearValidation(comp);
                        }
                    });

                    // Running off the UI thread, this completes before returning, so
                    // componentIssues is current when read below.
                    this.UpdateComponentsValidation(producers.OfType<ISilverFormComponent>(), new string[] { outcomeName });

                    FormCustomRule[] rules = this.CustomRules ?? new FormCustomRule[0];
                    // Only rules set to run on all outcomes or on this one take part.
                    rules = rules.Where(r => r != null && (r.ProcessOnAllOutcomes == true || (r.ProcessForOutcomes ?? new string[0]).Contains(outcomeName))).ToArray();
                    if (rules != null)
                    {
                        // Rules see all input data plus rule-specific producer output for this
                        // outcome.
                        var formData = this.GetFormData(new string[] { outcomeName }, involvedProducers: null, useAllInputData: true, forRules: true);
                        // As for the rules run on a change: the postback inputs read the buttons pressed.
                        formData["___postbackButtons"] = (this.postbackButtonsHistory == null ? new string[0] : this.postbackButtonsHistory.ToArray());
                        // Rules are run first and their results applied afterwards.
                        var handlers = rules.Select(r => FormRuleHandlerFactory.GetHandler(r)).ToArray();
                        FormRuleHandlerFactory.RunRules(handlers, this.FlowTrackingId, formData);
                        FormRuleHandlerFactory.ProcessRules(handlers, this);
                    }

                    // Now we are going to compile a list of all the issues relevant to the outcomepath
                    string[] componentNames = new string[0];
                    // Only issues of components that are visible now block the outcome.
                    SilverDispatcher.Send(() =>
                    {
                        componentNames = producers.OfType<ISilverFormComponent>().Where(c => c.IsFormComponentVisible()).Select(x => x.ComponentName).Where(n => String.IsNullOrWhiteSpace(n) == false).Distinct().ToArray();
                    });

                    // Data issues and custom rule issues of those components are combined without
                    // duplicates.
                    var componentsToBeValidated = (this.componentIssues == null ? new ValidationIssue[0] : this.componentIssues.Where(pair => componentNames.Contains(pair.Key)).Select(pair => pair.Value).ExpandLists().Distinct().ToArray());
                    if (this.componentRuleIssues != null)
                        componentsToBeValidated = this.componentRuleIssues.Where(pair => componentNames.Contains(pair.Key)).Select(pair => pair.Value).ExpandLists().Concat(componentsToBeValidated).Distinct().ToArray();


                    // Issues from rules that target no control apply to the whole outcome, and
                    // only when the rule covers this outcome.
                    if (this.customRuleIssues != null)
                    {
                        List<ValidationIssue> issues = new List<ValidationIssue>();
                        foreach (var pair in this.customRuleIssues)
                        {
                            // Rules are matched by name, and the first one wins.
                            var r = (this.CustomRules ?? new FormCustomRule[0]).FirstOrDefault(cr => cr.RuleName == pair.Key);
                            if (r == null || (r.ApplyToControls != null && r.ApplyToControls.Length > 0))
                                continue;

                            // Example: a rule limited to "Submit" does not block "Save", even with
                            // stored issues.
                            if (r.ProcessOnAllOutcomes == false && (r.ProcessForOutcomes ?? new string[0]).Contains(outcomeName) == false)
                                continue;

                            issues.AddRange(pair.Value ?? new ValidationIssue[] { });
                        }

                        if (issues.Count > 0)
                        {
                            issues.AddRange(componentsToBeValidated ?? new ValidationIssue[] { });
                            componentsToBeValidated = issues.ToArray();
                        }
                    }

                    // Allow runtime producers to add to the list 
                    var runtimeIssues = new List<ValidationIssue>();
                    // Runtime validators listed as required on this outcome add their issues. They
                    // are read on the UI thread.
                    SilverDispatcher.Send(() =>
                    {
                        foreach (var validationProvider in this.producers.OfType<IRuntimeValidationProvider>())
                        {
                            var prd = (ISilverFormDataProducer)validationProvider;
                            if ((prd.RequiredOnOutputs ?? new string[0]).Contains(outcomeName))
                            {
                                runtimeIssues.AddRange(validationProvider.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);
                            }
                        }
                    });

                    if (runtimeIssues != null && runtimeIssues.Count > 0)
                    {
                        runtimeIssues.AddRange(componentsToBeValidated ?? new ValidationIssue[] { });
                        componentsToBeValidated = runtimeIssues.ToArray();
                    }
                    // Any issue shows on the outcome components and ends the call without
                    // selecting.
                    if (componentsToBeValidated != null && componentsToBeValidated.Length > 0)
                    {
                        SilverDispatcher.Send(ShowPathValidationIssues, outcomeName, componentsToBeValidated);
                    }
                    else
                    {
                        // Everything is good!
                        this.SelectPath(outcomeName, data);
                    }
                }
            }
            finally
            {
                // Only the run that claimed the selection releases it and hides the spinner, even
                // when an exception was thrown.
                if (somethingElseShowingSpinner == false)
                {
                    lock (this.currentlySelectingPathLock)
                    {
                        this.currentlySelectingPath = null;
                    }
                    HideSpinner();
                }
            }
        }

        // ### UTILITY ###
        protected void ClearCaches()
        {
            // --- Clear cached outcome paths
            this.cachedOutcomePaths = null;

            // --- Visibility Rule cached data
            this.visibilityRulesCache = null;
            this.componentVisibilityRules = null;
            this.componentEnableRules = null;
            
            // --- Component Validation Issue data
            this.componentIssues = null;
            // Custom rule lookups and issue stores are rebuilt on the next UpdateValidationRules
            // call.
            this.customRulesByName = null;
            this.customRuleComponents = null;
            this.customRuleIssues = null;
            this.componentRuleIssues = null;

            // Markers are forgotten and removed from the VALIDATION layer, if there is one.
            if (this.validationAdorners != null)
            {
                this.validationAdorners.Clear();
                var validationLayer = GetAdornerLayer("VALIDATION");
                if (validationLayer != null)
                    validationLayer.RemoveAllAdorners();
            }

            // --- Flush the data production \ consumption pool
            if (this.producers != null)
                this.producers.Clear();

            // Consumers are unregistered along with producers; both are refilled only through
            // ReadComplete or OnComponentAdded.
            if (this.consumers != null)
                this.consumers.Clear();

            // The input dictionaries are emptied in place, so the caller's dictionary given to
            // CurrentFormData is emptied too.
            if (this.currentFormData != null)
                this.currentFormData.Clear();

            if (this.initialFormData != null)
                this.initialFormData.Clear();
        }

        /// <summary>
        /// Lets the background surface receive mouse input and passes it the current instruction's
        /// background form timestamp.
        /// </summary>
        protected override void SetupBackgroundSurface(PreviewSurface background)
        {
            background.IsHitTestVisible = true;

            if (background.Parameters != null)
            {
                // Requires CurrentInstruction to be set whenever the background has a Parameters
                // dictionary.
                background.Parameters.Add("registrationTimeStamp", this.CurrentInstruction.BackgroundFormTimeStamp);
            }
        }

    }
}
