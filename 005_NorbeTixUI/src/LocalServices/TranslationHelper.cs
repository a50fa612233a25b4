using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.LocalServices
{
	/// <summary>
	/// Shows translated text: SetTranslationKey remembers the key on the element and shows its
	/// translation (from the application's translation service; the key itself when there is none)
	/// as the text of a TextBlock or TextBox, the content of a ContentControl or the header of a
	/// HeaderedContentControl.
	/// </summary>
	public static class TranslationHelper
	{
		public static readonly DependencyProperty TranslationKeyProperty =
			DependencyProperty.RegisterAttached("TranslationKey", typeof(string), typeof(TranslationHelper), new PropertyMetadata(null));

		public static string GetTranslationKey(DependencyObject element)
		{
			return element == null ? null : (string)element.GetValue(TranslationKeyProperty);
		}

		public static void SetTranslationKey(this DependencyObject element, string key)
		{
			if (element == null)
				return;
			element.SetValue(TranslationKeyProperty, key);
			string text = Translate(key);
			if (element is TextBlock)
				((TextBlock)element).Text = text;
			else if (element is TextBox)
				((TextBox)element).Text = text;
			else if (element is HeaderedContentControl)
				((HeaderedContentControl)element).Header = text;
			else if (element is ContentControl)
				((ContentControl)element).Content = text;
		}

		/// <summary>
		/// The translation of the text, or the text itself when no translation service runs.
		/// </summary>
		public static string Translate(string text)
		{
			ILocalTranslationService service = LocalServicesHelper.TranslationService;
			if (service == null || string.IsNullOrEmpty(text))
				return text;
			return service.GetTranslation(text) ?? text;
		}
	}
}
