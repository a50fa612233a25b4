using System.ComponentModel;

namespace NorbeTix.UI.Forms
{
	/// <summary>
	/// Represents the form custom rule input types
	/// </summary>
	public enum FormCustomRuleInputType
	{
		/// <summary>
		/// Whether a custom rule takes its input from the input data or from the form.
		/// </summary>
		[Description("Input Data")]
		InputData,
		Form
	}
}
