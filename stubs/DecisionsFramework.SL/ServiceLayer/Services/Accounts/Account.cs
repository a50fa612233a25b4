// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a user account.
namespace DecisionsFramework.ServiceLayer.Services.Accounts
{
    public enum UserAuthenticationType
    {
        UserInfo
    }

    public partial class Account
    {
        public UserAuthenticationType AuthenticationType { get; set; }
        public string UserIdentifier { get; set; }
        public string EmailAddress { get; set; }
    }
}
