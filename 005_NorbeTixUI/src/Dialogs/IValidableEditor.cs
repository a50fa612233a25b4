/*
 * An editor validated against a dialog result, which returns messages as strings.
 */
namespace NorbeTix.UI.Dialogs
{
	public interface IValidableEditor
	{
		string[] Validate(bool? dialogResult);
	}
}
