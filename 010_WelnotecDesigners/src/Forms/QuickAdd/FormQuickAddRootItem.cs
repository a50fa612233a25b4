/*
 * Top-level quick-add menu for the forms designer. The constructor picks a fixed list of entries
 * from the element type, and SubItems returns that list. Form and ModalForm get display items such
 * as label, image, current user and current time, and ModalForm puts a close button first. Every
 * other element type gets input controls. Each list ends with an "Other (All)" entry.
 */
namespace Welnotec.Designers.Forms.QuickAdd
{
    using NorbeTix.UI.Forms;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using Welnotec.Components;

    /// <summary>
    /// Implementation of a QuickAddItem for the Forms Designer
    /// </summary>
    public sealed class FormQuickAddRootItem : NorbeTix.UI.Forms.QuickAddSyncItemBase
    {
        public FormQuickAddRootItem(ElementType elementType)
            : base("")
        {
            this.items = null;

            // Form yields five entries.
            if (elementType == ElementType.Form)
            {
                items = new IFormQuickAddItem[]
                {
                    new FormQuickAddItem("Label", typeof(SilverLabel)),
                    new FormQuickAddItem("Image", typeof(SilverImage)),
                    new FormQuickAddItem("Current User", typeof(SilverCurrentUser)),
                    new FormQuickAddItem("Current Time", typeof(SilverCurrentTime)),
                    new PageQuickAddItem<PageToolBoxTreeItem>("Other (All)", null),
                };
            }
            else if (elementType == ElementType.ModalForm)
            {
                // ModalForm yields six entries: the Form list with Close Button placed first.
                items = new IFormQuickAddItem[]
                {
                    new FormQuickAddItem("Close Button", typeof(SilverCloseFormButton)),
                    new FormQuickAddItem("Label", typeof(SilverLabel)),
                    new FormQuickAddItem("Image", typeof(SilverImage)),
                    new FormQuickAddItem("Current User", typeof(SilverCurrentUser)),
                    new FormQuickAddItem("Current Time", typeof(SilverCurrentTime)),
                    new PageQuickAddItem<PageToolBoxTreeItem>("Other (All)", null),
                };
            }
            else
            {
                // Any element type other than Form and ModalForm lands here and yields nine
                // entries.
                items = new IFormQuickAddItem[]
                {
                    new FormQuickAddItem("Button", typeof(SilverButton)),
                    new FormQuickAddItem("Text Box", typeof(SilverMaskedTextBox)),
                    new FormQuickAddItem("Label", typeof(SilverLabel)),
                    new FormQuickAddItem("Check Box", typeof(SilverCheckBox)),
                    new FormQuickAddItem("Drop Down", typeof(SilverCombo)),
                    new FormQuickAddItem("File Download", typeof(SilverFileDownload)),
                    new FormQuickAddItem("File Upload", typeof(SilverFileUpload)),
                    new FormQuickAddItem("Date Picker", typeof(SilverDatePicker)),

                    new PageQuickAddItem<PageToolBoxTreeItem>("Other (All)", null),
                };
            }
        }

        /// <summary>
        /// Returns the same array, built in the constructor, on every read.
        /// </summary>
        public override IFormQuickAddItem[] SubItems => items;

        private IFormQuickAddItem[] items;
    }
}
