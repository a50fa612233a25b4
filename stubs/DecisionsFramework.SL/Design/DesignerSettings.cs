// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the settings of the designers.
namespace DecisionsFramework.Design
{
    public partial class DesignerSettings
    {
    }
}
