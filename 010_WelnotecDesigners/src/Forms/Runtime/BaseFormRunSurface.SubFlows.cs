using System;
using System.Linq;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Runtime
{
    public abstract partial class BaseFormRunSurface
    {
        /// <summary>
        /// Gathers the form's current data on a background thread and hands the given inputs, as
        /// data pairs named like the inputs, to the callback on the UI thread (a sub flow started
        /// from a form control opens its window there).
        /// </summary>
        public void GetInputData(FormCustomRuleInput[] inputs, Action<DataPair[]> callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            SilverDispatcher.StartSafeThread(() =>
            {
                var formData = this.GetFormData(this.producers.ToArray(), true, true);
                SilverDispatcher.Send(callback, BaseFormRuleHandler.GetInputData(formData, inputs ?? new FormCustomRuleInput[0]));
            });
        }

        /// <summary>
        /// Writes a finished sub flow's outputs into the form fields they are mapped to, like the
        /// results of the form's data flows.
        /// </summary>
        public void ProcessSubFlowData(FormDataFlowOutput[] outputs, DataPair[] resultData)
        {
            var values = (outputs ?? new FormDataFlowOutput[0])
                .Where(o => o != null && !o.Ignore && !string.IsNullOrWhiteSpace(o.FormDataName))
                .Select(o =>
                {
                    var data = (resultData ?? new DataPair[0]).FirstOrDefault(dp => dp != null && string.Equals(dp.Name, o.OutputName, StringComparison.OrdinalIgnoreCase));
                    return new Tuple<string, object>(o.FormDataName, data == null ? null : data.OutputValue);
                })
                .ToArray();
            this.UpdateDataFlowsData(values);
        }
    }
}
