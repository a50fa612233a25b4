// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): builds the search filter names
// that narrow an element registration picker, which the folder service's *WithFilters operations receive. Each
// filter is a "name=value" text: one "elementType" per element type, then "subElementType",
// "includeEmptySubElementType" and "behaviorType" when they are given.
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace DecisionsFramework.ServiceLayer.Services.SearchFilters
{
    public static class EntitySearchFiltersRegistry
    {
        public static string[] BuildElementRegistrationFilters(ElementType[] elementTypes, string subElementType, bool includeEmptySubElementType, string behaviorTypeName)
        {
            var filters = new List<string>();
            foreach (ElementType elementType in elementTypes ?? new ElementType[0])
                filters.Add("elementType=" + elementType);
            if (!string.IsNullOrEmpty(subElementType))
                filters.Add("subElementType=" + subElementType);
            if (includeEmptySubElementType)
                filters.Add("includeEmptySubElementType=true");
            if (!string.IsNullOrEmpty(behaviorTypeName))
                filters.Add("behaviorType=" + behaviorTypeName);
            return filters.ToArray();
        }
    }
}
