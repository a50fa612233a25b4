/*
 * Opens a resizable window holding a ContactEditor for one entity ID, and closes it when the
 * editor's close button is clicked. Execute builds the editor and the window and keeps both in
 * fields, which the close handler reads.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Host.Actions.Handlers
{
    public class EditContactActionHandler : BaseActionHandler
    {
        /// <summary>
        /// Each Execute replaces these fields, so the close handler acts on the window from the
        /// latest call.
        /// </summary>
        private SilverWindow window;
        private ContactEditor contactEditor;

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            contactEditor = new ContactEditor(entityID);
            contactEditor.Width = 500;
            contactEditor.Height = 550;
            contactEditor.ShowCloseButton = true;
            contactEditor.OnCloseClicked += contactEditor_OnCloseClicked;

            // One row and one column let the 500 by 550 editor sit in a grid that stretches with
            // the window.
            Grid WindowContent = new Grid()
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            {
                WindowContent.ColumnDefinitions.Add(new ColumnDefinition());
                WindowContent.RowDefinitions.Add(new RowDefinition());

                Grid.SetRow(contactEditor, 0);
                Grid.SetColumn(contactEditor, 0);
                WindowContent.Children.Add(contactEditor);
            }

            this.window = new SilverWindow(WindowContent);
            {
                this.window.Title = "Edit Contact Info";
                this.window.CanResize = true;
            }

            window.Show();
        }

        void contactEditor_OnCloseClicked(object sender, RoutedEventArgs e)
        {
            // The IsShown check avoids closing a window that is already closed.
            if (window.IsShown)
                window.Close();
        }
    }
}
