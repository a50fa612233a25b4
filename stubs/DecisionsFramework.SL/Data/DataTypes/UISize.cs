// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a size of the user interface.
namespace DecisionsFramework.Data.DataTypes
{
    public partial class UISize
    {
    }
}
