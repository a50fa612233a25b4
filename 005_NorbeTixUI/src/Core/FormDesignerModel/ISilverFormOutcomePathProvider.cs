/*
 * Lists the outcome names that a component can lead to.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface ISilverFormOutcomePathProvider
	{
		string[] PossibleOutcomeNames
		{
			get;
		}
	}
}
