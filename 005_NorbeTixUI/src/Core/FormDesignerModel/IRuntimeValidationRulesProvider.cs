/*
 * Gives the names of custom rules to run when a value changes.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface IRuntimeValidationRulesProvider
	{
		string[] RunCustomRulesOnValueChange
		{
			get;
		}
	}
}
