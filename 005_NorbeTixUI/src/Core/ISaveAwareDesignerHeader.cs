/*
 * A header that takes part in saving, through BeforeSave, which returns a bool, and through Save.
 */
namespace NorbeTix.UI.Core
{
	public interface ISaveAwareDesignerHeader : IDesignerHeader
	{
		bool BeforeSave();

		void Save();
	}
}
