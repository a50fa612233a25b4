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
    }
}
