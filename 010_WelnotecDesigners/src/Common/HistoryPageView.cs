/*
 * Supplies a portal page view for one history folder. The folder id is fixed when the view is
 * built. The configuration id is looked up from the folder's cached view data by matching the
 * folder's default page name. The label is always the fixed text History.
 */
using System;
using System.Linq;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Designers.Common
{
    // perhaps somewhat hackish to have view model logic in a common dll!
	internal sealed class HistoryPageView : PortalPageViewBase
	{
		private string historyFolderId;
		
		public HistoryPageView( string historyFolderId )
		{
            // Whitespace-only ids are rejected too, and they also raise ArgumentNullException.
            if( string.IsNullOrWhiteSpace( historyFolderId ) ) throw new ArgumentNullException( "historyFolderId" );
			
			this.historyFolderId = historyFolderId;
		}
		
		protected override string GetFolderId()
		{
            return this.historyFolderId;
		}
		
		protected override string GetConfigurationId()
		{
		    // Callers must run this off the UI thread, or it throws before any lookup.
		    if( SilverDispatcher.IsOnUIThread ) throw new InvalidOperationException( "You can't call this method on the UI thread." );
		    
		    FolderViewData viewData = LocalServicesHelper.CachingService.GetFolderViewData( this.historyFolderId );
            // A null Pages list counts as empty, only SilverlightPortalPage entries are searched,
            // and names match by ordinal comparison that ignores case.
            SilverlightPortalPage historyPage = ( viewData.Pages ?? new ViewPageData[ 0 ] )
                .OfType<SilverlightPortalPage>().FirstOrDefault( p => 0 == string.Compare( p.ViewPageName, viewData.DefaultPageName, StringComparison.OrdinalIgnoreCase ) );
                    
            // When no page matches the default name, the result is an empty string rather than
            // null.
            return historyPage == null ? string.Empty : historyPage.ConfigurationStorageID;
		}
		
		public override string Label 
		{ 
		    get 
		    { 
                return "History";
		    }
		} 	
	}
}
