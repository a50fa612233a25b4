// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): how an action is shown
// (as primary button, label, image...) and on what it can be run, as the action bars read it.
namespace DecisionsFramework.ServiceLayer.Actions
{
    public enum ActionDisplayType
    {
        None,
        Primary,
        Label,
        Image,
        ImageAndLabel,
        AnyEntity,
        EntityList
    }

    public partial class ActionHeader
    {
        public ActionDisplayType DisplayType { get; set; }
    }
}
