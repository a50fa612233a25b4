namespace Welnotec.Components
{
    /// <summary>
    /// How the multiple file upload shows its button.
    /// </summary>
    public enum MultiFileUploadButtonType
    {
        Button
    }
}
