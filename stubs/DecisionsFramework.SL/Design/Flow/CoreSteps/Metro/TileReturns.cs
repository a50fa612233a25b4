// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the tile contents a tile
// flow returns (HTML text, counter, list, double list, simple texts) and their display settings.
// Data classes only.
using NorbeTix.UI.Utilities;

namespace DecisionsFramework.Design.Flow.CoreSteps.Metro
{
    public enum TileBulletStyle
    {
        None,
        Numbered,
        Dotted,
        Minus
    }

    /// <summary>Base of the contents a tile flow returns in TileReturn.TileDetails.</summary>
    public abstract class AbstractTileReturn
    {
    }

    public partial class TileReturn
    {
        public DesignerColor BackgroundColor { get; set; }
    }

    public class TileHTMLText : AbstractTileReturn
    {
        public string HtmlText { get; set; }
    }

    public class TileSimpleText : AbstractTileReturn
    {
        public string Text { get; set; }
    }

    public class TileSimpleHTMLText : AbstractTileReturn
    {
        public string Text { get; set; }
    }

    /// <summary>A titled tile with a content text.</summary>
    public abstract class TitledTileReturn : AbstractTileReturn
    {
        public string TitleText { get; set; }
        public string TitleFontFamily { get; set; }
        public double TitleFontSize { get; set; }
        public TileHorizontalAlign TitleHorizontalAlign { get; set; }
        public DesignerColor TitleFontColor { get; set; }
        public string ContentText { get; set; }
        public string ContentFontFamily { get; set; }
        public double ContentFontSize { get; set; }
        public TileHorizontalAlign ContentHorizontalAlign { get; set; }
        public DesignerColor ContentFontColor { get; set; }
    }

    public class TileCounter : TitledTileReturn
    {
        public string CounterText { get; set; }
        public string CounterFontFamily { get; set; }
        public double CounterFontSize { get; set; }
        public TileHorizontalAlign CounterHorizontalAlign { get; set; }
        public DesignerColor CounterFontColor { get; set; }
    }

    public class TileList : TitledTileReturn
    {
        public string[] List { get; set; }
        public string ListFontFamily { get; set; }
        public double ListFontSize { get; set; }
        public DesignerColor ListFontColor { get; set; }
        public TileBulletStyle BulletStyle { get; set; }
    }

    public class TileDoubleList : TitledTileReturn
    {
        public string[] LeftList { get; set; }
        public string[] RightList { get; set; }
        public string ListFontFamily { get; set; }
        public double ListFontSize { get; set; }
        public DesignerColor ListFontColor { get; set; }
        public TileBulletStyle BulletStyle { get; set; }
    }
}
