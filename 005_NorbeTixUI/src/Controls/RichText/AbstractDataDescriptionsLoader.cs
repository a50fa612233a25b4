using System.Collections.Generic;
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
		// The descriptions already loaded, by path, until ClearCache runs.
		private readonly Dictionary<string, DataDescription[]> cache = new Dictionary<string, DataDescription[]>();

		public abstract bool IsLoadingAsync { get; }

		/// <summary>
		/// With RestrictTypes set, only fields whose native type's full name is one of AllowedTypes
		/// are offered.
		/// </summary>
		public bool RestrictTypes { get; set; }

		public string[] AllowedTypes { get; set; }

		/// <summary>
		/// Whether a field of the type (full name) may be offered. With allowArrays an array of an
		/// allowed type ("X[]") is allowed as well.
		/// </summary>
		public bool IsTypeAllowed(string typeFullName, bool allowArrays = true)
		{
			if (!RestrictTypes)
				return true;
			if (AllowedTypes == null || string.IsNullOrEmpty(typeFullName))
				return false;
			if (AllowedTypes.Contains(typeFullName))
				return true;
			return allowArrays && typeFullName.EndsWith("[]") && AllowedTypes.Contains(typeFullName.Substring(0, typeFullName.Length - 2));
		}

		/// <summary>
		/// Forgets the loaded descriptions, so the next call fetches them again.
		/// </summary>
		public void ClearCache()
		{
			lock (cache)
				cache.Clear();
		}

		private DataDescription[] GetDescriptions(string path)
		{
			path = path ?? string.Empty;
			DataDescription[] descriptions;
			lock (cache)
				if (cache.TryGetValue(path, out descriptions))
					return descriptions;
			descriptions = LoadDataDescriptions(path) ?? new DataDescription[0];
			lock (cache)
				cache[path] = descriptions;
			return descriptions;
		}

		/// <summary>
		/// The data under the path ("" for the top level, "Order.Customer" below).
		/// </summary>
		public abstract DataDescription[] LoadDataDescriptions(string path);

		public virtual string[] LoadData(string path)
		{
			return GetDescriptions(path)
				.Where(d => d != null && !d.IsHiddenForMerge && !string.IsNullOrEmpty(d.Name))
				.Where(d => !RestrictTypes || (d.Type != null && d.Type.GetNativeType() != null && IsTypeAllowed(d.Type.GetNativeType().FullName)))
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
			DataDescription description = GetDescriptions(parent).FirstOrDefault(d => d != null && d.Name == name);
			return description == null ? null : description.DisplayName;
		}
	}
}
