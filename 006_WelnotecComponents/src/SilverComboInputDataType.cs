/*
 * Names where input data comes from; FormControl is 0, TypedInText 2; Descriptions hold display
 * text.
 */
using System.ComponentModel;

namespace Welnotec.Components
{
    public enum SilverComboInputDataType
    {
        [Description("From Form Control")]
        FormControl,
        [Description("Expose as Form Input")]
        FormInput,
        [Description("Typed Text")]
        TypedInText
    }
}
