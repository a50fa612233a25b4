namespace Welnotec.Components
{
    /// <summary>
    /// Where the Html Display takes its URL from: the URL set in the designer (0, the default), or a value the flow hands in.
    /// </summary>
    public enum HtmlDisplayUrlSource
    {
        Static,
        FromWorkflow
    }
}
