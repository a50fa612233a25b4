/*
 * Returns the component's current validation issues at runtime.
 */
using DecisionsFramework;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface IRuntimeValidationProvider
	{
		ValidationIssue[] GetRuntimeValidationIssues();
	}
}
