namespace Welnotec.Components
{
    /// <summary>
    /// Button takes 2 implicitly, following Link; no member is 0, so
    /// default(FileDownloadButtonType) is unnamed.
    /// </summary>
    public enum FileDownloadButtonType
    {
        Link = 1,
        Button 
    }
}
