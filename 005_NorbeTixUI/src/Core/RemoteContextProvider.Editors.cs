using DecisionsFramework.Design.Properties;

namespace NorbeTix.UI.Core
{
	/// <summary>
	/// The object editors of the remote context's object come from the server.
	/// </summary>
	public partial class RemoteContextProvider : IObjectEditorsProvider
	{
		public ObjectEditorInformation GetObjectEditors()
		{
			return Client.GetObjectEditors(SilverServices.Context, this.ContextID) ?? new ObjectEditorInformation { Editors = new EditorInformation[0] };
		}
	}
}
