/*
 * Wraps an element picker for choosing an existing element and previews the current choice.
 * Selecting an item stores its entity id as RegistrationId, fetches the designer item on a
 * background thread and shows it on the UI thread. An empty selection or a started or cancelled
 * search hides the preview. Initialize builds the picker model and hooks the picker's events, so
 * it must run before use.
 */
namespace Welnotec.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using NorbeTix.UI.Core;
    using NorbeTix.UI;
    using DecisionsFramework.Data.ORMapper;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.SL;
    using NorbeTix.UI.Controls;

    public partial class PickExistingElementControl : UserControl
    {
        /// <summary>
        /// Set when an item with entity header data is selected and cleared to null on an empty
        /// selection; CreateOrPickElementDialog reads it through RegistrationId.
        /// </summary>
        private String registrationId;

        public PickExistingElementControl()
        {
            this.InitializeComponent();

            this.Loaded += (sender, e) => this.Focus();
        }

        public void Initialize( string currentFolderId, ElementType[] elementTypes, string subElementType = null)
        {
            this.picker.Initialize(new ElementRegistrationPickerModel(currentFolderId, elementTypes, subElementType));
            this.picker.SelectionChanged += this.OnElementSelected;
            this.picker.SearchCanceledAction += this.ClearPreview;
            this.picker.SearchStartedAction += this.ClearPreview;
        }

        private void OnElementSelected(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly added item counts. A change that only removes items, or an item
            // that is not an EntityPickerItem, gives null.
            EntityPickerItem selectedItem =  (e.AddedItems.Count > 0 ) ? e.AddedItems[0] as EntityPickerItem : null;
            if (selectedItem == null)
            {
                this.registrationId = null;
                this.ClearPreview();
                return;
            }

            EntityHeaderData entityHeader = selectedItem.Data as EntityHeaderData;
            // If the data is not EntityHeaderData, the previous registrationId and preview are
            // left unchanged.
            if (entityHeader != null)
            {
                // The id is stored at once, before the preview fetch returns, so RegistrationId
                // can be used immediately.
                this.registrationId = entityHeader.Id;
                SilverDispatcher.StartSafeThread(() =>
                {
                    DesignerFolderItem item = SilverServices.ConfigSerivce.GetDesignerItem(SilverServices.Context, entityHeader.Id);
                                            
                    SilverDispatcher.SafeSend( () => this.PreviewItem(item));
                });
            }
        }
        public String RegistrationId { get { return this.registrationId; } }

        private void ClearPreview()
        {
            this.PreviewItem(null);
        }

        private void PreviewItem( DesignerFolderItem item )
        {
            // The old view is dropped before the data context changes. A new DesignerElementView
            // is made for each item shown, and it picks up the item through the DataContext set
            // here.
            this.preview.Content = null;
            this.preview.DataContext = item;
            if (item != null)
            {
                previewPanel.Visibility = Visibility.Visible;
                this.preview.Content = new NorbeTix.UI.Controls.DesignerElementView();
            }
            else
            {
                previewPanel.Visibility = Visibility.Collapsed;
            }
        }
        internal void AddPickedEntityToRecent()
        {
            picker.AddPickedEntityToRecent();
        }
    }
}
