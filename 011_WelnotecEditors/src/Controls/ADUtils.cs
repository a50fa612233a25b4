using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Accounts.ActiveDirectory;

using NorbeTix.UI;

namespace Welnotec.Editors.Controls
{
    public class ADUtils
    {
        /// <summary>
        /// Loads a string list of Members from the AD server.
        /// </summary>
        /// <param name="target">Configured AD Server in Admin</param>
        /// <param name="isOrgUnit">True - search for OU, False - Search for CN or DC</param>
        /// <param name="searchText">Optional: Dynamic search in the current parent node</param>
        /// <param name="parentNode">Optional: Current AD node to search.</param>
        public static string[] LoadAdMembers(ActiveDirectoryServerRegistation target, bool isOrgUnit, string searchText, string parentNode)
        {
            var client = new ActiveDirectoryServicesClient();
            var names = new List<string>();

            // Non-empty search text wins and parentNode is ignored; null or empty text falls back
            // to browsing under parentNode.
            if (!string.IsNullOrEmpty(searchText))
            {
                names.AddRange(client.SearchListForActiveDirectory(SilverServices.Context, target, searchText, isOrgUnit));
            }
            else
            {
                // Browsing returns at most 500 entries, so large nodes come back truncated.
                names.AddRange(client.GetLimitedListForActiveDirectory(SilverServices.Context, target, parentNode, isOrgUnit, 500));
            }


            // For non-OU entries only the text before the first comma is kept, e.g.
            // "CN=Sales,DC=corp,DC=local" becomes "CN=Sales".
            names = names.Select(f => isOrgUnit ? f : f.Split(',').First()).ToList();

            return names.ToArray();
        }
    }
}
