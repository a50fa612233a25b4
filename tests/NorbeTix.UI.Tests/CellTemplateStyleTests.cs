using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Controls.Matrix;
using NorbeTix.UI.Utilities;
using Xunit;

// Mono 6.8 at times crashes (SIGSEGV) when test classes load the client's types on parallel threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorbeTix.UI.Tests
{
	/// <summary>
	/// A matrix cell's style is kept as the overrides of its template's style: merging fills in
	/// only what the cell left unset, resetting drops what equals the template.
	/// </summary>
	public class CellTemplateStyleTests
	{
		[Fact]
		public void MergingFillsOnlyUnsetValuesAndResettingKeepsOnlyTheOverrides()
		{
			DesignerColor red = new DesignerColor { ColorName = "#FF0000" };
			CellTemplateStyle template = new CellTemplateStyle { MarginLeft = 4, MarginTop = 2, HasBorder = true, Border = red, HorizontalAlignment = TemplateHorizontalAlignment.Right };
			CellTemplateStyle cell = new CellTemplateStyle { MarginLeft = 7 };

			cell.MergeWidth(template);

			Assert.Equal(7, cell.MarginLeft);
			Assert.Equal(2, cell.MarginTop);
			Assert.True(cell.HasBorder);
			Assert.Same(red, cell.Border);
			Assert.Equal(TemplateHorizontalAlignment.Right, cell.HorizontalAlignment);

			cell.ResetToDefault(template);

			Assert.Equal(7, cell.MarginLeft);
			Assert.Equal(0, cell.MarginTop);
			Assert.False(cell.HasBorder);
			Assert.Null(cell.Border);
			Assert.Equal(TemplateHorizontalAlignment.Left, cell.HorizontalAlignment);
		}

		[Fact]
		public void LabelAttributesDifferWhenAnyTextSettingDiffers()
		{
			LabelAttributes plain = new LabelAttributes { FontFamily = "Arial", FontSize = 12, LabelColor = new DesignerColor { ColorName = "#000000" } };
			LabelAttributes same = new LabelAttributes(plain) { LabelColor = new DesignerColor { ColorName = "#000000" } };

			Assert.True(CellTemplateStyleUtils.Equals(plain, same));
			Assert.True(CellTemplateStyleUtils.Equals((LabelAttributes)null, (LabelAttributes)null));
			Assert.True(CellTemplateStyleUtils.NotEquals(plain, null));
			Assert.True(CellTemplateStyleUtils.NotEquals(plain, new LabelAttributes(plain) { IsItalic = true }));
			Assert.True(CellTemplateStyleUtils.NotEquals(plain, new LabelAttributes(plain) { LabelColor = new DesignerColor { ColorName = "#FF0000" } }));
		}
	}
}
