namespace Welnotec.Designers.Rules.UnitTesting.UI
{
    /// <summary>
    /// Type of pages that can have unit tests.
    /// </summary>
    public enum UnitTestType
    {
        /// <summary>
        /// Explicit values keep stored numbers stable if members are reordered.
        /// </summary>
        Rule = 0,
        Flow = 1,
    }
}
