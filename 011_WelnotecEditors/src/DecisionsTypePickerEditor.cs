/*
 * Picker editor that reads two settings from the editor configuration at its node path and hands
 * them, with the entity types and search filters, to each picker model it creates. Initialize
 * stores both values before it calls the base initializer, so they are already set if the base
 * builds the model while initializing.
 */
using System.Collections.Generic;
using Welnotec.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Editors
{
    public class DecisionsTypePickerEditor : EntityPickerEditor
    {
        private Dictionary<EntityTypeInfo, string> userDefinedTypeFolders;
        private bool convertOnClient;

        /// <summary>
        /// The folders of user-defined types and whether values are converted on the client come
        /// from the "userDefinedTypeFolders" and "convertOnClient" editor configuration.
        /// </summary>
        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            userDefinedTypeFolders = provider.GetEditorConfigurationValue<Dictionary<EntityTypeInfo, string>>(context.NodePath, "userDefinedTypeFolders");
            convertOnClient = provider.GetEditorConfigurationValue<bool>(context.NodePath, "convertOnClient");
            // Called last so that the folder map and client-conversion flag read above are in
            // place before any base initialization runs.
            base.Initialize(provider, context);
        }

        protected override BaseEntityPickerModel CreatePickerModel(EntityTypeInfo[] entityTypes, string[] searchFilters, EntityPickerSettings pickerSettings)
        {
            // The configured folder map and conversion flag pass straight into the model; this
            // editor does not change them itself.
            return new DecisionsTypePickerModel(entityTypes, searchFilters, settings, userDefinedTypeFolders, convertOnClient);
        }
    }
}
