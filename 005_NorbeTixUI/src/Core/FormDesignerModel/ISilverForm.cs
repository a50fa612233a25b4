using DecisionsFramework.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
  /// <summary>
  /// Represents a form that can call OutcomeNameChanged
  /// </summary>
  public interface ISilverForm
  {
    /// <summary>
    /// Gets the names of the form's outbound scenarios.
    /// </summary>
	string[] OutboundScenarioNames
	{
		get;
	}

	/// <summary>
	/// Input data declared on the form itself.
	/// </summary>
	FormInputDataDescription[] CustomInputData
	{
		get;
	}

	/// <summary>
	/// Data flows defined within the form.
	/// </summary>
	Forms.FormDataFlow[] DataFlows
	{
		get;
	}

	/// <summary>
	/// The input data descriptions of the form.
	/// </summary>
	DataDescription[] InputData
        {
            get;
        }

	/// <summary>
	/// The output data of each outcome scenario.
	/// </summary>
	OutcomeScenarioData[] OutputData
	{
		get;
	}

    /// <summary>
    /// Notifies the form that an outcome name has changed.
    /// </summary>
    /// <param name="oldName"></param>
    /// <param name="newName"></param>
    void OutcomeNameChanged(string oldName, string newName);
  }
}
