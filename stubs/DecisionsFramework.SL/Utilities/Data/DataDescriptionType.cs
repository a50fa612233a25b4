// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): which data descriptions a lookup
// returns (readable or writable paths, inputs or outputs, the mapping directions, plain properties).
namespace DecisionsFramework.Utilities.Data
{
    public enum DataDescriptionType
    {
        Read,
        Write,
        Input,
        Output,
        MappingInputBackToSource,
        MappingOutputToSource,
        Properties,
        AllAny,
        FlowData,
        List,
        OutputData,
        Variable,
        Immediate,
        READ = Read,
        WRITE = Write
    }
}
