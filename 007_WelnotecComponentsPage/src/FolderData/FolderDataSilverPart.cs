/*
 * Binds a page part to one named data element of the current folder. GetDataValue reads it through
 * FolderDataHelper, and SetDataValue saves a new value on a started thread. ShowContextMenu lists
 * the folder's existing pair names, and picking one sets DataName and notifies the designer
 * service. The dependency properties hold the element name plus the CanBeDeleted and IsReadOnly
 * flags set from the designer.
 */
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System.Collections.Generic;
using System.Windows.Controls;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using DecisionsFramework.Data;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Maps;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.SL;

namespace Welnotec.Components.Page.FolderData
{
    public class FolderDataSilverPart : SilverPart
    {

        public static readonly DependencyProperty DataNameProperty =
            DependencyProperty.Register("DataName", typeof(string), typeof(FolderDataSilverPart), new PropertyMetadata(null));

        [PropertyClassification(0, "Data Name", "Data Settings")]
        [WritableValue]
        public string DataName
        {
            get { return (string)GetValue(DataNameProperty); }
            set { SetValue(DataNameProperty, value); }
        }

        public static readonly DependencyProperty CanBeDeletedProperty =
            DependencyProperty.Register("CanBeDeleted", typeof(bool), typeof(FolderDataSilverPart), new PropertyMetadata(false));

        [PropertyClassification(1, "Can Be Deleted", "Data Settings")]
        [WritableValue]
        public bool CanBeDeleted
        {
            get { return (bool)GetValue(CanBeDeletedProperty); }
            set { SetValue(CanBeDeletedProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(FolderDataSilverPart), new PropertyMetadata(false));

        [WritableValue]
        [PropertyClassification(2, "Read Only", "Data Settings")]
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public object GetDataValue()
        {
            // With no DataName set, or no element of that name in the folder, the result is null.
            if (!string.IsNullOrEmpty(this.DataName))
            {
                DataPair dataElement = FolderDataHelper.GetDataElement(this.Context.FolderId, this.DataName);
                if (dataElement != null)
                    return dataElement.OutputValue;
            }

            return null;
        }

        public void SetDataValue(object value)
        {
            // When CanBeDeleted is false a null value is refused with a message. This check runs
            // before the DataName check, so it applies even when no name is set.
            if(this.CanBeDeleted == false && value == null)
            {
                MessageDialog.Show(string.Format("{0} cannot be empty", DataName));
                return;
            }

            // Without a DataName nothing is saved and no message is shown.
            if (!string.IsNullOrEmpty(this.DataName))
            {
                DataPair pair = new DataPair()
                {
                    Name = DataName,
                    OutputValue = value,
                };
                // The save runs on a started thread, so this method returns before the value is
                // stored.
                SilverDispatcher.StartThread(FolderDataHelper.SaveDataElement, Context.FolderId, pair);
            }
        }

        public void ShowContextMenu(UIElement control)
        {
            List<ContextMenuItem> items = new List<ContextMenuItem>();

            IEnumerable<string> names = FolderDataHelper.GetAllPairNames(Context.FolderId);

            foreach (string name in names)
            {
                items.Add(new ContextMenuItem(name, OnDataPairNameSelected));
            }

            // A placeholder item without a handler is added when the folder has no pair names, so
            // the menu never opens empty.
            if (items.Count == 0)
                items.Add(new ContextMenuItem("No DataName present"));

            ContextMenuView cmenu = new ContextMenuView(items);
            cmenu.AutoCloseMenu = true;
            cmenu.AutoHideMenu = true;

            cmenu.ShowAtRight(control);

        }

        public void OnDataPairNameSelected(ContextMenuItem item)
        {
            // The chosen item's label becomes the bound name, and the designer service is told the
            // surface was updated at runtime.
            this.DataName = item.Label;

            LocalServicesHelper.DesignerService.SurfaceUpdatedAtRuntime(this);
        }
    }
}
