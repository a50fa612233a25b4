// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the numeric type a numeric
// property editor is configured for (editor configuration value "NumericType").
namespace DecisionsFramework.Design.Properties
{
    public enum NumericEditorType
    {
        ByteUpDown,
        Int16UpDown,
        Int32UpDown,
        Int64UpDown,
        UInt16UpDown,
        UInt32UpDown,
        UInt64UpDown,
        SingleUpDown,
        DoubleUpDown,
        DecimalUpDown
    }
}
