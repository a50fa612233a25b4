/*
 * A component that supplies its own default name.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface ISilverFormCustomDefaultName
	{
		string GetDefaultName();
	}
}
