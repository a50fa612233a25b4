namespace Welnotec.Editors.Pickers
{
    /// <summary>
    /// Immutable pair of a display label and its selected payload.
    /// </summary>
    public sealed class PickerItem
    {
        public string Label { get; private set; }
        public object Data { get; private set; }

        public PickerItem(string label, object data)
        {
            this.Label = label;
            this.Data = data;
        }

        /// <summary>The label (what a list template bound to the item itself shows).</summary>
        public override string ToString()
        {
            return this.Label;
        }
    }
}
