namespace NorbeTix.UI.Core
{
	/// <summary>
	/// A design or runtime surface that hosts components. The designer service looks it up among
	/// an element's visual parents; form surfaces (ISilverFormSurface) add the form members.
	/// </summary>
	public interface ISilverSurface
	{
	}
}
