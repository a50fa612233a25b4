/*
 * Chooses how a file reference is output; values start at 1, so none is 0.
 */
namespace Welnotec.Components
{
    public enum FileReferenceOutputType
    { 
        Menu = 1,

        DirectDownload = 2,

        DirectDownloadUrl = 3
    }
}
