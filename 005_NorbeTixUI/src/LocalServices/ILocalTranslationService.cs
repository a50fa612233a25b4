namespace NorbeTix.UI.LocalServices
{
	/// <summary>
	/// Translates interface texts into the user's language.
	/// </summary>
	public interface ILocalTranslationService
	{
		/// <summary>
		/// The translation of text, or text itself when there is none.
		/// </summary>
		string GetTranslation(string text);
	}
}
