/*
 * Exposes a TableTemplate and its Style to a property grid as flat properties, each of which reads
 * from and writes to the template itself. Each setter writes only when the value differs and then
 * raises PropertyChanged with the property's name. The constructor guarantees a Style, which every
 * border and background member below depends on.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Utilities;

namespace Welnotec.Designers.Reports.Templates
{
    /// <summary>
    /// Property grid model over the whole TableTemplate: its padding and the border and background
    /// of its style. The per-side settings show only with ShowAdvancedProperties.
    /// </summary>
    public class TableTemplatePropertiesModel : INotifyPropertyChanged
    {
        /// <summary>
        /// No copy is made, so every edit made through this model lands directly in the caller's
        /// template.
        /// </summary>
        private readonly TableTemplate template;
        private bool showAdvancedProperties;

        public TableTemplatePropertiesModel(TableTemplate template)
        {
            // A null template fails at construction rather than on the first property access.
            if (template == null)
                throw new ArgumentNullException("template");
            this.template = template;
            // A null Style is replaced here, so the getters and setters below can dereference
            // template.Style without checks.
            if (this.template.Style == null)
                this.template.Style = TableTemplateModel.DefaultTableTemplateStyle;
        }

        [PropertyClassification("Show Advanced Properties", 0)]
        public bool ShowAdvancedProperties
        {
            get { return showAdvancedProperties; }
            set
            {
                // PropertyChanged is raised only on a real change, so setting the same value again
                // is silent.
                if (showAdvancedProperties != value)
                {
                    showAdvancedProperties = value;
                    OnPropertyChanged("ShowAdvancedProperties");
                }
            }
        }

        #region Padding

        [PropertyClassification("Padding Left", 1)]
        public double PaddingLeft
        {
            get { return template.PaddingLeft; }
            // The padding setters compare doubles exactly: 2.0 written over 2.0 raises nothing,
            // while 2.0000001 counts as a change.
            set { if (template.PaddingLeft != value) { template.PaddingLeft = value; OnPropertyChanged("PaddingLeft"); } }
        }

        [PropertyClassification("Padding Top", 2)]
        public double PaddingTop
        {
            get { return template.PaddingTop; }
            set { if (template.PaddingTop != value) { template.PaddingTop = value; OnPropertyChanged("PaddingTop"); } }
        }

        [PropertyClassification("Padding Right", 3)]
        public double PaddingRight
        {
            get { return template.PaddingRight; }
            set { if (template.PaddingRight != value) { template.PaddingRight = value; OnPropertyChanged("PaddingRight"); } }
        }

        [PropertyClassification("Padding Bottom", 4)]
        public double PaddingBottom
        {
            get { return template.PaddingBottom; }
            set { if (template.PaddingBottom != value) { template.PaddingBottom = value; OnPropertyChanged("PaddingBottom"); } }
        }

        #endregion

        #region Border and background

        [PropertyClassification("Has Border", 5)]
        public bool HasBorder
        {
            get { return template.Style.HasBorder; }
            set { if (template.Style.HasBorder != value) { template.Style.HasBorder = value; OnPropertyChanged("HasBorder"); } }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Border Color", 6)]
        [PropertyEditor(typeof(Welnotec.Editors.ColorEditor))]
        public DesignerColor Border
        {
            // A null stored Border is shown as black without being stored. The style stays null
            // until a value that compares unequal to null is set.
            get { return template.Style.Border ?? DesignerColorUtilities.ConvertToDesignerColor(Colors.Black); }
            set { if (template.Style.Border != value) { template.Style.Border = value; OnPropertyChanged("Border"); } }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Border Thickness", 7)]
        public int BorderThickness
        {
            // Thickness is an int, so the grid can only set whole values.
            get { return template.Style.BorderThickness; }
            set { if (template.Style.BorderThickness != value) { template.Style.BorderThickness = value; OnPropertyChanged("BorderThickness"); } }
        }

        /// <summary>
        /// The per-side flags carry both hiding attributes, tying them to HasBorder as well as to
        /// ShowAdvancedProperties.
        /// </summary>
        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyHiddenByValue("ShowAdvancedProperties", false, true)]
        [PropertyClassification("Left Border", 8)]
        public bool HasLeftBorder
        {
            get { return template.Style.HasLeftBorder; }
            set { if (template.Style.HasLeftBorder != value) { template.Style.HasLeftBorder = value; OnPropertyChanged("HasLeftBorder"); } }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyHiddenByValue("ShowAdvancedProperties", false, true)]
        [PropertyClassification("Top Border", 9)]
        public bool HasTopBorder
        {
            get { return template.Style.HasTopBorder; }
            set { if (template.Style.HasTopBorder != value) { template.Style.HasTopBorder = value; OnPropertyChanged("HasTopBorder"); } }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyHiddenByValue("ShowAdvancedProperties", false, true)]
        [PropertyClassification("Right Border", 10)]
        public bool HasRightBorder
        {
            get { return template.Style.HasRightBorder; }
            set { if (template.Style.HasRightBorder != value) { template.Style.HasRightBorder = value; OnPropertyChanged("HasRightBorder"); } }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyHiddenByValue("ShowAdvancedProperties", false, true)]
        [PropertyClassification("Bottom Border", 11)]
        public bool HasBottomBorder
        {
            get { return template.Style.HasBottomBorder; }
            set { if (template.Style.HasBottomBorder != value) { template.Style.HasBottomBorder = value; OnPropertyChanged("HasBottomBorder"); } }
        }

        [PropertyClassification("Has Background", 12)]
        public bool HasBackground
        {
            get { return template.Style.HasBackground; }
            set { if (template.Style.HasBackground != value) { template.Style.HasBackground = value; OnPropertyChanged("HasBackground"); } }
        }

        [PropertyHiddenByValue("HasBackground", false, true)]
        [PropertyClassification("Background Color", 13)]
        [PropertyEditor(typeof(Welnotec.Editors.ColorEditor))]
        public DesignerColor Background
        {
            // As with Border, a null Background is shown as white while the stored value stays
            // null.
            get { return template.Style.Background ?? DesignerColorUtilities.ConvertToDesignerColor(Colors.White); }
            set { if (template.Style.Background != value) { template.Style.Background = value; OnPropertyChanged("Background"); } }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // No handler attached means no event is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
