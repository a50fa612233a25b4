namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// Whether a component follows the validation settings of its form or its own.
	/// </summary>
	public enum ControlValidationSetting
	{
		UseFormSetting,
		UseControlSetting
	}
}
