namespace Welnotec.Components
{
    /// <summary>
    /// What the file upload hands on: Unspecified is the unset value 0, which the OutputType property reads back as Bytes.
    /// </summary>
    public enum FileOutputType
    {
        Unspecified,
        Bytes,
        FileData,
        FileReference
    }
}
