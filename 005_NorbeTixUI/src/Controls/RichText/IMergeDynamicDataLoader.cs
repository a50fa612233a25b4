/*
 * A merge data loader that adds dynamic categories and dynamic data, each looked up by path.
 */
using DecisionsFramework.Utilities;

namespace NorbeTix.UI.Controls.RichText
{
	public interface IMergeDynamicDataLoader : IMergeDataLoader
	{
		string[] LoadDynamicCategories(string path);
		string[] LoadDynamicData(string path);
	}
}
