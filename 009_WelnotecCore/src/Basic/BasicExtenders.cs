using DecisionsFramework;

namespace Welnotec.Core.Basic.Extenders
{
	/// <summary>
	/// Extension forms of the framework's text and array helpers.
	/// </summary>
	public static class BasicExtenders
	{
		/// <summary>
		/// The array itself, or an empty one for null.
		/// </summary>
		public static T[] EmptyIfNull<T>(this T[] items)
		{
			return items ?? new T[0];
		}

		/// <summary>
		/// The text of the html, without its tags.
		/// </summary>
		public static string HtmlToAscii(this string html)
		{
			return StringUtils.HtmlToAscii(html);
		}

		public static string GetAsciiText(this string text)
		{
			return StringUtils.GetAsciiText(text);
		}
	}
}
