// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the id and name of an account, as
// account searches return them.
namespace DecisionsFramework.ServiceLayer.Services.Accounts
{
    public class AccountIdentifier
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
