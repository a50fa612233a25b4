using NorbeTix.UI.Controls;

namespace Welnotec.Host
{
    /// <summary>
    /// One notice shown by the notifications layer: its texts, themed image and the actions offered with it.
    /// </summary>
    public class NotificationItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImageUri { get; set; }
        public ContextMenuItem[] Actions { get; set; }
    }
}
