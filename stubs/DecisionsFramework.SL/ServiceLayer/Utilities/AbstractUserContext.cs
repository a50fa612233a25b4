// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the user context every
// service call carries, and the session-based one the client uses.
namespace DecisionsFramework.ServiceLayer.Utilities
{
    public abstract partial class AbstractUserContext
    {
        /// <summary>The client-events session the calls of this user belong to.</summary>
        public string ClientEventSessionId { get; set; }
    }

    public partial class SessionUserContext : AbstractUserContext
    {
        public string SessionValue { get; set; }
    }

    /// <summary>The context of a visitor who has not signed in.</summary>
    public partial class GuestUserContext : AbstractUserContext
    {
    }
}
