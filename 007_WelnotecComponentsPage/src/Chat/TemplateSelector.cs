/*
 * Picks its ContentTemplate from its own Resources, keyed by the content's full type name; an
 * unmatched type yields a null template, and null content leaves the previous template in place.
 */
using System.Windows.Controls;
using System.Windows;

namespace Welnotec.Components.Page.Chat
{
    public class TemplateSelector : ContentControl
    {
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (newContent == null) return;

            string typeName = newContent.GetType().FullName;
            DataTemplate template = Resources[typeName] as DataTemplate;
            ContentTemplate = template;
        }
    }
}
