/*
 * Metro tiles page part for the Silverlight designer. It exposes a flow picker, tile height,
 * separator width and colour, fill mode and two CSS class choices as editable properties. Each
 * setter stores the value and raises a change notification with the property's name. At runtime it
 * renders no tiles: InitializeRuntimeState only appends a text block saying the feature is
 * unsupported, and DisplayFlowExecutionResult discards any result it receives.
 */
namespace Welnotec.Components.Page.Tiles {
    using System.Windows.Controls;
    using NorbeTix.UI.Controls;
    using DecisionsFramework.Design.Flow.CoreSteps.Metro;

    public partial class TilesPart : AbstractMetroTileSilverPart {

        /// <summary>
        /// Backing field for TileCssClass.
        /// </summary>
        private string tilecssClass;
        public TilesPart()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Backing fields for the View-category properties below. None is initialized, so the
        /// numeric and enum fields start at their zero value and the CSS class string at null.
        /// </summary>
        private int _tileHeight;
        private int _sepratorWidth;
        private NorbeTix.UI.Utilities.DesignerColor _sepratorColor;
        private string cssClass;
        private TilesFillMode _fillMode;
        /// <summary>
        /// The picker limits choices to Flow elements registered with the TilesReturnFlowBehavior
        /// behavior type. RequiredProperty marks the flow as required, with the given prompt.
        /// </summary>
        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        [Welnotec.Editors.Attributes.ElementRegistrationPickerEditor(new DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType[] {
            DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow}, BehaviorTypeName="DecisionsFramework.Design.Flow.CoreSteps.Metro.TilesReturnFlowBehavior"), DecisionsFramework.Design.Properties.RequiredProperty("Please select the flow")]
        [DecisionsFramework.Design.Properties.PropertyClassification(0, "Flow", new string[] {
            "Common Properties"})]
        public override string FlowId
        {
            get
            {
                return base.FlowId;
            }
            set
            {
                // Storage stays in the base class; the override only adds the attributes above.
                base.FlowId = value;
            }
        }
        /// <summary>
        /// Empty body: tile results returned by the flow are not displayed by this part.
        /// </summary>
        public override void DisplayFlowExecutionResult(TileReturn result)
        {
        }
        protected override void InitializeRuntimeState()
        {
            // The notice is added to LayoutRoot rather than replacing its content, so anything
            // declared in the XAML stays.
            TextBlock textBlock = new TextBlock();
            textBlock.Text = "Not supported in Silverlight version";
            this.LayoutRoot.Children.Add(textBlock);
        }

        /// <summary>
        /// There is no range check, so zero or negative heights are stored as given.
        /// </summary>
        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        [DecisionsFramework.Design.Properties.PropertyClassification(3, "Tile Height", new string[] { "View" })]
        public int TileHeight
        {
            get
            {
                return _tileHeight;
            }
            set
            {
                _tileHeight = value;
                this.OnPropertyChanged("TileHeight");
            }
        }

        /// <summary>
        /// The name keeps the Seprator spelling, and the notification string must match it exactly
        /// for bindings to update.
        /// </summary>
        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        [DecisionsFramework.Design.Properties.PropertyClassification(4, "Seprator Width", new string[] { "View" })]
        public int SepratorWidth
        {
            get
            {
                return this._sepratorWidth;
            }
            set
            {
                this._sepratorWidth = value;
                this.OnPropertyChanged("SepratorWidth");
            }
        }

        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        [DecisionsFramework.Design.Properties.PropertyClassification(5, "Seprator Color", new string[] { "View" })]
        public NorbeTix.UI.Utilities.DesignerColor SepratorColor
        {
            get
            {
                return this._sepratorColor;
            }
            set
            {
                this._sepratorColor = value;
                this.OnPropertyChanged("SepratorColor");
            }
        }

        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        [DecisionsFramework.Design.Properties.PropertyClassification(6, "Fill Mode", new string[] { "View" })]
        public TilesFillMode FillMode
        {
            get
            {
                return this._fillMode;
            }
            set
            {
                this._fillMode = value;
                this.OnPropertyChanged("FillMode");
            }
        }

        /// <summary>
        /// CssClass and TileCssClass share the CssClassList option source and the ComboColorBox
        /// editor, at positions 0 and 1 in the View group.
        /// </summary>
        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        [DecisionsFramework.Design.Properties.SelectStringEditor("CssClassList", DecisionsFramework.Design.Properties.SelectStringEditorType.ComboColorBox, true)]
        [DecisionsFramework.Design.Properties.PropertyClassification(0, "Css Class", new string[] { "View" })]
        public string CssClass
        {
            get { return this.cssClass; }
            set { this.cssClass = value; this.OnPropertyChanged("CssClass"); }
        }


        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        [DecisionsFramework.Design.Properties.SelectStringEditor("CssClassList", DecisionsFramework.Design.Properties.SelectStringEditorType.ComboColorBox, true)]
        [DecisionsFramework.Design.Properties.PropertyClassification(1, "Tile Css Class", new string[] { "View" })]
        public string TileCssClass
        {
            get { return this.tilecssClass; }
            set { this.tilecssClass = value; this.OnPropertyChanged("TileCssClass"); }
        }


    }
}
