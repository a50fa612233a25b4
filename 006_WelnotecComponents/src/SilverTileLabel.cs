/*
 * Shows a form label whose text and styling come from running a chosen flow at runtime. In the
 * designer the label shows fixed placeholder text. Setting FlowId starts a background lookup of
 * that flow's registration, which rebuilds FlowInputData and keeps entries whose names still
 * match. At runtime, Initialize and FormDataChanged call Load, which stamps the request time and
 * runs the flow off the UI thread, filling each input from the form's current data; a run that
 * finishes after a newer request began is dropped. A TileReturn with TileLabel details restyles
 * the text, and when it names an entity, a left click fetches that entity's actions and shows them
 * in a context menu.
 */
using Welnotec.Editors.Attributes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties.Attributes;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.CoreSteps.Metro;
using System.Windows;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Utilities;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Actions;
using DecisionsFramework.ServiceLayer.Actions;
using System.Windows.Input;
using System.ServiceModel;

namespace Welnotec.Components
{
    [SilverComponent("Tile Label")]
    public class SilverTileLabel : SilverTextBlock, IDataDependentComponent, IElementLinkProvider, IValidationSource, IBeforeRead, IReadComplete
    {
        /// <summary>
        /// Id of the flow run to fill the label. Setting it raises FlowId, which the
        /// OnPropertyChanged override below uses to rebuild FlowInputData for the new flow.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Flow ID", "Input Data")]
        [ElementRegistrationPickerEditor(ElementType.Flow)]
        public String FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                flowId = value;
                OnPropertyChanged("FlowId");
            }
        }

        /// <summary>
        /// Maps each flow input to a form data name. The getter never returns null and gives an
        /// empty array when unset, but the backing field can still be null, so methods that read
        /// the field guard it themselves.
        /// </summary>
        [WritableValue]
        [PropertyClassification(2, "Flow Input Data", "Input Data")]
        [ArrayTypeEditor(true, true, false, true, desiredSortOrder: ArraySortOrder.ByNameDesc)]
        public SilverLabelInputData[] FlowInputData
        {
            get { return flowInputData ?? new SilverLabelInputData[0]; }
            set
            {
                flowInputData = value;
                OnPropertyChanged("FlowInputData");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropDown, true)]
        public String CssClass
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

        #region IElementLink Implementation
        /// <summary>
        /// Reports the chosen flow, with role Flow, as an element this component uses. When FlowId
        /// is null, empty or whitespace it returns null rather than an empty array.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (!string.IsNullOrWhiteSpace(this.FlowId))
            {
                return new ElementUsageData[] { new ElementUsageData() { ToEntityId = this.FlowId, Role = "Flow" } };
            }
            return null;
        }
        #endregion

        #region IValidationSource Implementation
        /// <summary>
        /// Gives one fatal issue, tied to the FlowId property, when the field is null or empty, and
        /// an empty array otherwise.
        /// </summary>
        ValidationIssue[] IValidationSource.GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (string.IsNullOrEmpty(this.flowId))
            {
                issues.Add(new ValidationIssue(FlowId, "You must specify a flow id.", "A flow is used to get a value for the Tile Label.  Please select a flow.", BreakLevel.Fatal, "FlowId"));
            }
            return issues.ToArray();
        }
        #endregion
        
        /// <summary>
        /// Null until assigned; readers fall back to an empty array.
        /// </summary>
        private SilverLabelInputData[] flowInputData = null;
        private String flowId;
        private String cssClass;

        public SilverTileLabel()
            : base()
        {
        }

        /// <summary>
        /// At runtime the first flow run starts at once. In the designer only the placeholder text
        /// is set, so no flow runs while the form is being edited.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (base.EnvironmentState == SilverEnvironmentState.Runtime)
            {
                this.Load();
            }
            else if (base.EnvironmentState == SilverEnvironmentState.Design)
            {
                Text = "Tile Label";
            }
        }

        /// <summary>
        /// On a FlowId change, the rebuild is handed the current inputs before the list is cleared.
        /// Because of that order, inputs whose names match the new flow's inputs keep their form
        /// data mapping when the rebuilt list arrives, while the empty list shows in the meantime.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "FlowId")
            {
                this.UpdateFlowInputs(flowId, this.flowInputData);
                this.flowInputData = new SilverLabelInputData[0];
                OnPropertyChanged("FlowInputData");
            }
        }

        #region Flow Inputs

        /// <summary>
        /// True between BeforeRead and ReadComplete, while saved values are being loaded.
        /// UpdateFlowInputs returns early during that time, so a stored FlowId being read back does
        /// not start a registration lookup.
        /// </summary>
        private bool isDeserializing = false;

        public override void BeforeRead()
        {
            base.BeforeRead();
            isDeserializing = true;
        }
        public override void ReadComplete()
        {
            base.ReadComplete();
            isDeserializing = false;
        }

        /// <summary>
        /// Receives the paths of form data that changed and reruns the flow at most once if any
        /// input maps to one of them. For example, paths {"Name"} with an input mapped to "Name"
        /// calls Load, and the break stops a second run when two inputs match.
        /// </summary>
        public void FormDataChanged(string[] dataPaths)
        {
            dataPaths = dataPaths ?? new string[0];
            foreach (var inputData in FlowInputData ?? new SilverLabelInputData[0])
            {
                if (dataPaths.Contains(inputData.FormDataName))
                {
                    Load();
                    break;
                }
            }
        }

        /// <summary>
        /// Time of the latest Load. Each run compares its own stamp with this one to tell whether a
        /// newer request has begun.
        /// </summary>
        private DateTime searchTimeStamp;
        /// <summary>
        /// Last TileReturn displayed; the click handler reads it to look up entity actions.
        /// </summary>
        private TileReturn result;

        /// <summary>
        /// Does nothing when no runtime form surface is provided. The stamp is set before the run
        /// starts so that any run already in progress can see it has been overtaken.
        /// </summary>
        private void Load()
        {
            ISilverRuntimeFormSurface surface = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<ISilverRuntimeFormSurface>(this);
            if (surface != null)
            {
                this.searchTimeStamp = DateTime.Now;
                this.PerformFlowSearch(surface, searchTimeStamp);
            }
        }

        /// <summary>
        /// A call on the UI thread restarts itself on a worker through StartSafeThread and returns.
        /// The worker takes a snapshot of the form data, builds one name and value pair per input
        /// and runs the flow synchronously. Any exception is kept rather than thrown, so the
        /// display can still be reset and the error shown afterwards.
        /// </summary>
        private void PerformFlowSearch(ISilverRuntimeFormSurface surface, DateTime timeStamp)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<ISilverRuntimeFormSurface, DateTime>(this.PerformFlowSearch, surface, timeStamp);
            }
            else
            {
                Exception executingException = null;
                // This local hides the result field; the field is set only inside
                // DisplayFlowResult.
                FlowCompletedInstruction result = null;
                try
                {
                    Dictionary<string, object> surfaceData = surface.GetCurrentData();

                    FlowExecutionServiceClient client = new FlowExecutionServiceClient();

                    List<DataPair> inputData = new List<DataPair>();
                    // Reads the field, so a null list is replaced here explicitly. An input with
                    // no matching form data sends a null value.
                    foreach (var input in this.flowInputData ?? new SilverLabelInputData[0])
                    {
                        inputData.Add(new DataPair() { Name = input.InputName, OutputValue = input.GetValue(surface, surfaceData) });
                    }

                    result = client.RunSyncFlowWithData(SilverServices.Context, this.FlowId, inputData.ToArray());
                }
                catch (Exception ex)
                {
                    executingException = ex;
                }

                // CompareTo above zero means Load set a later stamp after this run began; a run
                // with an equal stamp still displays.
                if (this.searchTimeStamp.CompareTo(timeStamp) > 0)
                {
                    return; // this load was stale, another one began on top of it
                }

                // UI work goes back through Send. The click handler is removed first, so it is
                // attached at most once and only re-added when the new result names an entity.
                // Only the first output is shown; with no output, null is passed, which leaves the
                // text as it was.
                SilverDispatcher.Send(() =>
                {
                    this.TypedContent.MouseLeftButtonUp -= this.TypedContent_MouseLeftButtonUp;
                    if (result != null && result.ResultData != null && result.ResultData.Length > 0)
                        this.DisplayFlowResult(result.ResultData[0].OutputValue);
                    else
                        this.DisplayFlowResult(null);

                    // Comes after the display step, so a failed run still has its click handler
                    // removed before the error appears.
                    if (executingException != null)
                        SilverErrorPopup.ShowErrorPopup(executingException);
                });
            }
        }

        /// <summary>
        /// Looks up the flow's registration on a worker thread and builds one entry per declared
        /// input, in the registration's order. An existing entry with the same name is reused
        /// together with its FormDataName, new names get a fresh entry, and inputs the flow no
        /// longer declares are dropped. If the lookup throws or finds nothing, the method returns
        /// without assigning flowInputData.
        /// </summary>
        private void UpdateFlowInputs(string flowId, SilverLabelInputData[] currentInputs)
        {
            if (this.isDeserializing)
                return;

            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<string, SilverLabelInputData[]>(this.UpdateFlowInputs, flowId, currentInputs);
            }
            else
            {
                ElementRegistration flowRegistration = null;
                try
                {
                    flowRegistration = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, flowId);
                }
                catch { }

                if (flowRegistration == null)
                    return;

                if (currentInputs == null)
                    currentInputs = new SilverLabelInputData[0];

                // For example, current inputs [A mapped to X, C] and flow inputs [A, B] give [the
                // same A still mapped to X, a new B]; null descriptions are skipped.
                SilverLabelInputData[] newInputs =
                    (flowRegistration.InputData ?? new DataDescription[0])
                        .Where(dd => dd != null)
                        .Select(dd =>
                            currentInputs.FirstOrDefault(ci => ci != null && ci.InputName == dd.Name) ??
                                new SilverLabelInputData() { Data = dd })
                        .ToArray();

                // Assigned on the UI thread and then announced, so editors bound to FlowInputData
                // refresh.
                SilverDispatcher.Send<SilverLabelInputData[]>(x =>
                {
                    this.flowInputData = x;
                    this.OnPropertyChanged("FlowInputData");
                }, newInputs);
            }
        }

        #endregion
        #region Display Result

        /// <summary>
        /// Ignores anything that is not a TileReturn with TileLabel details. Otherwise it copies
        /// the text, size, font, colour and both alignments onto the text block and keeps the
        /// return for the click handler. An alignment value outside the listed cases leaves the
        /// current alignment unchanged.
        /// </summary>
        private void DisplayFlowResult(object obj)
        {
            if (obj is TileReturn)
            {
                result = obj as TileReturn;
                if (result.TileDetails is TileLabel)
                {
                    TileLabel tLabel = (TileLabel)result.TileDetails;

                    TypedContent.Text = tLabel.Text;
                    TypedContent.FontSize = tLabel.FontSize;
                    TypedContent.FontFamily = new FontFamily(tLabel.FontFamily);
                    TypedContent.Foreground = DesignerColorUtilities.ConvertToBrush(tLabel.FontColor);
                    switch (tLabel.VerticalAlign)
                    {
                        case TileVerticalAlign.Bottom:
                            TypedContent.VerticalAlignment = VerticalAlignment.Bottom;
                            break;
                        case TileVerticalAlign.Middle:
                            TypedContent.VerticalAlignment = VerticalAlignment.Center;
                            break;
                        case TileVerticalAlign.Top:
                            TypedContent.VerticalAlignment = VerticalAlignment.Top;
                            break;
                    }
                    switch (tLabel.HorizontalAlign)
                    {
                        case TileHorizontalAlign.Center:
                            TypedContent.HorizontalAlignment = HorizontalAlignment.Center;
                            break;
                        case TileHorizontalAlign.Left:
                            TypedContent.HorizontalAlignment = HorizontalAlignment.Left;
                            break;
                        case TileHorizontalAlign.Right:
                            TypedContent.HorizontalAlignment = HorizontalAlignment.Right;
                            break;
                    }

                    // Clicking is enabled only when both the entity id and its type name are
                    // present.
                    if (!string.IsNullOrEmpty(result.EntityId) && !string.IsNullOrEmpty(result.EntityTypeName))
                    {
                        TypedContent.MouseLeftButtonUp += this.TypedContent_MouseLeftButtonUp;
                    }
                }
            }
        }
        /// <summary>
        /// Uses the stored result, so the menu matches the tile shown most recently.
        /// </summary>
        private void TypedContent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.GetEntityActions(result, TypedContent);
        }

        /// <summary>
        /// Fetches the entity's action headers off the UI thread, then shows them on the UI thread
        /// through Send.
        /// </summary>
        protected void GetEntityActions(TileReturn result, UIElement element)
        {
            SilverDispatcher.StartThread(() =>
            {
                ActionHeader[] actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[1], result.EntityTypeName, result.EntityId);
                SilverDispatcher.Send(() => this.ShowActions(actions, result, element));
            });
        }

        /// <summary>
        /// Builds menu items from the action headers for the entity and opens a menu below the
        /// clicked element; the menu closes and hides by itself.
        /// </summary>
        protected void ShowActions(ActionHeader[] actions, TileReturn result, UIElement element)
        {
            ContextMenuItem[] contextMenuItem = ContextMenuItemsBuilder.BuildActions(actions, result.EntityTypeName, result.EntityId, "");
            ContextMenuView contextMenu = new ContextMenuView(contextMenuItem);
            contextMenu.AutoCloseMenu = true;
            contextMenu.AutoHideMenu = true;
            contextMenu.ShowAtBottom(element);
        }
        #endregion

    }

    /// <summary>
    /// One flow input and the form data that feeds it. The input's description is saved as four
    /// separate values, and Data rebuilds it from them.
    /// </summary>
    [Writable]
    public class SilverLabelInputData : INotifyPropertyChanged
    {
        private string formDataName;

        public SilverLabelInputData()
        { }

        [WritableValue]
        [PropertyHidden]
        public DecisionsType DataType { get; set; }
        [WritableValue]
        [PropertyHidden]
        public string DataName { get; set; }
        [WritableValue]
        [PropertyHidden]
        public bool DataIsList { get; set; }
        [WritableValue]
        [PropertyHidden]
        public bool DataCanBeNull { get; set; }
        /// <summary>
        /// Derived from the four saved values rather than saved itself, and null when DataType is
        /// null. Setting null clears all four. Every set raises InputName so the displayed name
        /// refreshes.
        /// </summary>
        [PropertyHidden]
        public DataDescription Data
        {
            get
            {
                return this.DataType == null 
                    ? null
                    : new DataDescription(this.DataType, this.DataName, this.DataIsList, this.DataCanBeNull);
            }
            set
            {
                this.DataType = (value == null ? null : value.Type);
                this.DataName = (value == null ? null : value.Name);
                this.DataIsList = (value != null && value.IsList);
                this.DataCanBeNull = (value != null && value.CanBeNull);
                this.OnPropertyChanged("InputName");
            }
        }

        /// <summary>
        /// Shows [not set] when DataName is blank or whitespace; the setter ignores values.
        /// </summary>
        [ReadonlyEditor()]
        [PropertyClassification(1, "Flow Input Name", "Flow Input")]
        public string InputName
        {
            get { return string.IsNullOrWhiteSpace(this.DataName) ? "[not set]" : this.DataName; }
            set { }
        }

        [ReadonlyEditor()]
        [PropertyClassification(2, "Is List", "Flow Input")]
        public bool InputIsList
        {
            get { return this.DataIsList; }
            set { }
        }

        /// <summary>
        /// Name of the form data that feeds this input; FormDataChanged also compares changed paths
        /// against it. Assigning the same value again raises no change event.
        /// </summary>
        [WritableValue]
        [PropertyClassification(3, "Form Data", "Source")]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleDataSelectorEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        public string FormDataName
        {
            get { return this.formDataName; }
            set
            {
                if (this.formDataName == value)
                    return;
                this.formDataName = value;
                this.OnPropertyChanged("FormDataName");
            }
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0}", InputName);
        }

        /// <summary>
        /// Looks the mapped name up in the form data snapshot and returns null when there is no
        /// snapshot, no mapping or no such key.
        /// </summary>
        public object GetValue(ISilverRuntimeFormSurface surface, Dictionary<string, object> surfaceData)
        {
            if (surfaceData != null && !string.IsNullOrWhiteSpace(this.formDataName) && surfaceData.ContainsKey(this.formDataName))
                return surfaceData[this.formDataName];
            return null;
        }
    }

}
