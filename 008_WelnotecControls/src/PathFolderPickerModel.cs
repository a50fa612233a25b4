using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services;
using NorbeTix;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls;
using System.Windows.Automation;

namespace Welnotec.Controls
{
	/// <summary>
	/// Picking View Model
	/// </summary>
    public class PathFolderPickerModel : FolderPickerModel
    {
		/// <summary>
		/// Picker Constructor
		/// </summary>		
		public PathFolderPickerModel(EntityTypeInfo[] types, string[] filterNames, EntityPickerSettings settings)
			: base(types, filterNames, settings)
		{

		}

		/// <summary>
		/// When given a value, returns a friendly name
		/// </summary>
		/// <param name="value">The value to show the name for</param>
		/// <returns>The name for the value</returns>
		public override string GetLabelFromValue(object value)
		{
			// Null and empty strings both give an empty label, so an unset value never triggers a
			// server lookup.
			if (value == null) return string.Empty;
			if (value is string)
			{
				if( ((string)value) == string.Empty) return string.Empty;
				// A string value is the folder's full path (as picked), looked up by path, and the
				// label shown is that folder's full path.
				Folder folder = NorbeTix.UI.SilverServices.FolderService.GetFolderByPath(UserContext, (string)value);
				if (folder == null) return "[not found]";
				return folder.FullPath;
			}
			// Values that are not strings fall back to their own ToString.
			return value.ToString();
		}

		/// <summary>
		/// When given a picked item, returns the correct value
		/// </summary>
		public override object GetValueFromPickedItem(EntityPickerItem item)
		{
			// Only items carrying EntityHeaderData yield a value, and any other payload gives
			// null.
			EntityHeaderData ehd = item.Data as EntityHeaderData;
			if (ehd == null) return null;

			DecisionsFramework.ServiceLayer.Services.Folder.Folder folder = NorbeTix.UI.SilverServices.FolderService.GetByID(
				UserContext, ehd.Id);

			// The picked value is the folder's full path, not its id. A missing folder yields the
			// "[not found]" marker text rather than null.
			if (folder == null) return "[not found]";

			return folder.FullPath;
		}
	}
}
