/*
 * Starts debugging the rule with the given id.
 */
namespace NorbeTix.UI.Core
{
	public interface ICustomRuleDebugger
	{
		void Start(string ruleId);
	}
}
