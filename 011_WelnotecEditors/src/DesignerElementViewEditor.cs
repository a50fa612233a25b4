/*
 * Shows a property's DesignerFolderItem value as a disabled, read-only DesignerElementView, which
 * is rebuilt on every read.
 */
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Editors
{
    public class DesignerElementViewEditor : LabeledEditorBase
    {
        private readonly ContentControl contentControl;

        public DesignerElementViewEditor()
        {
            contentControl = new ContentControl { IsEnabled = false };
            this.Content = contentControl;
        }

        public override void ReadValue()
        {
            base.ReadValue();
            var item = this.GetValue<DesignerFolderItem>();
            ShowDesignerElement(item);
        }

        private void ShowDesignerElement(DesignerFolderItem item)
        {
            // Clearing the content and creating a fresh view each time means no earlier view stays
            // bound. A null item still gets a view, with a null data context.
            contentControl.Content = null;
            contentControl.DataContext = item;
            contentControl.Content = new DesignerElementView();
        }
    }
}
