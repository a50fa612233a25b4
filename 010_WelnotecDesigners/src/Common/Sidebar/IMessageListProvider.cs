/*
 * Supplies the MessageList shown in the sidebar.
 */
using NorbeTix.UI.Controls.Timber;

namespace Welnotec.Designers.Common.Sidebar
{
    public interface IMessageListProvider
    {
        MessageList List { get; }
    }
}
