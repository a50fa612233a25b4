// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): attribute that shows a nullable boolean of a page part with three labels.
using System;

namespace DecisionsFramework.Design.Properties
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public partial class SilverPartPropertyEditorAttribute : Attribute
    {
        public SilverPartPropertyEditorAttribute(string nullText, string trueText, string falseText)
        {
            NullText = nullText;
            TrueText = trueText;
            FalseText = falseText;
        }

        public string NullText { get; set; }
        public string TrueText { get; set; }
        public string FalseText { get; set; }
    }
}
