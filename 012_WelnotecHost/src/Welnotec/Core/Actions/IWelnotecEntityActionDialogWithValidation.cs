using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Core.Actions
{
	/// <summary>
	/// Adds a validation step to the dialog; an empty array means it has no issues.
	/// </summary>
	public interface IWelnotecEntityActionDialogWithValidation : IWelnotecEntityActionDialog
	{
        /// <summary>
        /// Validates the dialog. Returns a list of error messages.
        /// </summary>
        string[] GetValidationIssues();
    }
}
