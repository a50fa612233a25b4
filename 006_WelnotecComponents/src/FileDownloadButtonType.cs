namespace Welnotec.Components
{
    /// <summary>
    /// Button takes 2 implicitly, following Link; 0 is the unset value (NotSet, also named None),
    /// which the download components read as Link.
    /// </summary>
    public enum FileDownloadButtonType
    {
        NotSet = 0,
        None = NotSet,
        Link = 1,
        Button 
    }
}
