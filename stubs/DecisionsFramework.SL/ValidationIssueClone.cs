// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a copy of a validation issue,
// so one issue shown on several form controls can carry each control as its source.
namespace DecisionsFramework
{
    public partial class ValidationIssue
    {
        public ValidationIssue Clone()
        {
            return (ValidationIssue)MemberwiseClone();
        }
    }
}
