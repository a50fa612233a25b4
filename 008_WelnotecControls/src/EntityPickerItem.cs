using System;

namespace Welnotec.Controls
{
	/// <summary>
	/// This is the class representing the picked item - for full and generic pickers it will contain the 
	/// EntityHeaderData object - for Type/Folder pickers it will contain FolderForTree - you have to cast it to 
	/// an appropriate type.
	/// </summary>
	public sealed class EntityPickerItem
	{
        public string Label { get; private set; }
        public object Data { get; private set; }

		public EntityPickerItem(string label, object data)
		{
			this.Label = label;
			// Both values are set only here, so the item does not change after construction.
			this.Data = data;
		}
	}
}
