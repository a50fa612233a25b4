// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): an e-mail the client asks
// the server to send.
namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    public partial class SimpleEmail
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string HtmlBody { get; set; }
        public string TextBody { get; set; }
    }
}
