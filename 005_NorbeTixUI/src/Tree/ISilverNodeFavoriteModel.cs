using DecisionsFramework.ServiceLayer.Actions;

namespace NorbeTix.UI.Tree
{
	/// <summary>
	/// A node that can be pinned as a favorite; the tree shows its state and offers its favorite
	/// actions.
	/// </summary>
	public interface ISilverNodeFavoriteModel : ISilverNodeModel
	{
		bool CanBeFavorite { get; }

		bool IsFavorite { get; }

		/// <summary>
		/// The actions that add the node to, or remove it from, the favorites.
		/// </summary>
		BaseActionType[] GetFavoriteActions();
	}
}
