/*
 * Declares a callback type that receives the default theme's name.
 */
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Utilities;

namespace NorbeTix.UI.Themes
{
    internal delegate void ThemeDefinitionHandler(string defaultTheme);
}
