/*
 * Rich text display whose StaticInput is always set true at construction and hidden from the
 * property editor.
 */
using DecisionsFramework.Design.ConfigurationStorage.Attributes;

namespace Welnotec.Components
{
    public

    class SilverRichLabel
    : SilverRichTextDisplay
    {
        [WritableValue]
        [DecisionsFramework.Design.Properties.PropertyHidden]
        public override bool StaticInput 
        { get; set; }

        public SilverRichLabel()
            : base()
        {
            StaticInput = true;
        }
    }
}
