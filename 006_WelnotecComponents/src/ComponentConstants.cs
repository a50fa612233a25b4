namespace Welnotec.Components
{
    /// <summary>
    /// Property grid category names shared by the form components of this part.
    /// </summary>
    public static class ComponentConstants
    {
        public const string COMMON_CATEGORY = "Common Properties";
        public const string DATA_CATEGORY = "Data";
    }
}
