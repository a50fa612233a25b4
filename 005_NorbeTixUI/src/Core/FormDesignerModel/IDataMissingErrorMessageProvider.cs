/*
 * Builds the validation error message for a given data description.
 */
using DecisionsFramework.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface IDataMissingErrorMessageProvider
	{
		string GetDataValidationErrorMessage(DataDescription dataDescription);
	}
}
