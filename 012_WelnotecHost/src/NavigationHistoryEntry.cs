/*
 * One navigation history step, holding a folder ID and a page name.
 */
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Host
{
	internal struct NavigationHistoryEntry
	{		
		public string FolderId;		
		public string PageName;      
	}
}
