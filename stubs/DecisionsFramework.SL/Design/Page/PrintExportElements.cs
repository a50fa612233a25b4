// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the export elements the
// printable page parts hand to the print/export service (HTML text, image, page data field, page break,
// and a container of the exports of a page's parts) with their place and size on the printed page.
// Data classes only.
using DecisionsFramework.ServiceLayer.Services.Image;

namespace DecisionsFramework.Design.Page.Layouts
{
    public enum ExportDimensionType
    {
        Static
    }

    /// <summary>A width or height in the exported document, e.g. a fixed size in pixels.</summary>
    public class ExportDimension
    {
        public ExportDimension()
        {
        }

        public ExportDimension(ExportDimensionType type, double value)
        {
            Type = type;
            Value = value;
        }

        public ExportDimensionType Type { get; set; }
        public double Value { get; set; }

        public static ExportDimension FromPixels(int pixels)
        {
            return new ExportDimension(ExportDimensionType.Static, pixels);
        }
    }

    public partial class ExportElement
    {
        public string Id { get; set; }
        public ExportDimension Width { get; set; }
        public ExportDimension Height { get; set; }
    }

    public class ExportHtmlText : ExportElement
    {
        public string HtmlText { get; set; }
    }

    public class ExportImage : ExportElement
    {
        public ImageInfo Image { get; set; }
        public int PixelWidth { get; set; }
        public int PixelHeight { get; set; }
    }

    public class ExportPageBreak : ExportElement
    {
    }

    /// <summary>The exports of the printable parts of a container (e.g. a page), in order.</summary>
    public class ExportContainer : ExportElement
    {
        public ExportElement[] Children { get; set; }
    }

    /// <summary>A value of the printed page filled in at print time (page number, date...).</summary>
    public class ExportTemplateData : ExportElement
    {
        public DecisionsFramework.Design.Page.PrintPageTemplateDataType ExportData { get; set; }
    }
}

namespace DecisionsFramework.Design.Page
{
    public enum PrintPageTemplateDataType
    {
        CurrentPage
    }
}
