using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// A producer whose data for the form's rules differs from what it produces for an outcome.
	/// </summary>
	public interface ISilverFormRuleDataProducer : ISilverFormDataProducer
	{
		/// <summary>
		/// The data for rules on the outcome path, keyed by data name.
		/// </summary>
		Dictionary<string, object> ProduceDataForRules(string outcomePath);
	}
}
