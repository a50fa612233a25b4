/*
 * Defines a hyperlink-style form control that works like the sub-dialog button: picking FlowId
 * rebuilds FlowInputs and FlowOutputs through SubDataFlowHelper, and clicking it at runtime runs
 * the flow through SubDataFlowHelper.Execute. On top of that it adds font settings. TextFont is
 * computed by GetLabelAttributes from the UseFormFont flag and the stored attributes, and
 * UpdateTypedContent applies the result to the hyperlink and to a TextBlock holding the text.
 * UpdateTypedContent runs on Initialize and whenever TextFont changes after construction.
 */
using System;
using Welnotec.Editors.Attributes;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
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
    [Writable]
    [CategoryClassification(0, " Data")]
    [CategoryClassification(1, "Input Data")]
    [CategoryClassification(2, "Flow Data")]
    public class SilverSubDataFlowLink : ContentBase<HyperlinkButton>, INotifyPropertyChanged, ISubDataFlowControl
    {
        private string flowId;
        [WritableValue()]
        [PropertyClassification(1, "Flow ID", "Input Data")]
        [ElementRegistrationPickerEditor(ElementType.FlowSubDialog, BehaviorTypeName = "DecisionsFramework.Design.Flow.SubDialogDataFlowBehaviour")]
        [EmptyStringRule]
        public string FlowId
        {
            get { return flowId; }
            // IsFlowPicked is raised together with FlowId because it derives from it; the input
            // and output arrays are then refreshed for the new flow.
            set
            {
                flowId = value;
                OnPropertyChanged("FlowId");
                OnPropertyChanged("IsFlowPicked");
                UpdateFlowData();
            }
        }

        private FormCustomRuleInput[] inputs;
        [WritableValue()]
        [PropertyClassification(30, "Flow Inputs", "Flow Data")]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Ascending, false)]
        [PropertyHiddenByValue("IsFlowPicked", false, true)]
        public FormCustomRuleInput[] FlowInputs
        {
            get { return inputs; }
            set
            {
                inputs = value;
                OnPropertyChanged("FlowInputs");
            }
        }

        private FormDataFlowOutput[] outputs;
        [WritableValue()]
        [PropertyClassification(40, "Flow Outputs", "Flow Data")]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Ascending, false)]
        [PropertyHiddenByValue("IsFlowPicked", false, true)]
        public FormDataFlowOutput[] FlowOutputs
        {
            get { return outputs; }
            set
            {
                outputs = value;
                OnPropertyChanged("FlowOutputs");
            }
        }

        private string text = "Sub Dialog Link";
        [WritableValue()]
        [PropertyClassification(1, "Text", "Data")]
        [EmptyStringRule(BreakLevel.AllErrors)]
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        public bool IsFlowPicked
        {
            get { return !string.IsNullOrWhiteSpace(FlowId); }
        }

        /// <summary>
        /// Changing this raises TextFont as well, because the TextFont getter passes useFormFont to
        /// GetLabelAttributes and the font editor's visibility keys on this flag.
        /// </summary>
        private bool useFormFont = false;
        [WritableValue()]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set
            {
                useFormFont = value;
                OnPropertyChanged("UseFormFont");
                OnPropertyChanged("TextFont");
            }
        }

        private LabelAttributes buttonFontAttributes;
        /// <summary>
        /// False until the constructor has created buttonFontAttributes; until then,
        /// OnPropertyChange skips UpdateTypedContent.
        /// </summary>
        private bool isFontAttributesInitialized;
        [WritableValue()]
        [PropertyClassification(20, "Button Font Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            // Computed on each read from the UseFormFont flag and the stored attributes, rather
            // than returned as stored.
            get { return GetLabelAttributes(this.useFormFont, this.buttonFontAttributes); }
            set
            {
                // A null value is replaced by a fresh LabelAttributes, so buttonFontAttributes
                // stays non-null once the constructor has run.
                if (value == null)
                    this.buttonFontAttributes = new LabelAttributes();
                else
                    this.buttonFontAttributes = value;
                OnPropertyChanged("TextFont");
            }
        }

        private ShowUnderlineOptions showUnderline;
        [WritableValue()]
        [PropertyClassification(21, "Show Underline", "View")]
        public ShowUnderlineOptions ShowUnderline
        {
            get { return showUnderline; }
            set
            {
                showUnderline = value;
                OnPropertyChanged("ShowUnderline");
            }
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
        /// UpdateFlowData raises this with a callback for the flow's registration; the constructor
        /// subscribes OnGetFlowById to it.
        /// </summary>
        public event Action<Action<ElementRegistration>> GetFlow;

        /// <summary>
        /// Starts at 100 by 20, left-aligned and vertically centered, with the default text as
        /// plain content; Initialize applies the font-styled content later. The initialized flag is
        /// set only after the font attributes exist.
        /// </summary>
        public SilverSubDataFlowLink()
            : base(new Size(100, 20))
        {
            this.TypedContent.Content = Text;
            this.buttonFontAttributes = new LabelAttributes();
            this.isFontAttributesInitialized = true;
            this.TypedContent.HorizontalAlignment = HorizontalAlignment.Left;
            this.TypedContent.VerticalAlignment = VerticalAlignment.Center;
            this.TypedContent.Click += this.OnClick;
            this.GetFlow += this.OnGetFlowById;
            this.PropertyChanged += this.OnPropertyChange;
        }

        /// <summary>
        /// The flow runs only when the provided surface is a BaseFormRunSurface; otherwise the
        /// click does nothing.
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
        /// Since the helper may fill the arrays asynchronously, these notifications can go out
        /// before the new data; the setters raise their own when it arrives.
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

        /// <summary>
        /// A single TextBlock, reused on every update, that holds the text whenever font attributes
        /// are applied and carries the underline decoration.
        /// </summary>
        private TextBlock textBlock = new TextBlock();

        /// <summary>
        /// Applies the fonts and text once base initialization has finished.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.UpdateTypedContent();
        }

        /// <summary>
        /// With font attributes, the hyperlink gets the family, size, brush color, weight and
        /// style, while the TextBlock takes the text and underline; for example, IsBold true and
        /// IsItalic false give Bold weight and Normal style. A null TextFont leaves the text as
        /// plain string content.
        /// </summary>
        private void UpdateTypedContent()
        {
            var text = this.Text;
            var textFont = this.TextFont;
            if (textFont != null)
            {
                this.TypedContent.FontFamily = new FontFamily(textFont.FontFamily);
                this.TypedContent.FontSize = textFont.FontSize;
                this.TypedContent.Foreground = ColorUtilities.GetBrush(textFont.LabelColor);
                this.TypedContent.FontWeight = textFont.IsBold ? FontWeights.Bold : FontWeights.Normal;
                this.TypedContent.FontStyle = textFont.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                textBlock.TextDecorations = textFont.IsUnderlined ? TextDecorations.Underline : null;
                textBlock.Text = text;
                this.TypedContent.Content = textBlock;
            }
            else
                this.TypedContent.Content = text;
        }

        /// <summary>
        /// A Text change sets the plain string as the content; a TextFont change rebuilds the
        /// styled content through UpdateTypedContent, but only once construction has finished.
        /// </summary>
        private void OnPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Text")
            {
                TypedContent.Content = Text;
            }
            else if (e.PropertyName == "TextFont" || e.PropertyName == "Text")
            {
                if (this.isFontAttributesInitialized)
                    this.UpdateTypedContent();
            }
        }

        /// <summary>
        /// On the UI thread it re-runs itself on a worker through StartSafeThread; on the worker it
        /// fetches the registration for FlowId and passes it to callBack, which SubDataFlowHelper
        /// marshals back to the UI thread.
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
}
