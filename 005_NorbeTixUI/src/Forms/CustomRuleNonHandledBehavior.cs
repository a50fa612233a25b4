using System.ComponentModel;

namespace NorbeTix.UI.Forms
{
	/// <summary>
	/// Behavior of form validation when rule is not handled in form designer
	/// </summary>
	public enum CustomRuleNonHandledBehavior
	{
		/// <summary>
		/// Applies when the form designer does not handle a rule. Ignore treats the rule as passed.
		/// </summary>
		[Description("Ignore (treat as if rule passed)")]
    Ignore,
		[Description("Validation Warn")]
    ValidationWarn,
		[Description("Validation Error")]
    ValidationError
  }
}
