/*
 * Hosts a chat conversation on a page. The chat is chosen in the designer, then checked and loaded
 * on a background thread and bound to a ChatModel, which posts and receives messages. At preview
 * and runtime InitializePart starts loading; in design the layout just ignores input. UI changes
 * made from background work go through SilverDispatcher.Send. The model's new-message event makes
 * the message list scroll to the bottom after its next size change. Messages are sent by button or
 * by Enter without Shift, and canned messages from the chat service can be inserted into the
 * editor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DecisionsFramework;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Chat;

using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Forms;

using Welnotec.Components.Page.Models;
using Welnotec.Core.Helpers;


namespace Welnotec.Components.Page.Chat
{
    public partial class ChatPart : SilverPart, IElementLinkProvider
    {
        #region Fields
        /// <summary>
        /// Backing field for ChatId. When empty at load time, it is filled with the page's
        /// FolderId.
        /// </summary>
        private string chatId;

        /// <summary>
        /// Model that is bound to part.
        /// </summary>
        private ChatModel model;

        /// <summary>
        /// Context of current part.
        /// </summary>
        private PageContext pageContext;

        /// <summary>
        /// Canned messages available for the current user.
        /// </summary>
        private String[] messages = null;
        #endregion

        #region Properties
        #region Public
        /// <summary>
        /// The designer picker offers only chat entity folders, and the value is stored with the
        /// part and required before it is accepted.
        /// </summary>
        [FolderPickerEditor(
            "DecisionsFramework.ServiceLayer.Services.Chat.ChatData",
            null,
            "Chat",
            PickerFolderVisibility.OnlyEntity)]
        [PropertyClassification(new[] { "Chat" }, "Select Chat", 1)]
        [WritableValue]
        [RequiredProperty("Chat is not selected")]
        public string ChatId
        {
            get { return this.chatId; }
            set
            {
                this.chatId = value;
                this.OnPropertyChanged("ChatId");
                // IsChatSelected is raised too, because its result depends on the chat id just
                // set.
                this.OnPropertyChanged("IsChatSelected");
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Indicates whether the selected entity is a chat. Refreshes the value asynchronously and returns the current one.
        /// </summary>
        private bool IsChatSelected
        {
            // Starts a background folder lookup and returns the result of the previous lookup, not
            // this one. For example, the first read after choosing a non-chat folder still returns
            // true; a later read returns false once the first lookup has finished on the UI
            // thread.
            get
            {
                SilverInvoker.SafeExecuteAsync(() =>
                {
                    var folder = SilverServices.FolderService.GetByID(SilverServices.Context, this.ChatId);
                    SilverDispatcher.Send(() =>
                    {
                        this.isChat = folder != null && string.Equals(folder.FolderTypeName, "Chat");
                    });
                });

                return this.isChat;
            }
        }
      
        object lockObj = new object();
        /// <summary>
        /// Starts as true, so a selection counts as a chat until a lookup has said otherwise.
        /// </summary>
        bool isChat = true;
        #endregion
        #endregion

        #region Constructors

        public ChatPart()
        {
            this.InitializeComponent();

            this.Title = "Chat";
            this.ComponentName = "Chat";
        }
        #endregion

        #region Methods
        /// <summary>
        /// The chat check runs only when a chat id is set. Because IsChatSelected lags by one
        /// lookup, the fatal issue may appear only on a later validation pass.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new System.Collections.Generic.List<ValidationIssue>(base.GetValidationIssues());

            if (!string.IsNullOrEmpty(this.ChatId) && !this.IsChatSelected)
            {
                issues.Add(
                    new ValidationIssue(
                    this,
                    "Chat must be selected",
                    "The entity you selected is not a chat",
                    BreakLevel.Fatal,
                    "ChatId"));
            }

            return issues.ToArray();
        }


        public override void InitializePart(PageContext context)
        {
            base.InitializePart(context);

            this.pageContext = context;

            // Preview falls through to Runtime, so both load the chat. Design and any other state
            // load nothing and turn off hit testing so the layout cannot be used in the designer.
            switch (this.EnvironmentState)
            {
                   
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Preview:
                   
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Runtime:

                    this.InitializeChatPart();

                    break;

                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Design:

                default:

                    this.ChatPartLayoutRoot.IsHitTestVisible = false;

                    break;
            }
        }

        /// <summary>
        /// Throws at once on the calling thread if the page has no FolderId. All other checks run
        /// on the background thread, and their exceptions are shown in an error popup instead of
        /// being thrown.
        /// </summary>
        private void InitializeChatPart()
        {
            if (string.IsNullOrEmpty(this.FolderId))
            {
                throw new ArgumentNullException("FolderId", "FolderID has not been provided");
            }

            // The thread is started without being awaited, so this method returns before the chat
            // is checked or bound.
            SilverDispatcher.StartThread(() =>
            {
                try
                {
                    if (string.IsNullOrEmpty(this.ChatId))
                    {
                        // With no chat chosen, the page's own folder is used as the chat.
                        this.ChatId = this.FolderId;
                    }

                    var folder = SilverServices.FolderService.GetByID(SilverServices.Context, this.ChatId);

                    if (folder == null)
                    {
                        throw new Exception(string.Format("The chat '{0}' does not exist", this.ChatId));
                    }

                    if (!string.Equals(folder.FolderTypeName, "Chat"))
                    {
                        // If the id came from the page folder, the error says no chat is selected;
                        // otherwise it names the chosen entity as not a chat.
                        throw string.Equals(this.ChatId, this.FolderId) ? new Exception(string.Format("Chat is not selected")) : new Exception(string.Format("Selected entity '{0}' is not a chat", this.ChatId));
                    }

                    var chatData = SilverServices.ChatService.FetchData(this.pageContext.UserContext, this.ChatId);
                    
                    // Stored in the field so the canned messages button handler can use the same
                    // list later.
                    this.messages = SilverServices.ChatService.GetCannedMessages(this.pageContext.UserContext);
                    
                    SilverDispatcher.Send(() =>
                    {
                        // An open chat shows the splitter and editor. A closed chat shrinks both
                        // rows to zero height so no new message can be typed.
                        if (!chatData.Closed)
                        {
                            this.grsplSplitter.Visibility = this.gridEditor.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.rowSpliter.Height = this.rowEditor.Height = new GridLength(0);
                        }

                        // Show canned messages button only if any available
                        if (this.messages != null && this.messages.Length > 0)
                            this.btnCannedMessages.Visibility = Visibility.Visible;
                        else
                            this.btnCannedMessages.Visibility = Visibility.Collapsed;

                    });
                    
                    // The model is built on the background thread, but DataContext is set only
                    // through the dispatcher, because the binding must change on the UI thread.
                    this.model = new ChatModel(this.pageContext.UserContext, this.ChatId, this);
                    this.model.NewMessageReceived += NewMessageRecieved;

                    SilverDispatcher.Send(() =>
                    {
                        this.DataContext = this.model;
                    });

                }
                catch (Exception ex)
                {
                    SilverErrorPopup.ShowExeption(ex);
                }
            });

            // Enable the participants panel button
            this.participantsPanel.colbutton.IsEnabled = true;
        }
        
        /// <summary>
        /// Event handler to handle message receiving.
        /// </summary>
        private void NewMessageRecieved(object sender, EventArgs a)
        {
            // Scrolling waits for the list's next size change so the new message has been laid out
            // first. Each subscription removes itself after one scroll, so two messages before a
            // resize add two handlers, and both run once.
            this.lbxMessages.SizeChanged += ScrollDown;
        }

        /// <summary>
        /// Event handler to scroll to the end.
        /// </summary>
        private void ScrollDown(object sender, EventArgs a)
        {
            // Scrolling to the full extent height puts the newest message in view.
            this.MessagesScroller.ScrollToVerticalOffset(this.MessagesScroller.ExtentHeight);

            lbxMessages.SizeChanged -= ScrollDown;
        }
        
        /// <summary>
        /// Event handler to process click event of Send button.
        /// </summary>
        private void btnSendClick(object sender, RoutedEventArgs a)
        {
            // Posts whatever the editor holds in portable form, then empties the editor for the
            // next message.
            model.PostMessage(MessageText.GetPortableText());
            MessageText.ClearText();
        }

        /// <summary>
        /// Event handler that shows dialog with a canned messages.
        /// </summary>
        private void btnShowChatCannedMessages(object sender, EventArgs a)
        {
            // Show canned messages dialog only when any of available.
            if (messages != null)
            {
                ChatCannedMessages dlg = new ChatCannedMessages(messages);
                dlg.WindowTitle = "Canned Messages";
                dlg.CanResize = true;
                dlg.Show();
                // The handler is attached after Show, and a new dialog with a new handler is
                // created on each click.
                dlg.SelectionChanged += new EventHandler(cannedMessages_SelectionChanged);
            }
            else
            {
                MessageDialog.Show("Canned Messages not added.");
            }
        }

        /// <summary>
        /// When user select specified message - it should be appended to the end of of existed text.
        /// </summary>
        /// <param name="sender">ChatCannedMessages object that sends small canned message. Stored as a string.</param>
        private void cannedMessages_SelectionChanged(object sender, EventArgs e)
        {
            // The dialog passes the chosen text itself as the sender, not the dialog.
            string msg = (string)sender;
            if (msg != null)
            {
                String str = String.Format("<span style=\"font-size:11;font-weight:normal;font-style:normal;color:Black\">{0}</span>", msg);
                // With no span in the editor, the whole text is replaced by a minimal HTML
                // document holding a black, normal 11-point span. Otherwise the raw message,
                // without that span wrapper, goes just before the last closing span tag, so it
                // takes that span's formatting. For example, "<span>Hi</span>" plus "Thanks" gives
                // "<span>HiThanks</span>".
                int index = MessageText.XmlText.LastIndexOf("</span>"); // Insert it before the last "/span" tag
                if (index < 0)
                {
                    MessageText.XmlText = String.Format("<html>\r\n  <body>\r\n    <p>\r\n{0}</p>\r\n  </body>\r\n</html>", str);
                }
                else
                {
                    MessageText.XmlText = MessageText.XmlText.Insert(index, msg);
                }
            }       
        }

        /// <summary>
        /// Event handler to handle KeyDown event of text editor.
        /// </summary>
        private void MessageText_KeyDown(object sender, KeyEventArgs e)
        {
            bool shiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            // Only Enter without Shift, with non-empty content, marks a post; Shift+Enter never
            // sets the flag.
            if (e.Key == Key.Enter && !shiftPressed && !string.IsNullOrEmpty(MessageText.Content.ToString()))
            {
                post = true;
            }
        }

        /// <summary>
        /// Event handler to handle KeyUp event after user press ENTER.
        /// </summary>
        private void MessageText_KeyUp(object sender, KeyEventArgs e)
        {
            // Posting is deferred from KeyDown to KeyUp. The flag is reset before posting so each
            // key press posts once.
            if (post)
            {
                post = false;
                model.PostMessage(MessageText.GetPortableText());
                MessageText.ClearText();
            }
        }
        
        bool post = false;
        #endregion

        #region IElementLinkProvider
        /// <summary>
        /// Reports the chosen chat as a used entity with the role "Folder". Returns null when no
        /// chat id is set or it is only whitespace.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            return string.IsNullOrWhiteSpace(this.ChatId) ? null : new[]
            {
                new ElementUsageData
                {
                    ToEntityId = ChatId,
                    Role = "Folder"
                }
            };
        }

        #endregion
    }
}
