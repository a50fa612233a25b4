// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the template a matrix
// report lays out the data of an intersection with: a grid of cells, each holding text, field and image
// items, with their styles.
namespace DecisionsFramework.Design.Report.Matrix.IntersectionTemplate
{
    public partial class CellTemplateStyle
    {
        public NorbeTix.UI.Utilities.DesignerColor Border { get; set; }
        public NorbeTix.UI.Utilities.DesignerColor Background { get; set; }
        public NorbeTix.UI.Utilities.LabelAttributes TextAttributes { get; set; }

        public double MarginLeft { get; set; }
        public double MarginTop { get; set; }
        public double MarginRight { get; set; }
        public double MarginBottom { get; set; }
        public bool HasBorder { get; set; }
        public bool HasBackground { get; set; }
        public TemplateHorizontalAlignment HorizontalAlignment { get; set; }
        public TemplateVerticalAlignment VerticalAlignment { get; set; }
    }

    /// <summary>The style of a whole table template.</summary>
    public partial class TableTemplateStyle : CellTemplateStyle
    {
    }

    public partial class TableTemplate
    {
        public double PaddingLeft { get; set; }
        public double PaddingTop { get; set; }
        public double PaddingRight { get; set; }
        public double PaddingBottom { get; set; }
        public TableTemplateStyle Style { get; set; }
        public CellTemplate[] Cells { get; set; }
    }

    /// <summary>One cell of a table template, at a row and column.</summary>
    public partial class CellTemplate
    {
        public int Row { get; set; }
        public int Column { get; set; }
        public CellTemplateStyle Style { get; set; }
        public CellDataTemplate[] Items { get; set; }
    }

    /// <summary>An item shown in a template cell.</summary>
    [System.Runtime.Serialization.KnownType(typeof(CellTextTemplate))]
    [System.Runtime.Serialization.KnownType(typeof(CellFieldTemplate))]
    [System.Runtime.Serialization.KnownType(typeof(CellImageTemplate))]
    [System.Runtime.Serialization.KnownType(typeof(CellSpacerTemplate))]
    public abstract partial class CellDataTemplate
    {
        public bool IsHidden { get; set; }
        public CellTemplateStyle Style { get; set; }
    }

    /// <summary>Fixed text.</summary>
    public partial class CellTextTemplate : CellDataTemplate
    {
        public string Text { get; set; }
    }

    /// <summary>The value of a data field, formatted.</summary>
    public partial class CellFieldTemplate : CellDataTemplate
    {
        public string FieldName { get; set; }
        public string StringFormat { get; set; }
        public string NullString { get; set; }
    }

    /// <summary>An image whose source is a data field.</summary>
    public partial class CellImageTemplate : CellDataTemplate
    {
        public string FieldName { get; set; }
        public double DefaultWidth { get; set; }
        public double DefaultHeight { get; set; }
    }
}
