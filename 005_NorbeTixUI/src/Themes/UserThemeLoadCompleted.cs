/*
 * A callback that receives the theme name once a user theme has loaded.
 */
namespace NorbeTix.UI.Themes
{
    public delegate void UserThemeLoadCompleted(string themeName);

}
