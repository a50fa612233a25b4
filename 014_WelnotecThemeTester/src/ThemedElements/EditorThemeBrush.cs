/*
 * A theme brush for the tester whose Brush getter builds a new solid green brush on each read,
 * alongside a fixed description; Category, Control and Property come from ThemeBrush.
 */
using System.Windows.Media;

using DecisionsFramework.ServiceLayer.Services.Theme;

namespace Welnotec.ThemeTester.ThemedElements
{
    public class EditorThemeBrush : ThemeBrush
    {
        public Brush Brush
        {
            get
            {
                return new SolidColorBrush(Colors.Green);
            }
        }
        public string Description
        {
            get
            {
                return "Color #FF00FF";
            }
        }
        public EditorThemeBrush()
        {
        }
    }

}
