// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the chat data classes and
// the contract of the server's ChatService (the operations the client calls) with its client, which reaches
// the implementation registered with ServiceClientFactory (no server here).
using System;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;

namespace DecisionsFramework.ServiceLayer.Services.Chat
{
    public enum ChatType
    {
        Direct
    }

    public enum ChatClosingOptions
    {
        None
    }

    public class ChatData
    {
        public bool Closed { get; set; }
        public DateTime OldestMessageDate { get; set; }
        public ChatParticipant[] Participants { get; set; }
        public PostedDocument[] Documents { get; set; }
    }

    public class ChatMessage
    {
        public string Username { get; set; }
        public DateTime Time { get; set; }
        public string Text { get; set; }
        public bool IsFromCurrentUser { get; set; }
    }

    /// <summary>A participant, and whether they are online or have left the chat.</summary>
    public class ChatParticipant
    {
        public string Name { get; set; }
        public bool IsOnline { get; set; }
        public bool HasLeft { get; set; }
    }

    public class PostedDocument
    {
        public string Title { get; set; }
        public string Username { get; set; }
        public DateTime Time { get; set; }
    }

    public interface IChatService
    {
        string CreateChat(AbstractUserContext userContext, string name, ChatType type, ChatClosingOptions closingOptions, string folderId, string closeAfter);
        ChatData FetchData(AbstractUserContext userContext, string chatId);
        string[] GetCannedMessages(AbstractUserContext userContext);
        ChatMessage[] GetMessageHistory(AbstractUserContext userContext, string chatId, DateTime from, DateTime to);
        ChatMessage[] GetMessageHistoryFromBeginning(AbstractUserContext userContext, string chatId, DateTime to);
        void PostMessage(AbstractUserContext userContext, string chatId, string text);
    }

    public class ChatServiceClient : ServiceClientBase<IChatService>
    {
        public string CreateChat(AbstractUserContext userContext, string name, ChatType type, ChatClosingOptions closingOptions, string folderId, string closeAfter)
        {
            return Invoke("CreateChat", s => s.CreateChat(userContext, name, type, closingOptions, folderId, closeAfter));
        }

        public ChatData FetchData(AbstractUserContext userContext, string chatId)
        {
            return Invoke("FetchData", s => s.FetchData(userContext, chatId));
        }

        public string[] GetCannedMessages(AbstractUserContext userContext)
        {
            return Invoke("GetCannedMessages", s => s.GetCannedMessages(userContext));
        }

        public ChatMessage[] GetMessageHistory(AbstractUserContext userContext, string chatId, DateTime from, DateTime to)
        {
            return Invoke("GetMessageHistory", s => s.GetMessageHistory(userContext, chatId, from, to));
        }

        public ChatMessage[] GetMessageHistoryFromBeginning(AbstractUserContext userContext, string chatId, DateTime to)
        {
            return Invoke("GetMessageHistoryFromBeginning", s => s.GetMessageHistoryFromBeginning(userContext, chatId, to));
        }

        public void PostMessage(AbstractUserContext userContext, string chatId, string text)
        {
            Invoke("PostMessage", s => s.PostMessage(userContext, chatId, text));
        }
    }
}
