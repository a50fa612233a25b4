/*
 * Declares a control that names a sub data flow and carries its input and output mappings.
 */
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Flows.Executioner
{
    public interface ISubDataFlowControl
    {
        string FlowId { get; set; }
        FormCustomRuleInput[] FlowInputs { get; set; }
        FormDataFlowOutput[] FlowOutputs { get; set; }
    }
}
