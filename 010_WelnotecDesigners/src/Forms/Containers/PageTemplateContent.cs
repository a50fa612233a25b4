using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Design.Page.Layouts;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Export;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;


namespace Welnotec.Designers.Forms.Containers
{
    public sealed class PageTemplateContent : NorbeTix.UI.Forms.SilverFormComponentBase, NorbeTix.UI.Export.IPrintExport
    {
        public PageTemplateContent()
        {
            // Centered over the border because it is added to the grid after it, so it draws on
            // top.
            TextBlock textBlock = new TextBlock() { Text = "[PAGE CONTENT]", Foreground = new SolidColorBrush(Colors.DarkGray), HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
            Border background = new Border() { Background = new SolidColorBrush(Colors.White), BorderThickness = new Thickness(1), BorderBrush = new SolidColorBrush(Colors.DarkGray), HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch };
            // Hit testing is off so clicks pass through the placeholder to the component itself in
            // the designer.
            Grid grid = new Grid() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch, IsHitTestVisible = false};

            grid.Children.Add(background);
            grid.Children.Add(textBlock);

            Content = grid;
            // Stretch lets the grid, and with it the white border, fill whatever size the
            // component is given.
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;

            // Default placeholder size; Export reads these values, so a new template content
            // prints 200 by 200 pixels.
            RequestedWidth = 200;
            RequestedHeight = 200;
        }

        public ExportElement Export(PrintExportContext context)
        {
            ExportTemplateContent export = new ExportTemplateContent();
            // The cast truncates toward zero, so a width of 200.7 exports as 200 pixels.
            export.Width = ExportDimension.FromPixels((int)RequestedWidth);
            export.Height = ExportDimension.FromPixels((int)RequestedHeight);

            return export;
        }
    }
}
