/*
 * Base for form rule handlers that run against a form's raw data and record the outcome. Run calls
 * the subclass's InternalRun, keeping its DataPair result and moving State to Completed. If
 * InternalRun throws, Run keeps the exception and moves State to Failed, and the exception is not
 * rethrown. GetInputData is the shared helper that maps each declared rule input to a named
 * DataPair taken from the raw data according to its input type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.Form;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Designers.Forms.Runtime
{
	public abstract class BaseFormRuleHandler : IFormRuleHandler
	{
		#region Fields

		/// <summary>
		/// Starts as Waiting and is changed only by Run.
		/// </summary>
		private FormRuleHandlerState state = FormRuleHandlerState.Waiting;
		protected DataPair[] result = null;
		protected Exception error = null;

		#endregion

		#region Protected Methods

		public abstract FormCustomRuleInput[] Inputs { get; }
		protected abstract DataPair[] InternalRun(IDictionary<string, object> rawData, string flowTrackingId);

		#endregion

		#region Static Methods

		/// <summary>
		/// Produces exactly one pair per input, in input order, each named by IName; inputs with
		/// nothing to read get a pair without a value.
		/// </summary>
		protected internal static DataPair[] GetInputData(
			IDictionary<string, object> rawData,
			FormCustomRuleInput[] inputs)
		{
			var inputData = new List<DataPair>();
			foreach (var input in inputs)
			{
				DataPair dataPair = null;

				// normal input data
				if (input.InputType == FormCustomRuleInputType.FormData)
				{
					if (!string.IsNullOrWhiteSpace(input.FormDataName) &&
						rawData.ContainsKey(input.FormDataName))
					{
						dataPair = new DataPair
						{
							Name = input.IName,
							OutputValue = rawData[input.FormDataName]
						};
					}
				}
				else if (input.InputType == FormCustomRuleInputType.FormField)
				{
					if (!string.IsNullOrWhiteSpace(input.FormInputName) &&
						rawData.ContainsKey(input.FormInputName))
					{
						dataPair = new DataPair
						{
							Name = input.IName,
							OutputValue = rawData[input.FormInputName]
						};
					}
				}
				else if (input.InputType == FormCustomRuleInputType.PostBack)
				{
					if (rawData.ContainsKey("___postbackButtons"))
					{
						// Postback inputs take the last button in the list, or an empty string
						// when the list is empty or the stored value is not a string array.
						var buttons = rawData["___postbackButtons"] as string[] ?? new string[0];
						dataPair = new DataPair
						{
							Name = input.IName,
							OutputValue = buttons == null || buttons.Length == 0 ? string.Empty : buttons[buttons.Length - 1]
						};
					}
				}
				else if (input.InputType == FormCustomRuleInputType.PostBackCollection)
				{
					if (rawData.ContainsKey("___postbackButtons"))
					{
						// Collection inputs receive the whole button array, which is empty when
						// the stored value is not a string array.
						var buttons = rawData["___postbackButtons"] as string[] ?? new string[0];
						dataPair = new DataPair
						{
							Name = input.IName,
							OutputValue = buttons ?? new string[0]
						};
					}
				}

				// provide an empty value for any missing data points on this form
				if (dataPair == null)
					dataPair = new DataPair {Name = input.IName};

				// add the data pair
				inputData.Add(dataPair);
			}

			return inputData.ToArray();
		}

		#endregion

		#region Public Methods

		public FormRuleHandlerState State { get { return this.state; } }

		/// <summary>
		/// Callers check State afterwards instead of catching exceptions; the error field keeps the
		/// failure.
		/// </summary>
		public void Run(IDictionary<string, object> rawData, string flowTrackingId)
		{
			try
			{
				this.result = this.InternalRun(rawData, flowTrackingId);
				this.state = FormRuleHandlerState.Completed;
			}
			catch (Exception ex)
			{
				this.error = ex;
				this.state = FormRuleHandlerState.Failed;
			}
		}

		#endregion
	}
}
