namespace Welnotec.Components
{
    /// <summary>
    /// The kind of form-wide validation issues a SilverFormValidationIssues block shows. All is 0, the
    /// value of a block that was never set.
    /// </summary>
    public enum ValidationIssueType
    {
        All,
        Errors,
        Warnings
    }
}
