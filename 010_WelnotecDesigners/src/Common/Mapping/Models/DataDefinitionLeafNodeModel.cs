using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Common.Mapping.Models
{
	/// <summary>
	/// A node model that represents some data and has no children.
	/// </summary>
	public sealed class DataDefinitionLeafNodeModel : DataDefinitionNodeModelBase<DummyTreeModel>
	{
		/// <summary>
		/// Create a new leaf node model.
		/// </summary>
		/// <param name="data">The description of the data.</param>
		/// <param name="dataPath">The data path.</param>
		public DataDefinitionLeafNodeModel(DataDescription data, string dataPath)
			: base(new DummyTreeModel(), data, dataPath)
		{ }
	}
}
