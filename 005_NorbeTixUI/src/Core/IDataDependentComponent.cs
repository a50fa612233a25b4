/*
 * A component that is told which form data paths changed.
 */
namespace NorbeTix.UI.Core
{
	public interface IDataDependentComponent
	{
		void FormDataChanged(string[] dataPaths);
	}
}
