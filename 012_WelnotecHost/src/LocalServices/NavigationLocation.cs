/*
 * Holds a folder id and page name pair, both marked as writable configuration values.
 */
using DecisionsFramework.Design.ConfigurationStorage.Attributes;

namespace Welnotec.Host.LocalServices {
	[Writable]
	public class NavigationLocation{
		[WritableValue]
		public string FolderId {get;set;}
		[WritableValue]
		public string PageName {get;set;}
	}
}
