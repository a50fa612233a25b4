/*
 * A merge data loader that can also return calculated data as strings.
 */
namespace NorbeTix.UI.Controls.RichText
{
	public interface IMergeCalculatedDataLoader : IMergeDataLoader
	{
		string[] LoadCalculateData();
	}
}
