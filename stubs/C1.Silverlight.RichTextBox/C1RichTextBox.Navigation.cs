// Stands in for the link navigation settings of ComponentOne's C1RichTextBox: when a click on a hyperlink
// navigates, and the event that hands the clicked hyperlink to the page. This stand-in draws no links, so
// nothing is clicked and the event is only declared for the callers that subscribe.
using System;
using C1.Silverlight.RichTextBox.Documents;

namespace C1.Silverlight.RichTextBox
{
    public enum NavigationMode
    {
        Always,
        Never,
        OnControlKey
    }

    public class RequestNavigateEventArgs : EventArgs
    {
        public RequestNavigateEventArgs(C1Hyperlink hyperlink)
        {
            Hyperlink = hyperlink;
        }

        public C1Hyperlink Hyperlink { get; private set; }
    }

    public partial class C1RichTextBox
    {
        public NavigationMode NavigationMode { get; set; }

        public event EventHandler<RequestNavigateEventArgs> RequestNavigate;
    }
}
