/*
 * Kinds of report element that form quick-add can create.
 */
namespace Welnotec.Designers.Forms.QuickAdd
{
    enum ReportElementCreationType
    {
        Data,
        Matrix,
        Text,
        Blurb,
        Chart
    }
}
