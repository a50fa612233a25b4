namespace NorbeTix.UI.Core
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using DecisionsFramework.ServiceLayer.Services.Organization;
    using DecisionsFramework.SL;

    /// <summary>
    /// ContactDetailsProvider for use in the SL UI.  This provider gets its country/state/county/city
    /// lists from the AddressService locally.  
    /// </summary>
    public class DefaultContactDetailsProvider : IContactDetailsProvider
    {
        /// <summary>
        /// Stays null until the first list request, and goes back to null after
        /// RefreshAddressListsCache, so the next request reloads all lists from the AddressService.
        /// </summary>
        private AddressDetailOwner addressDetailListsCache = null;


        // Flags to prevent listing unneeded lists... i.e. flags that will be set by controls to affect what lists 
        // the control loads.  Set to do-not-load initially since probably they will not need any lists.

        public bool ListCountries { get; set; }
        /// <summary>
        /// These flags are only stored here; none of the list methods below reads them, so every
        /// method always returns its full list.
        /// </summary>
        public bool ListStates { get; set; }
        public bool ListCities { get; set; }
        public bool ListCounties { get; set; }


        /// <summary>
        /// This method fetches the address detail lists from the AddressService 
        /// and caches them until the cache is refreshed.
        /// </summary>
        private AddressDetailOwner GetContactDetailProviderLists()
        {
            // The service call runs synchronously on whichever thread asks first; there is no
            // locking, so two threads racing here may both call the service and the last result
            // wins.
            if (addressDetailListsCache == null)
                addressDetailListsCache = SilverServices.AddressService.GetAddressDetailLists(SilverServices.Context);

            return addressDetailListsCache;
        }


        public String[] GetCountries()
        {
            return GetContactDetailProviderLists().CountryInfos.Select(c => c.EntityName).ToArray();
        }

        public String[] GetStates()
        {
            return GetContactDetailProviderLists().StateInfos.Select(s => s.EntityName).ToArray();
        }

        public String[] GetStatesByCountry(string country)
        {
            // States with no CountryInfo are skipped rather than failing; matching is an exact,
            // case-sensitive name comparison, so an unknown or null country gives an empty array.
            return GetContactDetailProviderLists().StateInfos.Where(s => s.CountryInfo != null && s.CountryInfo.EntityName == country).Select(s => s.EntityName).ToArray();
        }

        public String[] GetCities()
        {
            return GetContactDetailProviderLists().CityInfos.Select(s => s.EntityName).ToArray();
        }

        public String[] GetCountiesByState(string state)
        {
            // Counties with no StateInfo are left out; a state name with no match yields an empty
            // array, not null.
            return GetContactDetailProviderLists().CountyInfos.Where(s => s.StateInfo != null && s.StateInfo.EntityName == state).Select(s => s.EntityName).ToArray();
        }

        public String[] GetCounties()
        {
            return GetContactDetailProviderLists().CountyInfos.Select(s => s.EntityName).ToArray();
        }

        public String[] GetCitiesByCounty(string county)
        {
            // Cities with no CountyInfo never appear here, though GetCities still lists them.
            return GetContactDetailProviderLists().CityInfos.Where(s => s.CountyInfo != null && s.CountyInfo.EntityName == county).Select(s => s.EntityName).ToArray();
        }

        public void RefreshAddressListsCache()
        {
            addressDetailListsCache = null;
        }


        public void AddAddress(Address address, string ownerID)
        {
            // Checks whether the call came from the UI thread
            // If so, the service call is restarted on a background thread
            if (SilverDispatcher.IsOnUIThread)
            {
                // The service call is not made on the UI thread; the same method is re-entered on
                // a background thread, where the check fails and the call goes through. The caller
                // returns before the address is saved.
                SilverDispatcher.StartThread<Address, string>(AddAddress, address, ownerID);
                return;
            }

            SilverServices.AddressService.AddAddressCheckAutoAdd(SilverServices.Context, address, ownerID);
        }


    }
}
