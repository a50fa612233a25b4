using System.Linq;
using System.Windows.Media;

namespace NorbeTix.UI.Controls.RichText
{
	/// <summary>
	/// The fonts and sizes the editor offers, and its default font family and size.
	/// </summary>
	public partial class RichTextEditor
	{
		private static readonly double[] editorFontSizes = { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };

		/// <summary>
		/// The names of the font families the editor offers, sorted.
		/// </summary>
		public string[] GetEditorFonts()
		{
			return Fonts.SystemFontFamilies.Select(f => f.Source).Distinct().OrderBy(n => n).ToArray();
		}

		/// <summary>
		/// The font sizes (in points) the editor offers.
		/// </summary>
		public double[] GetEditorFontSizes()
		{
			return (double[])editorFontSizes.Clone();
		}

		/// <summary>
		/// The font family the text is written in unless formatted otherwise.
		/// </summary>
		public void UpdateFontFamily(FontFamily fontFamily)
		{
			if (fontFamily != null)
				rte.FontFamily = fontFamily;
		}

		/// <summary>
		/// The font size (in pixels) the text is written in unless formatted otherwise.
		/// </summary>
		public void UpdateFontSize(double size)
		{
			if (size > 0)
				rte.FontSize = size;
		}
	}
}
