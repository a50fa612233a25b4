/*
 * Address lookup for contact details: flags choose which lists are used, and getters return
 * countries, states, counties and cities, some filtered by a parent place.
 */
using DecisionsFramework.ServiceLayer.Services.Organization;

namespace NorbeTix.UI.Core
{
	public interface IContactDetailsProvider
	{
		bool ListCountries { get; set; }
		bool ListStates { get; set; }
		bool ListCities { get; set; }
		bool ListCounties { get; set; }

		string[] GetCountries();
		string[] GetStates();
		string[] GetStatesByCountry(string country);
		string[] GetCities();
		string[] GetCountiesByState(string state);
		string[] GetCounties();
		string[] GetCitiesByCounty(string county);

		/// <summary>
		/// Refreshes the cached address lists that the getters above read from.
		/// </summary>
		void RefreshAddressListsCache();

		void AddAddress(Address address, string ownerID);
	}
}
