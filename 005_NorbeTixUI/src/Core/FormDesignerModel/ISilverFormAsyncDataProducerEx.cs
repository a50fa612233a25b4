/*
 * The batch form of the async producer, which returns nested dictionaries for several outcome
 * paths in one call.
 */
using System.Collections.Generic;
using DecisionsFramework.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface ISilverFormAsyncDataProducerEx
	{
		Dictionary<string, Dictionary<string, object>> ProduceAsyncData(string[] outcomePaths);
	}
}
