// Stands in for Silverlight's UIElementCollection being an IList<UIElement>: its first element, or null when
// it is empty (LINQ's FirstOrDefault on it, as Silverlight code calls it).
namespace System.Windows.Controls
{
    public static class UIElementCollectionExtensions
    {
        public static UIElement FirstOrDefault(this UIElementCollection collection)
        {
            return collection != null && collection.Count > 0 ? collection[0] : null;
        }
    }
}
