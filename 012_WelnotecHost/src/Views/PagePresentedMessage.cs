namespace Welnotec.Host.Views
{
    /// <summary>
    /// Sent on NavigateToFolder.FrontendNotificationBus when the content view has presented a page
    /// (the browse page among them), so the sub-menu can select it.
    /// </summary>
    public class PagePresentedMessage
    {
        public string PageName { get; set; }
    }
}
