/*
 * Names two export destinations: a server folder, or a zip in a home folder.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Host.Actions.Handlers
{
	public enum MultiExportLocations
	{
		ServerFolder,
		ZipInHomeFolder		
	}
}
