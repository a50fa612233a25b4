/*
 * A data producer that can be told to submit.
 */
using DecisionsFramework.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface ISilverFormSubmittableDataProducer  
	{
		void Submit();
	}
}
