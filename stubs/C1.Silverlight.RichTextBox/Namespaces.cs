// Stands in for namespaces of ComponentOne's C1.Silverlight.RichTextBox library that callers import but take no
// type from: C1.Silverlight.RichTextBox.Serialization.
namespace C1.Silverlight.RichTextBox.Serialization
{
    internal static class NamespaceMarker
    {
    }
}
