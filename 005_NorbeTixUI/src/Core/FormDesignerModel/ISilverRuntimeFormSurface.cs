using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Flow.Service.Execution;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// The runtime side of a form surface: selecting outcomes, closing and reading data.
	/// </summary>
	public interface ISilverRuntimeFormSurface
	{
		/// <summary>
		/// Selects an outcome. Validation runs unless runValidation is false.
		/// </summary>
		void SelectPath(string outcomePath, bool runValidation = true);

		/// <summary>
		/// Closes the form with the given dialog result. Null means no outcome.
		/// </summary>
		void Close(bool? dialogReslt);

		/// <summary>
		/// Runs the flow with the given id.
		/// </summary>
		void Run(string flowId);

		/// <summary>
		/// True when the form is running as part of a flow. FlowTrackingId identifies that flow
		/// run.
		/// </summary>
		bool IsRunningFromFlow
		{
			get;
		}

		string FlowTrackingId
		{
			get;
		}

		/// <summary>
		/// The instruction the form is currently running.
		/// </summary>
		BaseFormInSessionInstruction CurrentInstruction
		{
			get;
		}

		/// <summary>
		/// Gets called when a components provided value changes
		/// </summary>
		/// <param name="component"></param>
		void ProvidedValueChanged(ISilverFormComponent component);

		/// <summary>
		/// Gets the data from the form (under the given paths if specified, or all data if no paths are supplied)
		/// </summary>
		/// <param name="paths"></param>
		/// <returns></returns>
		Dictionary<string, object> GetCurrentData(params string[] paths);

		/// <summary>
		/// Gets the current input data for the specified data name
		/// </summary>
		/// <param name="dataName"></param>
		/// <returns></returns>
		Object GetCurrentInputData(string dataName);

		/// <summary>
		/// Raises the the specified events
		/// </summary>
		/// <param name="component"></param>
		/// <param name="events"></param>
		void RaiseEvents(ISilverFormComponent component, params SilverFormEvent[] events);
	}
}
