namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// One entry offered by a suggestion box: the name shown, and what it stands for.
	/// </summary>
	public class SuggestionEntity
	{
		public string EntityName { get; set; }

		public string EntityId { get; set; }

		public string EntityTypeName { get; set; }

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
