using DecisionsFramework.ServiceLayer.Services.Folder;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// One entry offered by a suggestion box: the name shown, and what it stands for.
	/// </summary>
	public class SuggestionEntity
	{
		public SuggestionEntity()
		{
		}

		/// <summary>
		/// The entry for an entity a platform search found.
		/// </summary>
		public SuggestionEntity(PlatformEntityData data)
		{
			if (data == null)
				return;
			this.EntityName = data.EntityName;
			this.EntityId = data.EntityId ?? data.Id;
			this.EntityTypeName = data.EntityTypeName ?? data.Type;
			this.Description = data.EntityDescription;
			this.FolderId = data.FolderId;
			this.IsFolder = data.IsFolder;
			this.Tag = data;
		}

		/// <summary>
		/// The entry for a folder a path search found.
		/// </summary>
		public SuggestionEntity(SubFolderData data)
		{
			if (data == null)
				return;
			this.EntityName = data.FolderName;
			this.EntityId = data.FolderId;
			this.FolderId = data.FolderId;
			this.IsFolder = true;
			this.Tag = data;
		}

		/// <summary>
		/// The entry for a found entity, with the tags it carries.
		/// </summary>
		public SuggestionEntity(PlatformEntityData data, string[] tags)
			: this(data)
		{
			this.Tags = tags;
		}

		public string EntityName { get; set; }

		/// <summary>
		/// Shown as the entry's tool tip.
		/// </summary>
		public string Description { get; set; }

		public string[] Tags { get; set; }

		public string EntityId { get; set; }

		public string EntityTypeName { get; set; }

		/// <summary>
		/// Same as EntityTypeName (the kind of entity the entry stands for).
		/// </summary>
		public string EntityType
		{
			get { return this.EntityTypeName; }
			set { this.EntityTypeName = value; }
		}

		public string FolderId { get; set; }

		public bool IsFolder { get; set; }

		/// <summary>
		/// Any object the owner keeps with the entry.
		/// </summary>
		public object Tag { get; set; }

		public override string ToString()
		{
			return this.EntityName;
		}
	}
}
