/*
 * A data producer that yields name-keyed data for an outcome path and lists the outputs on which
 * its data is required or optional.
 */
using System.Collections.Generic;
using DecisionsFramework.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface ISilverFormDataProducer : IDataProducer
	{
		Dictionary<string, object> ProduceData(string outcomePath);

		string[] RequiredOnOutputs
		{
			get;
		}

		string[] OptionalOnOutputs
		{
			get;
		}
	}
}
