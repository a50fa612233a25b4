// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the text and value
// formats a report column carries (the members the client parts name).
namespace DecisionsFramework.Design.Report
{
    public enum TextAlignment
    {
        DefaultAlignment,
        Left,
        Center,
        Right
    }

    public enum TextWrapping
    {
        Wrap,
        NoWrap
    }
}

namespace DecisionsFramework.Utilities.Data
{
    /// <summary>How a date column shows its values.</summary>
    public enum DateTimeFormat
    {
    }

    /// <summary>How a number column shows its values.</summary>
    public enum NumberFormat
    {
        Number,
        Currency,
        Percentage
    }
}
