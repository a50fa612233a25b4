/*
 * Provides a print-template placeholder that stands for a page datum, such as the current page, to
 * be filled in at print time. In the designer an inner TextBlock shows a bracketed label, which is
 * refreshed on Initialize and whenever DataType changes. Export passes the chosen DataType and the
 * requested size to the print exporter as an ExportTemplateData.
 */
namespace Welnotec.Components.Page.Printing
{
    using System.Windows.Controls;
    using NorbeTix.UI.Contexts;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Forms;
    using DecisionsFramework;
    using DecisionsFramework.Design.ConfigurationStorage.Attributes;
    using DecisionsFramework.Design.Page;
    using DecisionsFramework.Design.Page.Layouts;
    using DecisionsFramework.Design.Properties;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media.Animation;
    using NorbeTix.UI.Export;

    [WritableAttribute]
    public class PrintDataTextBlock : SilverFormComponentBase, IPrintExport, IConfigurableComponent
    {
        /// <summary>
        /// CurrentPage is used until another value is chosen.
        /// </summary>
        private PrintPageTemplateDataType dataType = PrintPageTemplateDataType.CurrentPage;
        /// <summary>
        /// Created in the constructor and set as Content; hit testing is off so pointer input
        /// reaches the component rather than the text.
        /// </summary>
        private System.Windows.Controls.TextBlock block;
        #region Properties
        
        [PropertyClassification(10, "Data", new[] { "Print Template Data" })]
        [WritableValue]
        public PrintPageTemplateDataType DataType
        {
            get { return this.dataType; }
            set
            {
                // Assigning the current value returns before OnPropertyChanged, so no notification
                // is raised and the label is not refreshed.
                if (this.dataType == value)
                    return;
                this.dataType = value;
                this.OnPropertyChanged("DataType");
            }
        }
        #endregion
        #region IPrintExport Members

        public ExportElement  Export(PrintExportContext context)
        {
            ExportTemplateData template = new ExportTemplateData();
            template.ExportData = this.dataType;
            // The int cast truncates requested sizes to whole pixels, e.g. a height of 20.9
            // exports as 20.
            template.Height = ExportDimension.FromPixels((int)this.RequestedHeight);
            template.Width = ExportDimension.FromPixels((int)this.RequestedWidth);
            return template;
        }

        #endregion
        #region Constructor

        public PrintDataTextBlock()
        {
            block = new TextBlock();
            block.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            block.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            block.TextAlignment = System.Windows.TextAlignment.Center;
            block.VerticalAlignment = VerticalAlignment.Center;
            block.IsHitTestVisible = false;
            this.Content = block;
        }

        #endregion

        #region Methods


        public override void Initialize()
        {
            base.Initialize();
            // Sets the label once at start-up so a freshly placed block shows its default
            // DataType.
            RefreshLabel();
        }
        /// <summary>
        /// Base handling runs first; only a "DataType" change rebuilds the label, and other
        /// property names pass through unchanged.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "DataType")
                RefreshLabel();
        }
        private void RefreshLabel()
        {
            // The label is the enum name split at its capitals and wrapped in brackets, so
            // CurrentPage reads roughly as "[Current Page]".
            if(block != null)
                block.Text = string.Format("[{0}]", StringUtils.SplitCamelCaseString(this.dataType.ToString()));
        }
        public void Configure(NorbeTix.UI.Contexts.ISilverContext context, Dictionary<string, object> data)
        {

        }
        #endregion
    }
}
