/*
 * Runs a form data flow. InternalRun maps the flow's inputs from the raw form data and sends them,
 * with the tracking id, to FormServiceClient.RunComplexRuleOrFlow. After a successful run, GetData
 * maps the returned pairs back onto form data names using the flow's output definitions.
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
	internal sealed class DataFlowHandler : BaseFormRuleHandler
	{
		#region Globals

		private FormDataFlow flow;

		#endregion

		#region Constructor

		public DataFlowHandler(FormDataFlow flow)
		{
			if (flow == null)
				throw new ArgumentNullException("flow");

			this.flow = flow;
		}

		#endregion

		#region Protected Methods

		public override FormCustomRuleInput[] Inputs
		{
			get { return this.flow.FlowInputs; }
		}

		protected override DataPair[] InternalRun(
			IDictionary<string, object> rawData,
			string flowTrackingId)
		{
			var inputData = BaseFormRuleHandler.GetInputData(
				rawData,
				this.flow.FlowInputs);

			var client = new FormServiceClient();
			var result = client.RunComplexRuleOrFlow(
				SilverServices.Context, flowTrackingId, this.flow.FlowId, inputData);

			return result;
		}

		#endregion

		#region Internal Methods

		internal Tuple<string, object>[] GetData()
		{
			// Before a successful run, or after a failed one, an empty array is returned.
			if (this.State != FormRuleHandlerState.Completed)
				return new Tuple<string, object>[0];

			var values = new List<Tuple<string, object>>();

			var outputs = this.flow.FlowOutputs ?? new FormDataFlowOutput[0];
			foreach (var output in outputs)
			{
				// Ignored outputs and outputs without a form data name are skipped; the rest match
				// results by name ignoring case, so output Total matches a result named TOTAL, and
				// an unmatched output gets null.
				if (output == null || output.Ignore || string.IsNullOrWhiteSpace(output.FormDataName))
					continue;

				var data = (this.result ?? new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair[0])
					.FirstOrDefault(dp => dp != null && string.Equals(dp.Name, output.OutputName, StringComparison.OrdinalIgnoreCase));
		
				object value = data == null ? null : data.OutputValue;
				values.Add(new Tuple<string, object>(output.FormDataName, value));
			}

			return values.ToArray();
		}

		#endregion
	}
}
