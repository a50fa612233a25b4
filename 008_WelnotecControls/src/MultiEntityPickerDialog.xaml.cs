/*
 * Wraps the `picker` control in a child window, opened either with a ready model or with entity
 * type descriptions turned into one. The caller reads GetPickedEntityIds after OK sets
 * DialogResult to true.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Data.ORMapper;

namespace Welnotec.Controls
{
    public partial class MultiEntityPickerDialog : NorbeTix.UI.Controls.SilverChildWindow, NorbeTix.UI.Controls.IPersistPopupSize
    {
        public MultiEntityPickerDialog(EntityTypeInfo[] types, string[] filters, EntityPickerSettings customSettings, string[] pickedEntityIds, bool respectDefaultSettings = true)
            : this(
                BuildModel(types, filters, customSettings, respectDefaultSettings),
                pickedEntityIds)
        {
        }

        private static BaseEntityPickerModel BuildModel(EntityTypeInfo[] types, string[] filters, EntityPickerSettings customSettings, bool respectDefaultSettings)
        {
            // When respectDefaultSettings is false, customSettings is used exactly as given, with
            // no defaults merged in.
            var settings = respectDefaultSettings ? EntityPickerSettingsRegistry.MergeWithDefault(types, customSettings) : customSettings;

            return
                types.All(et => et.EntityTypeName == typeof (Folder).FullName) ?
                new FolderPickerModel(types, filters, settings) 
                : new BaseEntityPickerModel(types, filters, settings);
        }

        public MultiEntityPickerDialog(BaseEntityPickerModel model, string[] pickedEntityIds = null)
        {
            this.InitializeComponent();
            this.picker.Initialize(model, pickedEntityIds);
            // Set after the picker is initialized, as the size the window uses when no other size
            // applies.
            DefaultWindowSize = new Size(600, 600);
        }

        public string[] GetPickedEntityIds()
        {
            return this.picker.Entities.Select(e => e.Id).ToArray();
        }

        public string WindowId
        {
            get
            {
                // Returns the name of EntityPickerDialog, not of this class, so both dialogs
                // report the same window id.
                return typeof (EntityPickerDialog).Name;
            }
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
