namespace Welnotec.Components
{
    /// <summary>
    /// What the multiple file upload hands on: the files' data, or references to the files hosted on the server.
    /// </summary>
    public enum MultiFileOutputType
    {
        FileData,
        Hosted
    }
}
