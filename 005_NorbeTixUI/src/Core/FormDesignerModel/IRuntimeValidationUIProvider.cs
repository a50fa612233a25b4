/*
 * Displays a given set of validation issues in the UI.
 */
using DecisionsFramework;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface IRuntimeValidationUIProvider
	{
		void ShowValidation(ValidationIssue[] issues);
	}
}
