namespace Welnotec.Components
{
    /// <summary>
    /// How the file upload shows its button.
    /// </summary>
    public enum FileUploadButtonType
    {
        BrowseAndUpload
    }
}
