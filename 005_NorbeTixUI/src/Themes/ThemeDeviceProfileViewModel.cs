/*
 * Holds a theme device profile's settings as attributed properties for a property editor, grouped
 * under portal defaults and general defaults. The constructor and GetThemeDeviceProfile copy
 * values in each direction by reflection, matching public properties by name. A property is copied
 * only when both types declare one with that name.
 */
using DecisionsFramework.Data.DataTypes;
using System;
using DecisionsFramework.Design.Properties;
using System.Reflection;
using DecisionsFramework.ServiceLayer.Services.Theme;
using DecisionsFramework.Design.Properties.Attributes;

namespace NorbeTix.UI.Themes
{
	public class ThemeDeviceProfileViewModel
	{
		/// <summary>
		/// Copying relies on these property names matching those on ThemeDeviceProfile. If a
		/// property is renamed on either side, it stops being copied and no error is raised.
		/// </summary>
		[PropertyClassification(0, "Portal Size", new string[] { "Portal Defaults" })]
		public UISize PortalSize { get; set; }
		[PropertyClassification(1, "Use Default for Portal Size", new string[] { "Portal Defaults" })]
		[BooleanEditor]
		public bool UsePortalSizeDefault { get; set; }
		[BooleanEditor]
		[PropertyClassification(2, "Show Folder Tree At Startup", new string[] { "Portal Defaults" })]
		public bool ShowFolderTreeAtStartup { get; set; }
		[PropertyClassification(3, "Use Default for Show Folder Tree At Startup", new string[] { "Portal Defaults" })]
		public bool UseShowFolderTreeAtStartupDefault { get; set; }

		[EditableDropDownEditor(new string[] { "FullTopBar", "CompactTopBar" })]
		[PropertyClassification(3, "TopBar View", new string[] { "Defaults" })]
		public String TopBarView { get; set; }
		[StringEditor]
		[PropertyClassification(4, "Header View", new string[] { "Defaults" })]
		public string HeaderView { get; set; }
	    [PropertyClassification(5, "Tree View", new string[] { "Defaults" })]
		[StringEditor]
		public string TreeView { get; set; }
		[NumericEditor]
		[PropertyClassification(6, "Menu Size", new string[] { "Defaults" })]
		public double MenuSize { get; set; }
		[PropertyClassification(7, "Use Default for Menu Size", new string[] { "Defaults" })]
		[BooleanEditor]
		public bool UseMenuSizeDefault { get; set; }
		[BooleanEditor]
		[PropertyClassification(8, "Show Menu On Hover", new string[] { "Defaults" })]
		public bool ShowMenuOnHover { get; set; }
		[PropertyClassification(9, "Use Default for Show Menu on Hover", new string[] { "Defaults" })]
		[BooleanEditor]
		public bool UseShowMenuOnHoverDefault { get; set; }
		[EnumEditor]
		[PropertyClassification(10, "Show Folder By Default", new string[] { "Defaults" })]
		public ThemeDefaultAction ShowFolderByDefault { get; set; }
		[BooleanEditor]
		[PropertyClassification(11, "Use Default for Show Folder By Default", new string[] { "Defaults" })]
		public bool UseShowFolderByDefaultDefault { get; set; }   
		public ThemeDeviceProfileViewModel (ThemeDeviceProfile deviceProfile)
		{
			// For each public property of the profile, the view model's property with the same
			// name is looked up. Names the view model lacks are skipped. If matched types differ,
			// SetValue throws. A null deviceProfile makes GetValue throw.
			foreach (PropertyInfo deviceProfilePropertyInfo in typeof (ThemeDeviceProfile).GetProperties ())
			{
				PropertyInfo viewModelPropertyInfo = typeof (ThemeDeviceProfileViewModel).GetProperty (deviceProfilePropertyInfo.Name);
				if (viewModelPropertyInfo != null)
				{
					// Each value is assigned as is. For example, the profile's PortalSize becomes
					// this object's PortalSize.
					viewModelPropertyInfo.SetValue (this, deviceProfilePropertyInfo.GetValue (deviceProfile, null), null);
				}
			}
		}
		public ThemeDeviceProfile GetThemeDeviceProfile ()
		{
			// Profile properties with no counterpart here keep whatever a new ThemeDeviceProfile
			// starts with.
			ThemeDeviceProfile deviceProfile = new ThemeDeviceProfile ();
			foreach (PropertyInfo viewModelPropertyInfo in typeof (ThemeDeviceProfileViewModel).GetProperties ())
			{
				// This runs the reverse of the constructor. It walks the view model's properties
				// and skips any name the profile does not declare.
				PropertyInfo deviceProfilePropertyInfo = typeof (ThemeDeviceProfile).GetProperty (viewModelPropertyInfo.Name);
				if (deviceProfilePropertyInfo != null)
				{
					deviceProfilePropertyInfo.SetValue (deviceProfile, viewModelPropertyInfo.GetValue (this, null), null);
				}
			}
			return deviceProfile;
		}
	}
}
