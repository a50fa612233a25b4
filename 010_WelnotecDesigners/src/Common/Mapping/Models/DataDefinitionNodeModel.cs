using System;
using System.Linq;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Utilities.Data;
using NorbeTix.UI;
using NorbeTix.UI.Logging;

namespace Welnotec.Designers.Common.Mapping.Models
{
	/// <summary>
	/// A node model that represents some data and has children.
	/// </summary>
	public sealed class DataDefinitionNodeModel : DataDefinitionNodeModelBase<DataDefinitionTreeModel>
	{
		/// <summary>
		/// Create a new node model.
		/// </summary>
		/// <param name="data">The description of the data.</param>
		/// <param name="context">The context this for.</param>
		/// <param name="dataPath">The data path.</param>
		/// <param name="descriptionType">The type of mapping data to retrieve.</param>
		public DataDefinitionNodeModel(DataDescription data, IMappingContext context, string dataPath, DataDescriptionType descriptionType)
			: base(new DataDefinitionTreeModel(context, dataPath, descriptionType), data, dataPath)
		{ }

		#region Properties

		/// <summary>
		/// Gets the useful name for a node.
		/// </summary>
		/// <param name="data">The data to get the name from.</param>
		/// <returns>The name.</returns>
		internal static string GetDataName(DataDescription data)
		{
			// Trims an assembly-qualified type name to its short name, e.g. "A.B.Order, Lib"
			// becomes "Order" and, for a list, "Order[]".
			if (data == null) return string.Empty;

			var dataName = (data.Type != null ? data.Type.Name : null) ?? string.Empty;
			// The text after the first comma is dropped before namespace trimming, so dots in the
			// assembly part are not considered.
			if (dataName.Contains(','))
				dataName = dataName.Substring(0, dataName.IndexOf(','));
			if (dataName.Contains('.'))
				dataName = dataName.Substring(dataName.LastIndexOf('.') + 1);

			if (data.IsList)
				dataName = dataName + "[]";

			return dataName;
		}

		#endregion
	}
}
