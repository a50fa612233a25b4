/*
 * A picker model limited to ElementRegistration entities. The constructors chain downward. A
 * current folder id becomes the registry's default ElementRegistration settings with
 * CurrentFolderId set. Element types, sub element type, the empty-sub-type flag and a behavior
 * type name become filter names from EntitySearchFiltersRegistry. The last constructor hands the
 * base a single ElementRegistration type info. Labels resolve registration ids through the config
 * service.
 */
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Controls;
using Welnotec;

namespace Welnotec.Controls
{
    public class ElementRegistrationPickerModel : BaseEntityPickerModel
    {

        /// <summary>
        /// This path passes includeEmptySubElementType as false and no behavior type name.
        /// </summary>
        public ElementRegistrationPickerModel(string currentFolderId, ElementType[] elementTypes, string subElementType = null) : this(elementTypes, subElementType, false, null, BuildPickerSettings(currentFolderId))
        {

        }
        /// <summary>
        /// Limits a search to the picker's folder scope: below the root folder when one is given,
        /// else below the current folder; with neither, nothing is added.
        /// </summary>
        public static void AddFolderSearchCriterias(System.Collections.Generic.List<BaseElementRegistrationFilter> filters, string rootFolderId, string currentFolderId)
        {
            // For example, root "" and current "F1" use "F1", root "R" and current "F1" use "R",
            // and both null or empty add no filter.
            string folderId = string.IsNullOrEmpty(rootFolderId) ? currentFolderId : rootFolderId;
            if (!string.IsNullOrEmpty(folderId))
                filters.Add(new ParentFolderFilter { ParentFolderId = folderId, TypeOfSearch = FolderSearchType.Down });
        }
        private static DecisionsFramework.Design.Properties.Attributes.EntityPickerSettings BuildPickerSettings(string currentFolderId)
        {
            // The registry's default settings for ElementRegistration are fetched, and
            // CurrentFolderId is then set on that returned object.
            var settings = DecisionsFramework.Design.Properties.Attributes.EntityPickerSettingsRegistry.GetDefault(typeof(ElementRegistration).FullName);
            settings.CurrentFolderId = currentFolderId;
            return settings;
        }
        public ElementRegistrationPickerModel(ElementType[] elementTypes, string subElementType, bool includeEmptySubElementType, string behaviorTypeName,DecisionsFramework.Design.Properties.Attributes.EntityPickerSettings settings)
            :this(DecisionsFramework.ServiceLayer.Services.SearchFilters.EntitySearchFiltersRegistry.BuildElementRegistrationFilters(elementTypes, subElementType, includeEmptySubElementType, behaviorTypeName), settings)
        {
        }

        /// <summary>
        /// Whatever filters are passed, the picker's only entity type is ElementRegistration.
        /// </summary>
        public ElementRegistrationPickerModel(string[] filterNames, DecisionsFramework.Design.Properties.Attributes.EntityPickerSettings settings)
            : base(new[] {new EntityTypeInfo() {EntityTypeName = typeof (ElementRegistration).FullName}
            },filterNames, settings)
        {
        }

        /// <summary>
        /// The rules match the folder picker. Null and empty give an empty label, other strings are
        /// looked up by id through ConfigSerivce with "[not found]" on null, and non-strings use
        /// ToString.
        /// </summary>
        public override string GetLabelFromValue(object value)
        {
            if (value == null)
                return string.Empty;
            if (value is string)
            {
                if ((string) value == string.Empty)
                    return string.Empty;
                var res = NorbeTix.UI.SilverServices.ConfigSerivce.GetByID(UserContext, (string) value);
                if (res == null)
                    return "[not found]";
                return res.EntityName;
            }
            return value.ToString();
        }
    }
}
