using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Editors
{
    /// <summary>
    /// A drop-down editor that offers all known tags as its source.
    /// </summary>
    public class SelectTagsEditor : DropDownEditor
    {
        /// <summary>
        /// Gets the full source list of the drop-down editor.
        /// </summary>
        /// <returns>
        /// Returns string[] containing the full list of items you can possibly select.
        /// </returns>
        public override string[] GetSource(IContextProvider provider, PropertyNodeInformation context)
        {
            // The source is built from the editor's own Context, not from the provider or context
            // arguments, so every property using this editor gets the same tag list from the
            // tagging service. Nothing here filters or sorts the tags.
            return NorbeTix.UI.SilverServices.TaggingService.GetAllTags(Context);
        }
    }
}
