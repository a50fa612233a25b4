using System.Linq;
using DecisionsFramework.Design.Flow.Mapping;

namespace NorbeTix.UI.Controls.RichText
{
	/// <summary>
	/// A merge data loader built on the data descriptions under a dotted path: the merge tree's
	/// children of a path are the names of its descriptions (in their sort order, without those
	/// hidden for merge), and a field's label is its description's display name.
	/// </summary>
	public abstract class AbstractDataDescriptionsLoader : IMergeDataLoader
	{
		public abstract bool IsLoadingAsync { get; }

		/// <summary>
		/// The data under the path ("" for the top level, "Order.Customer" below).
		/// </summary>
		public abstract DataDescription[] LoadDataDescriptions(string path);

		public virtual string[] LoadData(string path)
		{
			return (LoadDataDescriptions(path ?? string.Empty) ?? new DataDescription[0])
				.Where(d => d != null && !d.IsHiddenForMerge && !string.IsNullOrEmpty(d.Name))
				.OrderBy(d => d.SortIndex)
				.Select(d => d.Name)
				.ToArray();
		}

		/// <summary>
		/// The display name of the field at the path, or null when it has none (the tree then shows
		/// the path's last part).
		/// </summary>
		public virtual string GetLabel(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			int dot = path.LastIndexOf('.');
			string parent = dot < 0 ? string.Empty : path.Substring(0, dot);
			string name = path.Substring(dot + 1);
			DataDescription description = (LoadDataDescriptions(parent) ?? new DataDescription[0]).FirstOrDefault(d => d != null && d.Name == name);
			return description == null ? null : description.DisplayName;
		}
	}
}
