namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// A form element or layout that expect submissions can add "Submit" output for ScreenActivity to get simply.
    /// </summary>
    public interface ICanAddDefaultOutcome
    {
        /// <summary>
        /// outcomeName is the name of the outcome to add, for example "Submit".
        /// </summary>
        void AddOutcome (string outcomeName);
    }
}
