/*
 * The kinds of node in the merge editor: categories and three kinds of data.
 */
namespace NorbeTix.UI.Controls.RichText.Internal
{
	public enum MergeEditorNodeType
	{
		Category,
		Data,
		DynamicData,
    CalculatedData
	}
}
