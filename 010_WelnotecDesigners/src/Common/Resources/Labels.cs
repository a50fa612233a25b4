namespace Welnotec.Designers.Resources
{
    /// <summary>Texts of the designers' buttons and labels.</summary>
    public static class Labels
    {
        /// <summary>The button that creates what a quick-add wizard set up.</summary>
        public const string Create = "Create";
    }
}
