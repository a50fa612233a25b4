/*
 * Produces name-keyed form data for a single outcome path.
 */
using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface ISilverFormAsyncDataProducer
	{
		Dictionary<string, object> ProduceAsyncData(string outcomePath);
	}
}
