namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// A component (such as an event button) whose click posts the form back; the run surface
	/// records which of them the user clicked.
	/// </summary>
	public interface ISilverFormPostbackComponent : ISilverFormComponent
	{
	}
}
