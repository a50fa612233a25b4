/*
 * A chromeless page part that shows configured HTML text. Setting RichText raises a property
 * change, and the OnPropertyChanged override pushes the HTML into the display control. Export
 * hands the same raw HTML to print export as an ExportHtmlText element keyed by the component id.
 * In design mode InitializePart makes the part ignore clicks. In runtime or preview it sets link
 * navigation to OnControlKey and opens followed links in a new browser window.
 */
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Controls.RichText;
using C1.Silverlight.RichTextBox;
using System.Windows.Browser;
using DecisionsFramework.Design.Page.Layouts;
using DecisionsFramework.Design.Page;
using NorbeTix.UI.Export;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Components.Page
{
    public partial class RichTextPart : SilverPart, IPrintExport
    {
        private string richText = null;
        
        [RichTextInputEditor]
        [WritableValue]
        [PropertyClassification(0, "Rich Text", "Label")]
        public string RichText
        {
            get
            {
                return richText;
            }
            set
            {
                // There is no equality check, so every assignment raises RichText and re-renders
                // the display control.
                richText = value;
                OnPropertyChanged("RichText");
            }
        }

        public ExportElement Export(PrintExportContext context)
        {
            ExportHtmlText ret = new ExportHtmlText();
            ret.Id = ComponentId.ToString();
            ret.HtmlText = RichText;
            return ret;
        }


        public RichTextPart()
        {
            InitializeComponent();
            this.ComponentName = "Rich Text";
            this.Title = this.ComponentName;
            this.SilverPartType = SilverPartType.Chromeless;
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "RichText")
            {
                // Reads the backing field, which the setter assigned before raising the event.
                RichAreaUtils.SetHtml(lblDisplayRichText, richText);
            }
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);
            if (this.IsInDesignMode)
            {
                this.LayoutRoot.IsHitTestVisible = false;
            }
            else if (this.IsInRuntimeMode || this.IsInPreviewMode)
            {
                lblDisplayRichText.NavigationMode = NavigationMode.OnControlKey;
                // The handler is attached on each InitializePart call in runtime or preview and is
                // never detached here.
                lblDisplayRichText.RequestNavigate += OnRequestNavigate;
            }
        }
        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The "_blank" target asks the browser to open the link's URI in a new window rather
            // than replacing the hosting page.
            HtmlPage.Window.Navigate(e.Hyperlink.NavigateUri, "_blank");
        }
    }
}
