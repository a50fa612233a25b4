/*
 * A form component that lists the form events it provides.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// Provides events
	/// </summary>
	public interface ISilverFormEventsProvider : ISilverFormComponent
	{
		SilverFormEvent[] ProvidedEvents
		{
			get;
		}
	}
}
