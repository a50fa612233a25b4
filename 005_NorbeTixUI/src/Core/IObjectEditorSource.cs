namespace NorbeTix.UI.Core
{
	using DecisionsFramework.Design.Properties;

	/// <summary>
	/// An object that names the object editors offered for it itself.
	/// </summary>
	public interface IObjectEditorSource
	{
		EditorInformation[] GetEditors();
	}
}
