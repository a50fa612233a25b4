// Value class of the client's NorbeTix.UI.Utilities namespace carried by the framework's CellTemplateStyle
// (TextAttributes), so it lives in this assembly, below the client.
namespace NorbeTix.UI.Utilities
{
	/// <summary>
	/// How a label's text is drawn: font, size, color and bold / italic / underline.
	/// </summary>
	public class LabelAttributes
	{
		public LabelAttributes()
		{
			this.FontFamily = "Arial";
			this.FontSize = 12;
		}

		public LabelAttributes(LabelAttributes source)
			: this()
		{
			if (source == null)
				return;
			this.FontFamily = source.FontFamily;
			this.FontSize = source.FontSize;
			this.LabelColor = source.LabelColor;
			this.IsBold = source.IsBold;
			this.IsItalic = source.IsItalic;
			this.IsUnderlined = source.IsUnderlined;
		}

		public string FontFamily { get; set; }

		public double FontSize { get; set; }

		public DesignerColor LabelColor { get; set; }

		public bool IsBold { get; set; }

		public bool IsItalic { get; set; }

		public bool IsUnderlined { get; set; }
	}
}
