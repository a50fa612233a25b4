/*
 * Converts between DataPair arrays and name-to-value dictionaries in both directions.
 */
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Designers.Flows.Executioner
{
	public static class Extenders
	{
		public static Dictionary<string, object> ToDictionary(this DataPair[] pairs)
		{
			var rv = new Dictionary<string, object>();
			
			// A null array gives an empty dictionary, and a later pair with the same name
			// overwrites an earlier one.
			if (pairs != null)
				foreach (var p in pairs)
					rv[p.Name] = p.OutputValue;
			
			return rv;
		}

		public static DataPair[] ToDataPairArray(this Dictionary<string, object> data)
		{
			return data.Select(p => new DataPair() { Name = p.Key, OutputValue = p.Value })
					.ToArray();
		}
	}
}
