using System;
using System.Linq;

using DecisionsFramework.ServiceLayer.Services.Chat;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;

using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;

namespace Welnotec.Components.Page.Chat
{
    /// <summary>
    /// State of one chat shown by a ChatPart: the messages, participants and posted documents, and
    /// the command that loads older history. Built off the UI thread; the lists are filled and
    /// changed on the UI thread. New messages, documents and participants arrive from the server
    /// on a bus registered for the chat id.
    /// </summary>
    public class ChatModel
    {
        private readonly AbstractUserContext userContext;
        private readonly string chatId;
        private readonly ObservableList<Message> messages = new ObservableList<Message>();
        private readonly ObservableList<ChatParticipant> participants = new ObservableList<ChatParticipant>(new ChatParticipantComparer());
        private readonly ObservableList<PostedDocument> documents = new ObservableList<PostedDocument>(new PostedDocumentComparer());
        private readonly GetHistoryCommand historyCommand;

        public event EventHandler NewMessageReceived;

        public ChatModel(AbstractUserContext userContext, string chatId, ChatPart part)
        {
            this.userContext = userContext;
            this.chatId = chatId;
            this.historyCommand = new GetHistoryCommand(PrependMessages) { ChatId = chatId };

            // Today's messages are shown first; older ones come through the history command.
            ChatData chatData = SilverServices.ChatService.FetchData(userContext, chatId);
            ChatMessage[] todays = SilverServices.ChatService.GetMessageHistory(userContext, chatId, DateTime.Today, DateTime.Now);

            string busName = "Chat." + chatId;
            ClientEventsHandler.Register(chatId, busName);

            SilverDispatcher.Send(() =>
            {
                this.historyCommand.OldestChatMessageDate = chatData.OldestMessageDate;
                this.historyCommand.OldestRequestedMessageDate = DateTime.Today;
                this.participants.SetItemsAndSort(chatData.Participants ?? new ChatParticipant[0]);
                this.documents.SetItemsAndSort(chatData.Documents ?? new PostedDocument[0]);
                AddMessages(todays);

                part.AddListener<ChatMessage>(busName, OnMessageReceived, MessageThreadOption.UIThread);
                part.AddListener<PostedDocument>(busName, OnDocumentPosted, MessageThreadOption.UIThread);
                part.AddListener<ChatParticipant>(busName, OnParticipantChanged, MessageThreadOption.UIThread);
            });
        }

        public ObservableList<Message> Messages { get { return messages; } }

        public ObservableList<ChatParticipant> Participants { get { return participants; } }

        public ObservableList<PostedDocument> Documents { get { return documents; } }

        public GetHistoryCommand HistoryCommand { get { return historyCommand; } }

        /// <summary>
        /// Sends the text off the UI thread; it comes back to every participant, this one included,
        /// as a new message on the chat bus.
        /// </summary>
        public void PostMessage(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            SilverDispatcher.StartThread(() =>
            {
                try
                {
                    SilverServices.ChatService.PostMessage(userContext, chatId, text);
                }
                catch (Exception ex)
                {
                    SilverErrorPopup.ShowExeption(ex);
                }
            });
        }

        private void OnMessageReceived(ChatMessage message)
        {
            AddMessages(new[] { message });
        }

        private void OnDocumentPosted(PostedDocument document)
        {
            documents.AddSorted(document);
            messages.Add(new DocumentPostedMessage(document));
            OnNewMessageReceived();
        }

        /// <summary>
        /// A participant that went offline or left is removed and announced; one that joined is
        /// added and announced.
        /// </summary>
        private void OnParticipantChanged(ChatParticipant participant)
        {
            ChatParticipant known = participants.FirstOrDefault(p => p.Name == participant.Name);
            if (known != null)
                participants.Remove(known);
            if (participant.IsOnline)
                participants.AddSorted(participant);

            messages.Add(new SystemMessage(participant.Name, DateTime.Now, null,
                !participant.IsOnline && participant.HasLeft, participant.IsOnline, false, !participant.IsOnline && !participant.HasLeft));
            OnNewMessageReceived();
        }

        private void AddMessages(ChatMessage[] chatMessages)
        {
            if (chatMessages == null || chatMessages.Length == 0)
                return;
            foreach (ChatMessage message in chatMessages.OrderBy(m => m.Time))
                messages.Add(ToMessage(message));
            OnNewMessageReceived();
        }

        /// <summary>
        /// History is older than anything shown, so it goes in front, oldest first.
        /// </summary>
        private void PrependMessages(ChatMessage[] chatMessages)
        {
            if (chatMessages == null || chatMessages.Length == 0)
                return;
            messages.PrependRange(chatMessages.OrderBy(m => m.Time).Select(ToMessage));
        }

        private static Message ToMessage(ChatMessage message)
        {
            return new Message(message.Username, message.Time, message.Text, message.IsFromCurrentUser);
        }

        private void OnNewMessageReceived()
        {
            if (NewMessageReceived != null)
                NewMessageReceived(this, EventArgs.Empty);
        }
    }
}
