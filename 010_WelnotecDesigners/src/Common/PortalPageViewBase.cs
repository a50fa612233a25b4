using System.Windows.Controls;
using DecisionsFramework.SL;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Designers.Common
{
    /// <summary>
    /// A designer tab that shows a portal page of a folder. Subclasses name the folder and the
    /// page's configuration id; the id is read off the UI thread, since finding it may call the
    /// server.
    /// </summary>
    internal abstract class PortalPageViewBase : IPageView
    {
        protected abstract string GetFolderId();

        protected abstract string GetConfigurationId();

        public abstract string Label { get; }

        public void ShowPage(ContentControl zone)
        {
            SilverDispatcher.StartSafeThread(() =>
            {
                string folderId = GetFolderId();
                string configurationId = GetConfigurationId();
                SilverDispatcher.Send(() => LocalServicesHelper.DesignerService.ShowPageData(zone, folderId, configurationId));
            });
        }
    }
}
