namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// A form component that validation issues about its data names lead back to.
	/// </summary>
	public interface ISilverFormDataValidationLink
	{
		/// <summary>
		/// The data names this component stands for.
		/// </summary>
		string[] GetDataNames();
	}
}
