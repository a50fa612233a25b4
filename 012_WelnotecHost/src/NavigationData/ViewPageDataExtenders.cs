using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Welnotec.Host.NavigationData
{
    public static class ViewPageDataExtenders
    {
        /// <summary>
        /// The pages meant for a content area of the width: those whose MinContentWidth fits in it.
        /// A width of 0 or less (not measured yet) keeps every page.
        /// </summary>
        public static IEnumerable<ViewPageData> FilterByContentSize(this IEnumerable<ViewPageData> pages, double contentWidth)
        {
            if (pages == null)
                return new ViewPageData[0];
            if (contentWidth <= 0)
                return pages;
            return pages.Where(p => p.MinContentWidth <= contentWidth);
        }
    }
}
