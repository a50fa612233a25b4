// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the kinds of designer
// elements the configuration storage holds.
namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public enum ElementType
    {
        Data,
        Flow,
        FlowOrBlock,
        OptionTemplate,
        Page,
        Role,
        Rule,
        Validation,
        FLOW,
        FORM,
        REPORT,
        RULES,
        TRUTHTABLE,
        Agent,
        DecisionTable,
        DecisionTree,
        EndForm,
        FlowFile,
        FlowSubDialog,
        Form,
        FormTemplate,
        Forms,
        InputData,
        RootType,
        Service,
        SilverPartForm,
        SubFlow,
        TextMerge,
        UiEndForm,
        UiForm,
        UserStory
    }
}
