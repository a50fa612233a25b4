// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the text merge message sent on a
// designer's client events bus, the preview kinds a text merge offers, and a cell merge preview result.
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.Design.Text
{
    /// <summary>A property of a text merge changed on the server ("Input" when its input data changed).</summary>
    public class TextMergeEvent
    {
        public string TextMergeId { get; set; }
        public string ChangedPropertyName { get; set; }
    }

    /// <summary>Which previews a text merge offers.</summary>
    public enum TextMergePreviewOptions
    {
        TextOnly,
        PlainTextOnly,
        HTMLOnly,
        Both
    }
}

namespace DecisionsFramework.Design.Text.Cells
{
    /// <summary>A cells template together with the data pairs merged into it.</summary>
    public class CellsMergeResult
    {
        public TableTemplate Template { get; set; }
        public DataPair[] Data { get; set; }
    }
}
