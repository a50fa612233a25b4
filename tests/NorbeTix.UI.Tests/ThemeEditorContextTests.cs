/*
 * Checks the theme editor context against a small theme. In it, C-1 is red, C-Text refers to C-1,
 * gradient G-1 has one stop on C-1, one button brush uses G-1, and the mobile menu size is 40.
 * Edits made through the context must show up in ThemeData: a new color, new gradient stops, a
 * brush pointed at a color, and a saved device-profile change. Colors and gradients still referred
 * to elsewhere cannot be removed.
 */
using System.Linq;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.Theme;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using Xunit;

namespace NorbeTix.UI.Tests
{
	/// <summary>
	/// The theme editor's context: what is edited through it (colors, gradients, brushes, device
	/// profiles) comes back in ThemeData, which the edit dialog saves; a color or gradient still
	/// named elsewhere in the theme cannot be removed.
	/// </summary>
	public class ThemeEditorContextTests
	{
		private static ThemeData Theme()
		{
			// Each test builds its own theme, so edits in one test cannot reach the other.
			return new ThemeData
			{
				Colors = new[] { new ThemeColor { Name = "C-1", Color = "#FF0000" }, new ThemeColor { Name = "C-Text", Color = "C-1" } },
				Gradients = new[] { new ThemeGradient { Name = "G-1", GradientType = ThemeGradientType.Linear, StartPoint = "0,0", EndPoint = "0,1", Gradients = new[] { new ThemeGradientBreak { Offset = 0, Color = "C-1" } } } },
				Brushes = new[] { new ThemeBrush { Category = "Common", Control = "Button", Property = "Background", Gradient = "G-1" } },
				MobileDefaults = new ThemeDeviceProfile { MenuSize = 40 }
			};
		}

		[Fact]
		public void EditsMadeThroughTheContextAreInTheSavedThemeData()
		{
			ThemeEditorContext context = new ThemeEditorContext(Theme());

			// The test expects the new color to be named C-2, following C-1.
			SilverThemeColor added = context.AddThemeColor(new DesignerColor { ColorName = "#00FF00" });
			// The update carries no start point, yet the saved gradient must keep 0,0.
			context.UpdateThemeGradient("G-1", new DesignerColor { Type = ThemeGradientType.Linear, GradientStops = new[] { new DesignerGradientStop { Offset = 0, ColorName = "C-2" } } });
			// Pointing the brush at a color must clear its gradient in the saved data.
			context.UpdateThemeBrush(context.Brushes.Single(), "C-Text");
			IContextProvider devices = context.DevicesEditorContext;
			devices.SetValue(new[] { "Mobile", "Defaults", "MenuSize" }, 60.0);
			// The device edit is checked only after EditComplete with Save.
			devices.EditComplete(EditCompleteType.Save);

			ThemeData saved = context.ThemeData;
			Assert.Equal("C-2", added.Name);
			Assert.Equal("#00FF00", saved.Colors.Single(c => c.Name == "C-2").Color);
			ThemeGradient gradient = saved.Gradients.Single();
			Assert.Equal("C-2", gradient.Gradients.Single().Color);
			Assert.Equal("0,0", gradient.StartPoint);
			Assert.Equal("C-Text", saved.Brushes.Single().Color);
			Assert.Null(saved.Brushes.Single().Gradient);
			Assert.Equal(60.0, saved.MobileDefaults.MenuSize);
			// The brush's shown color resolves C-Text through C-1 to #FF0000.
			Assert.Equal("#FF0000", context.Brushes.Single().DesignerColor.ColorName);
		}

		[Fact]
		public void ColorsAndGradientsNamedElsewhereCannotBeRemoved()
		{
			ThemeEditorContext context = new ThemeEditorContext(Theme());

			// C-1 is used by C-Text and by G-1's stop, and G-1 is used by the brush; nothing
			// refers to C-Text.
			Assert.False(context.CanRemoveColor("C-1"));
			Assert.False(context.CanRemoveGradient("G-1"));
			Assert.True(context.CanRemoveColor("C-Text"));

			context.RemoveThemeColor("C-Text");
			Assert.Equal(new[] { "C-1" }, context.ThemeData.Colors.Select(c => c.Name));
		}
	}
}
