/*
 * Shows a button that opens the chat attached to the page's folder in a window. On a background
 * thread, the click handler searches the folder for an entity with chat data and creates a direct
 * chat for the folder when none comes back. It then opens the resulting id through the navigation
 * service via SilverDispatcher.Send. Outside preview and runtime the layout ignores clicks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Services.Chat;

namespace Welnotec.Components.Page.FolderData
{
    public partial class OpenChatPart : SilverPart
    {
        public OpenChatPart()
        {
            InitializeComponent();
            ComponentName = "Open Chat";
            this.Title = this.ComponentName;
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context) {
            base.InitializePart(context);

            // Preview and runtime leave the button clickable. Every other state
            // turns off hit-testing, so clicks do nothing there.
            switch (this.EnvironmentState) {
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Preview:
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Runtime: {
                        break;
                    }
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Design:
                default: {
                        LayoutRoot.IsHitTestVisible = false;
                        break;
                    }
            }
        }

        private void btnOpenChat_Click(object sender, RoutedEventArgs e) {
            // Describes folders that carry a ChatData extension, the only type passed to the
            // search below.
            EntityTypeInfo typeInfo = new EntityTypeInfo() {
                EntityTypeName = typeof(Folder).FullName,
                ExtensionTypeName = typeof(ChatData).FullName,
            };

            SilverDispatcher.StartThread(() => {
                EntitySearchReturn entities = NorbeTix.UI.SilverServices.FolderService.GetEntitiesForFolder(this.Context.UserContext, this.Context.FolderId, new[] { typeInfo }, 1);
                string chatFolderID = string.Empty;
                // Only the first identifier is used. A null result, a null identifier array or an
                // empty array all fall through to creating a chat.
                if (entities != null && entities.EntityIdentifiers != null && entities.EntityIdentifiers.Length > 0) {
                    chatFolderID = entities.EntityIdentifiers[0].Id;
                } else {
                    // The new chat is tied to the page folder, and its returned id is opened just
                    // like a found one.
                    chatFolderID = NorbeTix.UI.SilverServices.ChatService.CreateChat(this.Context.UserContext, "Chat", ChatType.Direct, ChatClosingOptions.None, this.Context.FolderId, "30");
                }

                // Navigation goes through Send because the service calls above run on the thread
                // started by StartThread.
                SilverDispatcher.Send(() => {
                    LocalServicesHelper.NavigationService.OpenFolderInWindow(chatFolderID, false);
                });
            });
        }
    }
}
