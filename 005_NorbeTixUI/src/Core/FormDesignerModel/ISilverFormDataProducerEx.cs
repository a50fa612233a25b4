/*
 * A producer that can also return data for several outcome paths in a single call.
 */
using System.Collections.Generic;
using DecisionsFramework.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface ISilverFormDataProducerEx : ISilverFormDataProducer
	{
		Dictionary<string, Dictionary<string, object>> ProduceData(string[] outcomePaths);
	}
}
