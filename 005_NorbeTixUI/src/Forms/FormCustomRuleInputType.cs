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
		Form,
		/// <summary>
		/// The name of the postback button that submitted the form (the last one pressed).
		/// </summary>
		PostBack,
		/// <summary>
		/// The names of every postback button pressed.
		/// </summary>
		PostBackCollection,
		// The names the form runtime gives the same kinds: a form control's data (FormDataName)
		// and the form's input data (FormInputName), which the designer declares as the form's
		// inputs (POSTBACK: the data posted to the form).
		FormData = Form,
		FormField = InputData,
		POSTBACK = InputData
	}
}
