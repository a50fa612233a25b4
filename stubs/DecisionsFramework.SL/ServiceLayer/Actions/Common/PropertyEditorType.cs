// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): how an object is edited.
namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    public enum PropertyEditorType
    {
        DefaultDialog,
        ArrayEditor,
        DataAssociation,
        Property,
        Editor,
        Simple,
        SimpleProperties,
        Panel,
        SmallFullFormEditor,
        Step,
        Expanded,
        Tab,
        ScrollViewer,
        ObjectFull,
        ActionStepEditor,
        AllProperties,
        ActionEditor,
        Horizontal,
        Basic,
        Standard
    }
}
