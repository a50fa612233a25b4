/*
 * Keeps EntityPickerEditor as it is except for its picker model. CreatePickerModel returns a
 * PathFolderPickerModel built from the same entity types, search filters and settings.
 */
using Welnotec.Controls;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Welnotec.Editors
{
    public class PathPickerEditor : EntityPickerEditor
    {
        protected override BaseEntityPickerModel CreatePickerModel(EntityTypeInfo[] entityTypes, string[] searchFilters, EntityPickerSettings pickerSettings)
        {
            return new PathFolderPickerModel(entityTypes, searchFilters, pickerSettings);
        }
    }
}
