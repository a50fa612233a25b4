/*
 * Lets a holder close an element without knowing its concrete type.
 */
namespace NorbeTix.UI.Controls
{
	public interface IClosable
	{
		void Close();
	}
}
