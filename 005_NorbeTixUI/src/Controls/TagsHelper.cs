using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// The tags offered to the user, fetched from the tagging service once and cached: all tags
	/// (browseable), and per entity type the tags in use on that type (restricted).
	/// </summary>
	public static class TagsHelper
	{
		private static readonly object sync = new object();
		private static List<string> browseableTags;
		private static readonly Dictionary<string, List<string>> restrictedTags = new Dictionary<string, List<string>>();

		public static string GetHintText()
		{
			return "Add tag";
		}

		public static string[] GetBrowseableTagsForEntity(string entityType)
		{
			lock (sync)
			{
				if (browseableTags == null)
					browseableTags = (SilverServices.TaggingService.GetAllTags(SilverServices.Context) ?? new string[0]).Distinct().ToList();
				return browseableTags.ToArray();
			}
		}

		public static string[] GetRestrictedTagsForEntity(string entityTypeName)
		{
			string key = entityTypeName ?? string.Empty;
			lock (sync)
			{
				List<string> tags;
				if (!restrictedTags.TryGetValue(key, out tags))
				{
					tags = (SilverServices.TaggingService.GetTags(SilverServices.Context, null, entityTypeName) ?? new string[0]).Distinct().ToList();
					restrictedTags[key] = tags;
				}
				return tags.ToArray();
			}
		}

		/// <summary>
		/// Whether the user may create new tags: the service refuses a check for a new tag name
		/// when the user may not.
		/// </summary>
		public static bool CheckUserCanCreateTags()
		{
			try
			{
				SilverServices.TaggingService.CanAddTag(SilverServices.Context, null, Guid.NewGuid().ToString("N"), null);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static void AddBrowsableTagsToCache(string tag)
		{
			if (string.IsNullOrEmpty(tag))
				return;
			lock (sync)
			{
				if (browseableTags != null && !browseableTags.Contains(tag))
					browseableTags.Add(tag);
			}
		}

		public static void ClearTagCaches()
		{
			lock (sync)
			{
				browseableTags = null;
				restrictedTags.Clear();
			}
		}
	}
}
