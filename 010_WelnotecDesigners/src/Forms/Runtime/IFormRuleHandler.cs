using System.Collections.Generic;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Runtime
{
    /// <summary>
    /// Handle execution and outputs of rules.
    /// </summary>
    public interface IFormRuleHandler
    {
        /// <summary>
        /// Inputs the rule needs; the keys of rawData given to Run are expected to cover them.
        /// </summary>
        FormCustomRuleInput[] Inputs { get; }

        /// <summary>
        /// Read this after Run to see whether the outputs are ready.
        /// </summary>
        FormRuleHandlerState State { get; }

        /// <summary>
        /// flowTrackingId ties the rule run to the running flow.
        /// </summary>
        void Run(IDictionary<string, object> rawData, string flowTrackingId);
    }
}
