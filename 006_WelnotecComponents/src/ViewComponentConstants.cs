namespace Welnotec.Components
{
    /// <summary>
    /// Property grid category of the components' view options (fonts, colours, sizes).
    /// </summary>
    public static class ViewComponentConstants
    {
        public const string VIEW_OPTIONS_CATEGORY = "View";
    }
}
