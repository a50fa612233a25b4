/*
 * Defines a form button that, when clicked at runtime, opens a chosen sub-dialog flow in its own
 * window and feeds the flow's results back into the form, along with a static helper that the link
 * control uses as well. Setting FlowId triggers UpdateFlowData, which raises the GetFlow event to
 * fetch the flow's registration and then rebuilds FlowInputs and FlowOutputs from it. The button
 * subscribes its own OnGetFlowById to GetFlow, and that method fetches the registration from
 * configuration storage on a worker thread. On click, SubDataFlowHelper.Execute gathers input
 * values from the run surface and opens the flow window; when the flow ends other than by Cancel,
 * it maps the flow's results back through FlowOutputs.
 */
using System;
using Welnotec.Editors.Attributes;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.validation.Rules;
using Welnotec.Components;
using Welnotec.Designers.Forms.Runtime;

namespace Welnotec.Designers.Flows.Executioner
{
    /// <summary>
    /// Each property setter raises PropertyChanged with its own name, and OnPropertyChange reacts
    /// to Text by copying it into the hosted Button.
    /// </summary>
    [Writable]
    [CategoryClassification(0, " Data")]
    [CategoryClassification(1, "Input Data")]
    [CategoryClassification(2, "Flow Data")]
    public class SilverSubDataFlowButton : ContentBase<Button>,
        INotifyPropertyChanged, ISubDataFlowControl
    {
        private string flowId;
        [WritableValue()]
        [PropertyClassification(1, "Flow ID", "Input Data")]
        [ElementRegistrationPickerEditor(ElementType.FlowSubDialog, BehaviorTypeName = "DecisionsFramework.Design.Flow.SubDialogDataFlowBehaviour")]
        [EmptyStringRule]
        public string FlowId
        {
            get { return flowId; }
            // IsFlowPicked is derived from FlowId, so its change is raised here too; the Flow
            // Inputs and Flow Outputs attributes key their visibility on it. UpdateFlowData then
            // rebuilds both arrays for the new flow.
            set {
                flowId = value;
                OnPropertyChanged("FlowId");
                OnPropertyChanged("IsFlowPicked");
                UpdateFlowData();
            }
        }

        /// <summary>
        /// Input mappings for the picked flow; SubDataFlowHelper.UpdateFlowData rebuilds them and
        /// keeps any entry whose InputName still matches a flow input.
        /// </summary>
        private FormCustomRuleInput[] inputs;
        [WritableValue()]
        [PropertyClassification(30, "Flow Inputs", "Flow Data")]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Ascending, false)]
        [PropertyHiddenByValue("IsFlowPicked", false, true)]
        public FormCustomRuleInput[] FlowInputs
        {
            get { return inputs; }
            set { inputs = value; OnPropertyChanged("FlowInputs"); }
        }

        /// <summary>
        /// Output mappings for the picked flow; a rebuild keeps any entry whose OutputName still
        /// matches an output of the flow's ChangeData outcome.
        /// </summary>
        private FormDataFlowOutput[] outputs;
        [WritableValue()]
        [PropertyClassification(40, "Flow Outputs", "Flow Data")]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Ascending, false)]
        [PropertyHiddenByValue("IsFlowPicked", false, true)]
        public FormDataFlowOutput[] FlowOutputs
        {
            get { return outputs; }
            set { outputs = value; OnPropertyChanged("FlowOutputs"); }
        }

        private string text = "Sub Dialog Button";
        [WritableValue()]
        [PropertyClassification(1, "Text", "Data")]
        [EmptyStringRule(BreakLevel.AllErrors)]
        public string Text
        {
            get { return text; }
            set { text = value; OnPropertyChanged("Text"); }
        }

        /// <summary>
        /// True when FlowId has non-whitespace text, so "  " gives false. It has no backing field
        /// and is announced only by the FlowId setter.
        /// </summary>
        public bool IsFlowPicked
        {
            get { return !string.IsNullOrWhiteSpace(FlowId); }
        }

        private string cssClass;
        [WritableValue()]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; OnPropertyChanged("CssClass"); }
        }

        /// <summary>
        /// UpdateFlowData raises this with a callback that takes the flow's ElementRegistration;
        /// the constructor subscribes OnGetFlowById, so a lookup runs whenever FlowId is set to a
        /// non-empty value.
        /// </summary>
        public event Action<Action<ElementRegistration>> GetFlow;

        /// <summary>
        /// Default size is 120 by 25. Content is set directly here because OnPropertyChange is
        /// subscribed only afterward.
        /// </summary>
        public SilverSubDataFlowButton()
            : base(new Size(120, 25))
        {
            ThemeManager.SetStyleKey(TypedContent, "Button");
            TypedContent.Content = Text;
            this.TypedContent.Click += this.OnClick;
            this.GetFlow += this.OnGetFlowById;
            this.PropertyChanged += this.OnPropertyChange;
        }

        /// <summary>
        /// The flow runs only when the surface provided to this control is a BaseFormRunSurface;
        /// with any other surface, or none, the click does nothing.
        /// </summary>
        private void OnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            ISilverRuntimeFormSurface element = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<ISilverRuntimeFormSurface>(this);
            if (element is BaseFormRunSurface)
            {
                SubDataFlowHelper.Execute((BaseFormRunSurface)element, this);
            }
        }

        /// <summary>
        /// For a non-empty FlowId the helper fills the arrays later, from a callback, so these two
        /// notifications go out before the new data arrives; the setters called in that callback
        /// then raise their own.
        /// </summary>
        private void UpdateFlowData()
        {
            SubDataFlowHelper.UpdateFlowData(this, GetFlow);
            OnPropertyChanged("FlowOutputs");
            OnPropertyChanged("FlowInputs");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Text")
            {
                TypedContent.Content = Text;
            }
        }

        /// <summary>
        /// Called on the UI thread, it restarts itself on a worker via StartSafeThread so the
        /// blocking GetByID call stays off the UI. On the worker it fetches the registration for
        /// the current FlowId and hands it to callBack; the helper treats a null registration as a
        /// flow with no data.
        /// </summary>
        public void OnGetFlowById(Action<ElementRegistration> callBack)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<Action<ElementRegistration>>(this.OnGetFlowById, callBack);
            }
            else
            {
                var serviceClient = new ConfigurationStorageServiceClient();
                var flow = serviceClient.GetByID(SilverServices.Context, FlowId);
                callBack(flow);
            }
        }
    }

    /// <summary>
    /// Logic shared by the button and link controls through ISubDataFlowControl.
    /// </summary>
    public static class SubDataFlowHelper
    {
        /// <summary>
        /// An empty or whitespace FlowId clears both arrays at once. Otherwise the arrays are
        /// replaced only when getFlow calls back, and a null getFlow leaves them as they were.
        /// </summary>
        public static void UpdateFlowData(ISubDataFlowControl subDataFlowControl, Action<Action<ElementRegistration>> getFlow)
        {
            if (String.IsNullOrWhiteSpace(subDataFlowControl.FlowId))
            {
                subDataFlowControl.FlowInputs = new FormCustomRuleInput[0];
                subDataFlowControl.FlowOutputs = new FormDataFlowOutput[0];
            }
            else
            {
                if (getFlow == null) return;

                // The lookup answers on a worker; the component (and the designer hearing it) changes on the UI thread.
                getFlow(registration => SilverDispatcher.Send(() =>
                {

                    DataDescription[] inputData = null;
                    DataDescription[] outputData = null;

                    if (registration != null)
                    {
                        inputData = registration.InputData;
                        if (registration.OutcomeData != null)
                        {
                            // Outputs come only from the outcome whose exit point is named
                            // ChangeData; without such an outcome, the output list ends up empty.
                            var scenarioOutcomeData = registration.OutcomeData.FirstOrDefault(s => s.ExitPointName == "ChangeData");
                            if (scenarioOutcomeData != null)
                                outputData = scenarioOutcomeData.OutputData;
                        }
                    }

                    // The earlier arrays are read so that existing mappings survive a refresh.
                    // With old inputs A and B and a flow that now declares B and C, the result
                    // holds the old B object and a new C, and A is dropped; results follow the
                    // flow's order.
                    var oldInputs = subDataFlowControl.FlowInputs ?? new FormCustomRuleInput[0];
                    var oldOutputs = subDataFlowControl.FlowOutputs ?? new FormDataFlowOutput[0];

                    subDataFlowControl.FlowInputs = (inputData ?? new DataDescription[0]).Select(
                        dd =>
                        {
                            // Inputs match on the description's ToString(), which is its Name, as
                            // outputs match on Name.
                            var oldInput = oldInputs.FirstOrDefault(oi => oi.InputName == dd.ToString());
                            return oldInput ?? new FormCustomRuleInput() { InputDescription = dd };
                        }).ToArray();

                    subDataFlowControl.FlowOutputs = (outputData ?? new DataDescription[0]).Select(
                        dd =>
                        {
                            var oldOutput = oldOutputs.FirstOrDefault(oo => oo.OutputName == dd.Name);
                            // A new output is mapped, not ignored, by default; for an output named
                            // Total, its form data name is "Flow: Total".
                            return
                                oldOutput ?? new FormDataFlowOutput()
                                {
                                    OutputType = dd.Type,
                                    OutputName = dd.Name,
                                    IsList = dd.IsList,
                                    CanBeNull = dd.CanBeNull,
                                    Ignore = false,
                                    FormDataName = String.Format("Flow: {0}", dd.Name)
                                };
                        }).ToArray();
                }));
            }
        }

        /// <summary>
        /// GetInputData receives FlowInputs and hands a value to the callback. That value becomes
        /// the "flowData" entry, next to "flowId", in the dictionary the FormRunSurfaceWindow is
        /// built with.
        /// </summary>
        public static void Execute(BaseFormRunSurface surface, ISubDataFlowControl dataFlowControl)
        {
            var baseSurface = surface;
            baseSurface.GetInputData(dataFlowControl.FlowInputs, dp =>
            {
                var flowData = new Dictionary<string, object>();
                flowData.Add("flowId", dataFlowControl.FlowId);
                flowData.Add("flowData", dp);
                var host = new FormRunSurfaceWindow(flowData, null);
                host.OnFlowExecutionCompleted += delegate(object s, EventArgs args)
                {
                    FlowCompletedInstruction result = host.FlowCompletedInstruction;
                    // Any result other than Cancel maps its ResultData into the form through
                    // FlowOutputs; a cancelled flow changes nothing.
                    if (result.ResultName != "Cancel")
                    {
                        baseSurface.ProcessSubFlowData(dataFlowControl.FlowOutputs, result.ResultData);
                    }
                };
                // The window is shown from inside the GetInputData callback, so nothing opens
                // until the input data has been handed over.
                host.Show();
            });
        }
    }
}
