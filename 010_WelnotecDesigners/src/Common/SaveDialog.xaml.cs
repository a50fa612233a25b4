/*
 * Save confirmation dialog with an optional message, a comment box and a list of similar elements.
 * It exposes the chosen button as MessageDialogResult alongside DialogResult. Clicking an entry in
 * the duplicates list fetches that element's actions and shows them in a context menu beside the
 * entry.
 */
using DecisionsFramework;
using DecisionsFramework.Design;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnotec.Designers.Common
{
    public partial class SaveDialog : SilverChildWindow
    {
        public SaveDialog(string message, bool canCancel)
        {
            InitializeComponent();

            this.DefaultWindowSize = new Size(400, 200);
            this.CanResize = true;

            // The message text and its visibility are set only when the message has non-blank
            // text.
            if (!string.IsNullOrWhiteSpace(message))
            {
                msg.Text = message;
                msg.Visibility = System.Windows.Visibility.Visible;
            }

            // Without cancel, the No button is hidden and the two remaining buttons are relabelled
            // OK and Cancel. Their handlers still return MessageDialogButton.Yes and Cancel.
            if (!canCancel)
            {
                btnNo.Visibility = System.Windows.Visibility.Collapsed;

                TranslationHelper.SetTranslationKey(btnYes, "OK");
                TranslationHelper.SetTranslationKey(btnCancel, "Cancel");
            }

            // Set to zero here; only the three button handlers change it.
            MessageDialogResult = 0;

            ThemeManager.SetStyleKey( lstDuplicates, "ReportViewerTextOutputListBox" );

            // Focus goes to the comment box once the window has loaded, not in the constructor.
            Loaded += delegate { txtComment.Focus(); };
        }

        private void OnYesButtonClick(object sender, RoutedEventArgs e)
        {
            DesignerSettings settings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;

            if (settings.RequireCommentOnSave)
            {
                // A comment of only whitespace counts as missing, and the dialog stays open after
                // the warning.
                if (string.IsNullOrWhiteSpace(txtComment.PlainText))
                {
                    MessageDialog.Warn("You must enter a comment.");
                    return;
                }
            }

            MessageDialogResult = MessageDialogButton.Yes;
            DialogResult = true;
        }

        private void OnNoButtonClick(object sender, RoutedEventArgs e)
        {
            MessageDialogResult = MessageDialogButton.No;
            DialogResult = false;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            MessageDialogResult = MessageDialogButton.Cancel;
            DialogResult = false;
        }

        public string SimilarProjectsLabel
        {
            get
            {
                return TranslationHelper.GetTranslationKey(labDuplicates);
            }
            set
            {
                TranslationHelper.SetTranslationKey(labDuplicates, value);
            }
        }

        public string SpecifiedComment
        {
            get
            {
                return txtComment.GetPortableText();
            }
        }

        public MessageDialogButton MessageDialogResult { get; private set; }

        public DuplicateElement[] Duplicates
        {
            get
            {
                return (DuplicateElement[])lstDuplicates.ItemsSource;
            }
            set
            {
                // A null list is stored as an empty array, so the getter's cast sees an array. The
                // list and its label are hidden when there are no entries.
                lstDuplicates.ItemsSource = value ?? new DuplicateElement[0];
                lstDuplicates.Visibility = lstDuplicates.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                labDuplicates.Visibility = lstDuplicates.Visibility;
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks on a TextBlock whose DataContext is a DuplicateElement are handled.
            TextBlock source = e.OriginalSource as TextBlock;
            DuplicateElement entity;

            if (source == null)
                return;

            entity = source.DataContext as DuplicateElement;
            if ( entity == null )
                return;

            // The action lookup runs through SilverDispatcher.StartSafeThread with the element's
            // ComponentRegistrationId. Its result goes through SilverDispatcher.SafeSend to
            // ShowActionsMenu, together with the clicked TextBlock.
            SilverDispatcher.StartSafeThread<string>(
                delegate (string entityId)
                {
                    ActionHeader[] actions = SilverServices.CommonActionService
                        .GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof(ElementRegistration).FullName, entityId);

                    SilverDispatcher.SafeSend<ActionHeader[] ,TextBlock ,string>(ShowActionsMenu, actions, source, entityId);
                },
                entity.ComponentRegistrationId);
        }

        private void ShowActionsMenu(ActionHeader[] actions, UIElement target, string entityId)
        {
            // Builds menu items for the ElementRegistration entity and opens a self-closing,
            // self-hiding menu, stuck to the clicked text at offset (-15, 15).
            ContextMenuItem[] items = ContextMenuItemsBuilder.BuildActions(actions, typeof(ElementRegistration).FullName, entityId, null);

            ContextMenuView menu = new ContextMenuView(items)
            {
                StickTo = GlobalRelativePoint.Create(target, -15, 15),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                AutoCloseMenu = true,
                AutoHideMenu = true
            };

            menu.Show();

        }

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
