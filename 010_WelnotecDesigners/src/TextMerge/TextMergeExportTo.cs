/*
 * Internal export formats for text merge: PDF, HTML, and DOC.
 */
namespace Welnotec.Designers.TextMerge
{
    internal enum TextMergeExportTo
    {
        PDF,
        HTML,
        DOC
    }
}
