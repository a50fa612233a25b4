// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): groups of accounts, and one
// page of accounts a search returns with the count of all that matched.
namespace DecisionsFramework.ServiceLayer.Services.Accounts
{
    public partial class Group
    {
        public string GroupId { get; set; }
        public string Name { get; set; }
        public string EntityName { get; set; }
    }

    public partial class AccountSearchReturn
    {
        public AccountIdentifier[] AccountIdentifiers { get; set; }
        public int TotalCountAvailable { get; set; }
    }
}
