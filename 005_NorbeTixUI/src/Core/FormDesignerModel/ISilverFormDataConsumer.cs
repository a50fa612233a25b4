/*
 * A data consumer that receives form data as a dictionary keyed by name.
 */
using System.Collections.Generic;
using DecisionsFramework.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface ISilverFormDataConsumer : IDataConsumer
	{
		void ConsumeData(IDictionary<string, object> data);
	}
}
