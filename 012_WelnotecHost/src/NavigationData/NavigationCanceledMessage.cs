namespace Welnotec.Host.NavigationData
{
    /// <summary>
    /// Sent on the navigation bus when a navigation was refused; it carries the folder and page that
    /// stay current, so listeners can select them again.
    /// </summary>
    public class NavigationCanceledMessage
    {
        public string FolderId { get; set; }

        public string PageName { get; set; }
    }
}
