/*
 * Extension method that takes the ISilverFormSurface provided to an element and returns the
 * surface's children that implement IReportDataProvider.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using System.Windows;
using System.Collections.Generic;

namespace Welnotec.Components.Page
{
    public static class ReportDataProviderDiscovery
    {
        public static IEnumerable<IReportDataProvider> Discover(this FrameworkElement element)
        {
            var surface = element.GetProvidedStuff<ISilverFormSurface>();
            return surface.FilterChildren<IReportDataProvider>();
        }
    }
}
