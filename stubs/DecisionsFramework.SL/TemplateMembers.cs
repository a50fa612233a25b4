// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the parts of a matrix cell
// template that the report designer's template editor sets (spans, slots, spacers, default styles, sizes).
// Data classes only: they hold the values the designer writes.
using System;

namespace DecisionsFramework.Design.Report.Matrix.IntersectionTemplate
{
    /// <summary>What a cell shows when its value is missing.</summary>
    public enum CellBehavior
    {
        ShowEmptySpacer,
        HideCell
    }

    /// <summary>How the items of a cell are laid out.</summary>
    public enum CellOrientation
    {
        Horizontal,
        Vertical
    }

    public enum SpanDirection
    {
        Horizontal,
        Vertical
    }

    public enum SpanBehavior
    {
        Never,
        Always,
        Fixed,
        ToEnd,
        UntilNextItem,
        AutoDetect
    }

    /// <summary>How a width or height of a slot or item is measured.</summary>
    public enum LengthType
    {
        Auto,
        Pixel,
        Percentage,
        Fixed,
        Fit,
        Variable
    }

    /// <summary>What a row or column slot does when the data for it is missing.</summary>
    public enum TableSlotBehavior
    {
        SkipElement,
        AutoDetect
    }

    /// <summary>Settings of one row or column of a table template.</summary>
    public partial class TableSlotInfo
    {
        public int Index { get; set; }
        public TableSlotBehavior NullValueBehavior { get; set; }
        public double? Height { get; set; }
        public double? Width { get; set; }
        public double? MinWidth { get; set; }
        public LengthType LengthType { get; set; }
    }

    /// <summary>An empty item that keeps space in a cell.</summary>
    public partial class CellSpacerTemplate : CellDataTemplate
    {
    }

    public partial class CellTemplateStyle
    {
        public double? Width { get; set; }
        public double? MinWidth { get; set; }
        public double? Height { get; set; }
        public LengthType WidthLengthType { get; set; }
        public int BorderThickness { get; set; }
        public bool HasLeftBorder { get; set; }
        public bool HasTopBorder { get; set; }
        public bool HasRightBorder { get; set; }
        public bool HasBottomBorder { get; set; }
        public int? TextMaxChars { get; set; }
        public DecisionsFramework.Design.Report.TextWrapping TextWrapping { get; set; }
        /// <summary>How many cells a row of a cell summary holds.</summary>
        public int Columns { get; set; }
        public bool UseCellsAlternatedBackground { get; set; }
        public NorbeTix.UI.Utilities.DesignerColor CellsNormalBackground { get; set; }
        public NorbeTix.UI.Utilities.DesignerColor CellsAlternateBackground { get; set; }
    }

    public partial class TableTemplate
    {
        public CellTemplateStyle CellDefaultStyle { get; set; }
        public CellTemplateStyle TextDefaultStyle { get; set; }
        public CellTemplateStyle FieldDefaultStyle { get; set; }
        public CellTemplateStyle ImageDefaultStyle { get; set; }
        public TableSlotInfo[] ConfiguredRows { get; set; }
        public TableSlotInfo[] ConfiguredColumns { get; set; }
    }

    public partial class CellTemplate
    {
        public int RowSpan { get; set; }
        public int ColumnSpan { get; set; }
        public SpanBehavior RowSpanBehavior { get; set; }
        public SpanBehavior ColumnSpanBehavior { get; set; }
        public SpanDirection SpanDirection { get; set; }
        public CellOrientation Orientation { get; set; }
        public CellBehavior NullValueBehavior { get; set; }
    }

    public partial class CellFieldTemplate
    {
        public string FieldTitle { get; set; }
    }
}

namespace DecisionsFramework.Design.Properties
{
    public partial class PropertyClassificationAttribute
    {
        public PropertyClassificationAttribute(string displayName, int order)
            : this(order, displayName)
        {
        }
    }

    public partial class PropertyEditorAttribute
    {
        public PropertyEditorAttribute(Type editorType)
            : this(editorType == null ? null : editorType.FullName)
        {
        }
    }

    public partial class NumericEditorAttribute
    {
        public bool IsNullable { get; set; }
    }
}

namespace DecisionsFramework
{
    public static partial class StringUtils
    {
        /// <summary>Keeps only the characters a C# identifier may hold (letters, digits, '_').</summary>
        public static string StripInvalidCharactersFromLanguageName(string name)
        {
            if (name == null)
                return null;
            var sb = new System.Text.StringBuilder(name.Length);
            foreach (char c in name)
                if (char.IsLetterOrDigit(c) || c == '_')
                    sb.Append(c);
            return sb.ToString();
        }
    }
}

namespace DecisionsFramework.Design.Flow.Mapping
{
    public partial class DecisionsType
    {
        /// <summary>The .NET type this type stands for (the same as GetNativeType).</summary>
        public System.Type ToNativeType()
        {
            return GetNativeType();
        }
    }
}
