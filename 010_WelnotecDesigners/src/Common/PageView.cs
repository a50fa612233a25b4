/*
 * Portal page view whose folder id, configuration id and label are all set in the constructor and
 * returned unchanged. The page id serves as the configuration id.
 */
using System;
namespace Welnotec.Designers.Common
{
	internal sealed class PageView : PortalPageViewBase
	{
		private string folderId;
		private string pageId;
		private string pageName;
		
		public PageView( string folderId, string pageId, string pageName )
		{
            if( string.IsNullOrWhiteSpace( folderId ) ) throw new ArgumentNullException( "folderId" );
		    // Both ids must be non-blank, but pageName is not checked, so Label may return null or
		    // blank text.
		    if( string.IsNullOrWhiteSpace( pageId ) ) throw new ArgumentNullException( "pageId" );
			
			this.folderId = folderId;
			this.pageId = pageId;
			this.pageName = pageName;
		}
		
		protected override string GetFolderId()
		{
            return this.folderId;
		}
		
		protected override string GetConfigurationId()
		{
            return this.pageId;
		}
		
		public override string Label 
		{ 
		    get 
		    { 
                return this.pageName;
		    }
		}	
	}
}
