using System;

namespace Welnotec.Designers.Forms
{
    /// <summary>
    /// Gives an enum member the text shown for it (e.g. "Vertical Stack" for VerticalStack).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TransformToStringAttribute : Attribute
    {
        public TransformToStringAttribute(string value)
        {
            this.Value = value;
        }

        public string Value { get; private set; }
    }
}
