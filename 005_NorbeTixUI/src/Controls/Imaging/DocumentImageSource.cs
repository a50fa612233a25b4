using System.Windows.Media;
using DecisionsFramework.Data.DataTypes;

namespace NorbeTix.UI.Controls.Imaging
{
	/// <summary>
	/// An image stored as a document on the server: its file is fetched through the document
	/// service when loaded. No id, or a document without contents, gives no image.
	/// </summary>
	public class DocumentImageSource : ISilverImageSource
	{
		public DocumentImageSource(string documentId)
		{
			this.DocumentId = documentId;
		}

		public string DocumentId { get; private set; }

		public ImageSource Load()
		{
			if (string.IsNullOrEmpty(this.DocumentId))
				return null;
			FileData file = SilverServices.DocumentService.GetDocumentData(SilverServices.Context, this.DocumentId);
			return file == null ? null : BinaryImageSource.Decode(file.Contents);
		}
	}
}
