namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// A form component whose value the flow reaches under a data name.
	/// </summary>
	public interface ISilverFormDataName
	{
		string DataName { get; }
	}
}
