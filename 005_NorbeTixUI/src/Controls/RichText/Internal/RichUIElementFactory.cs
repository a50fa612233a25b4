/*
 * Builds the embedded link, image and data-field controls for rich text, either from explicit
 * values or from an XML element. Create chooses the control by the element's local name, with no
 * namespace. It returns null for a null element or for any name other than input, a or img.
 */
using System.Windows;
using System.Xml.Linq;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    internal static class RichUIElementFactory
    {
        #region Constants

        internal const string ElementNameDataField      = "input";
        internal const string ElementNameLink           = "a";
        internal const string ElementNameImage          = "img";
        internal const string ElementNameFieldExtension = "xfield";

        #endregion

        internal static UIElement CreateLink(string label, string uri)
        {
            return new LinkElement {
                Label       = label,
                NavigateUri = uri,
            };
        }

        internal static UIElement CreateImage(string uri, double width, double height)
        {
            return new ImageElement(uri,width,height);
        }

        internal static UIElement CreateDataField(string key)
        {
            return new DataFieldElement(key);
        }

        internal static UIElement Create(XElement element)
        {
            if (element == null)
                return null;
            if (element.Name == ElementNameDataField)
            {
                return new DataFieldElement(element);
            }
            if (element.Name == ElementNameLink)
            {
                return new LinkElement(element);
            }
            if (element.Name == ElementNameImage)
            {
                return new ImageElement(element);
            }
            return null;
        }
    }
}
