/*
 * An image form control that runs a chosen sub data flow when clicked at runtime. Setting FlowId
 * raises change notifications and hands the GetFlow event to SubDataFlowHelper.UpdateFlowData to
 * refresh the inputs and outputs. The constructor wires GetFlow to OnGetFlowById, which fetches
 * the flow's ElementRegistration from configuration storage off the UI thread. The displayed
 * picture follows ImageInfo change notifications. On load, Read stages raw PNG bytes that
 * ReadComplete then applies, so ReadComplete must run after Read.
 */
using System;
using Welnotec.Editors.Attributes;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Image;
using DecisionsFramework.SL;
using Welnotec.Components;
using ImageExtenders = NorbeTix.UI.ImageExtenders;
using SilverServices = NorbeTix.UI.SilverServices;


namespace Welnotec.Designers.Flows.Executioner
{
    [Writable]
    [CategoryClassification(0, " Data")]
    [CategoryClassification(1, "Input Data")]
    [CategoryClassification(2, "Flow Data")]
    public class SilverSubDataFlowImage : ContentBase<Image>, INotifyPropertyChanged, ISubDataFlowControl, IReadComplete
    {
        #region Constructor

        /// <summary>
        /// Holds an image built from stream bytes in Read until ReadComplete assigns it; it stays
        /// null when nothing was staged.
        /// </summary>
        private ImageInfo tempImageInfo = null;

        /// <summary>
        /// Default size is 120 by 30, and Stretch.Fill makes the image fill whatever size the
        /// control is given.
        /// </summary>
        public SilverSubDataFlowImage():base( new Size(120,30))
        {
            TypedContent.Stretch = Stretch.Fill;
            TypedContent.Cursor = Cursors.Hand ;
            TypedContent.MouseLeftButtonDown += OnClick;
            GetFlow += OnGetFlowById;
            PropertyChanged += OnPropertyChange;
        }

        #endregion


        #region Pickers
        string flowId;
        FormCustomRuleInput[] inputs;
        FormDataFlowOutput[] outputs;

        [WritableValue]
        [PropertyClassification(1, "Flow ID", new[] { "Input Data" })]
        [ElementRegistrationPickerEditor(new[] { ElementType.FlowSubDialog }, BehaviorTypeName = "DecisionsFramework.Design.Flow.SubDialogDataFlowBehaviour")]
        [DecisionsFramework.Utilities.validation.Rules.EmptyStringRule]
        public string FlowId
        {
            get { return flowId; }
            set
            {
                // UpdateFlowData runs on every assignment, including a null or blank id.
                flowId = value;
                OnPropertyChanged("FlowId");
                // Raising IsFlowPicked lets PropertyHiddenByValue re-evaluate whether the input
                // and output editors are shown.
                OnPropertyChanged("IsFlowPicked");
                UpdateFlowData();
            }
        }

        [WritableValue]
        [PropertyClassification(30, "Flow Inputs", new[] { "Flow Data" })]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Up, false)]
        [PropertyHiddenByValue("IsFlowPicked", false)]
        public FormCustomRuleInput[] FlowInputs
        {
            get { return inputs; }
            set
            {
                inputs = value;
                OnPropertyChanged("FlowInputs");
            }
        }

        [WritableValue]
        [PropertyClassification(40, "Flow Outputs", new[] { "Flow Data" })]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Up,false)]
        [PropertyHiddenByValue("IsFlowPicked", false)]
        public FormDataFlowOutput[] FlowOutputs
        {
            get { return outputs; }
            set
            {
                outputs = value;
                OnPropertyChanged("FlowOutputs");
            }
        }

      
        ImageInfo imageInfo;

        [WritableValue]
        [PropertyClassification(1, "Image", new[] { "Data" })]
        public ImageInfo ImageInfo
        {
            get { return imageInfo; }
            set
            {
                imageInfo = value;
                OnPropertyChanged("ImageInfo");
            }
        }



        /// <summary>
        /// Derived from FlowId on each read, so it has no backing field. For example, "   " gives
        /// false, which hides Flow Inputs and Flow Outputs.
        /// </summary>
        public bool IsFlowPicked { get { return !String.IsNullOrWhiteSpace(FlowId); } }

        string cssClass;

        [WritableValue]
        [DecisionsFramework.Design.Properties.PropertyClassification(-5, "Css Class", new[] { "View" })]
        [DecisionsFramework.Design.Properties.SelectStringEditor("CssClassList")]
        public string CssClass { get { return cssClass; } set { cssClass = value; OnPropertyChanged("CssClass"); } }
        /// <summary>
        /// Subscribers receive a callback to invoke with the found flow registration; the
        /// constructor subscribes OnGetFlowById.
        /// </summary>
        public event Action<Action<ElementRegistration>> GetFlow;

        void UpdateFlowData()
        {
            
                // Passes the current GetFlow delegate so the helper can request the flow
                // registration through it.
                SubDataFlowHelper.UpdateFlowData(this, GetFlow);

            // Re-raised after the helper call so property editors read the inputs and outputs
            // again.
            this.OnPropertyChanged("FlowOutputs");
            this.OnPropertyChanged("FlowInputs");
        }

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Event Handlers

        void OnClick(object sender, RoutedEventArgs routedEventArgs)
        {

            // Only a BaseFormRunSurface can run the flow; with any other surface, or none, the
            // click does nothing.
            ISilverRuntimeFormSurface runtimeSurface = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<ISilverRuntimeFormSurface>(this);

            if (runtimeSurface is Forms.Runtime.BaseFormRunSurface)
            {
                SubDataFlowHelper.Execute((Forms.Runtime.BaseFormRunSurface)runtimeSurface, this);
            }

        }

        protected void OnPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            // Only ImageInfo changes update the displayed source; other property names are ignored
            // here.
            if (e.PropertyName == "ImageInfo")
            {
                ImageExtenders.SetSource(this.TypedContent, this.ImageInfo);
            }
        }

        public void OnGetFlowById(Action<ElementRegistration> callBack)
        {
            // The storage call is kept off the UI thread: on the UI thread the method re-enters
            // itself via StartSafeThread with the same callback, and the else branch runs there,
            // so the callback runs on the lookup thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(OnGetFlowById, callBack);
            }
            else
            {
                ConfigurationStorageServiceClient cssc = new ConfigurationStorageServiceClient();
                // Looks up the registration by the current FlowId and passes the result to the
                // callback unchanged.
                ElementRegistration rule = cssc.GetByID(SilverServices.Context, FlowId);

                callBack.Invoke(rule);
            }
        }

        #endregion

        #region Read/Write

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // Bytes stored under "Image" are staged as a PNG ImageInfo rather than assigned
            // directly; null or empty arrays are skipped, leaving tempImageInfo null.
            if (stream.ContainsValue("Image"))
            {
                byte[] rawData = stream.GetValue<byte[]>("Image");
                if (rawData != null && rawData.Length > 0)
                {
                    this.tempImageInfo = new ImageInfo()
                    {
                        ImageType = ImageInfoType.Png,
                        RawData = rawData
                    };
                }
            }
        }

        public void ReadComplete()
        {
            if (this.tempImageInfo != null)
            {
                // Assigning through the property raises the ImageInfo change, which sets the image
                // source via OnPropertyChange; clearing the staged value stops a later
                // ReadComplete from reapplying it.
                this.ImageInfo = this.tempImageInfo;
                this.tempImageInfo = null;
            }
            else
                ImageExtenders.SetSource(this.TypedContent, this.ImageInfo);
        }

        #endregion
    }
}
