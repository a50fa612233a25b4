using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// A producer that hands form rules other data than it outputs on its outcome paths.
	/// </summary>
	public interface ISilverFormRuleDataProducerEx : ISilverFormDataProducerEx
	{
		/// <summary>
		/// The data for rules, by outcome path and then by data name.
		/// </summary>
		Dictionary<string, Dictionary<string, object>> ProduceDataForRules(string[] outcomePaths);
	}
}
