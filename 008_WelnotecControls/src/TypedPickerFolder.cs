/*
 * Makes a fake picker folder that stands for one entity type.
 */
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System;

namespace Welnotec.Controls
{
    public class TypedPickerFolder : PickerFolder
    {
        public TypedPickerFolder(EntityTypeInfo entityType, string displayName)
            : base(BuildId(entityType), displayName, true)
        {
            EntityType = entityType;
        }

        public EntityTypeInfo EntityType { get; private set; }

        private static string BuildId(EntityTypeInfo entityType)
        {
            // Type and extension names are joined with no separator before the suffix, so a type
            // "Report" with no extension gives "Report_ENTITYPICKER_FOLDER_ID".
            return entityType.EntityTypeName + (!String.IsNullOrEmpty(entityType.ExtensionTypeName) ? entityType.ExtensionTypeName : String.Empty) + "_ENTITYPICKER_FOLDER_ID";
        }
    }
}
