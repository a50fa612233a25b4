/*
 * Form component that shows a chat, taken either from a Chat Id picked in the designer or from a
 * flow input named by Chat Id Data Name. At run time Initialize stores the current account's email
 * in localUserName. ConsumeData picks the chat id, loads that folder's comments on a worker thread
 * and adds them to the ChatViewer's AllMessages on the UI thread. It then registers ChatChanged as
 * a "ChatBus" listener and registers the chat id with that bus, so later messages are appended.
 * ChatMessageWrapper adapts each message for the list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Chat;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Core;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services.Comment;


namespace Welnotec.Components.Form
{
	[WritableAttribute]
    public class ChatViewerFormComponent : ContentBase<ChatViewer>, ISilverFormDataConsumer, IElementLinkProvider
	{
        #region Properties
        private string chatIdVariableName;
        [PropertyClassification(2, "Chat Id Data Name", new[] { "Chat" })]
        [PropertyHiddenByValue("StaticInput", true, true)]
        [WritableValue]
        public string ChatIdVariableName
        {
            // Falls back to DataName plus "Id" only while the field is null, e.g. DataName "Chat"
            // gives "ChatId"; the setter stores an empty string for null, so once assigned the
            // fallback no longer applies.
            get { return chatIdVariableName ?? this.DataName + "Id"; }
            set 
            { 
                chatIdVariableName = value == null ? string.Empty : value; 
                this.OnPropertyChanged("ChatIdVariableName"); 
            }
        }

        /// <summary>
        /// Chat picked in the designer; ConsumeData uses it when the input data lacks
        /// ChatIdVariableName, and GetElementUsages reports it.
        /// </summary>
        private string staticChatId;
        [PropertyClassification(3, "Chat Id", new[] { "Chat" })]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [FolderPickerEditor("DecisionsFramework.ServiceLayer.Services.Chat.ChatData", null, "Chat")]
        public string StaticChatId 
        {
            get { 
                return staticChatId; 
            }
            set
            {
                staticChatId = value;
                this.OnPropertyChanged("StaticChatId");
            }
        }
        private bool staticInput;
        [PropertyClassification(1, "Static Input", new[] { "Chat" })]
        [WritableValue]
        public bool StaticInput 
        {
            get
            {
                return this.staticInput;
            }
            set
            {
                this.staticInput = value;
                this.OnPropertyChanged("StaticInput");
            }
        }

        private string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        #endregion

        /// <summary>
        /// Reports the picked chat as a usage with role "Folder"; returns null, not an empty array,
        /// when no static id is set.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (!string.IsNullOrWhiteSpace(StaticChatId))
                return new ElementUsageData[]
                {
                    new ElementUsageData
                    {
                        ToEntityId = this.StaticChatId,
                        Role = "Folder",
                    }
                };
            return null;
        }

        public ChatViewerFormComponent()
            : base(new Size(300, 300))
        {
        }


        public override void Initialize()
        {
            base.Initialize();

            // In the designer no chat is loaded; a placeholder text block stands in for the
            // viewer.
            if (this.EnvironmentState == SilverEnvironmentState.Design)
            {
                this.TypedContent.Content = new TextBlock { Text = "[Silver Chat Viewer]" };
            }
            else
            {
                if (SilverServices.Context != null)
                {
                    // The account lookup runs on a worker thread, and only the field assignment
                    // goes back to the UI thread; messages arriving before it completes are
                    // compared against null.
                    DecisionsFramework.SL.SilverDispatcher.StartThread(() =>
                    {
                        var myLocalUsername = SilverApplication.Current.GetCurrentAccount().EmailAddress;

                        DecisionsFramework.SL.SilverDispatcher.Send( () =>
                        {                            
                            this.localUserName = myLocalUsername;
                        });
                    });
                }
            }
        }


        /// <summary>
        /// Email of the current account, compared with each incoming message's Username.
        /// </summary>
        private string localUserName;
        /// <summary>
        /// Keeps the ChatBus listener from being added again on repeated ConsumeData calls.
        /// </summary>
        private bool chatListenerAdded;
        private string registeredChatId;
        /// <summary>
        /// Listener for ChatBus messages; wraps each message and flags it as local when its
        /// Username equals localUserName.
        /// </summary>
        private void ChatChanged(ChatMessage f)
        {
            this.TypedContent.AllMessages.Add(new ChatMessageWrapper(f, f.Username == this.localUserName));
        }

        #region ISilverFormDataConsumer Members

        public DataDescription[] InputData
        {
            get
            {
                // Asks for a string input named ChatIdVariableName only in dynamic mode; returns
                // null instead of an empty array in static mode.
                var res = new List<DataDescription>();

                if (!this.staticInput)
                {
                    res.Add(new DataDescription(typeof(string), ChatIdVariableName, false, false));
                }

                return res.Count > 0 ? res.ToArray() : null;
            }
        }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // If the data has ChatIdVariableName and staticInput is false, that value is used; if
            // the key is present but staticInput is true, res stays null and nothing loads; if the
            // key is absent, staticChatId is used in either mode.
            object res = null;
            if (data.ContainsKey(this.ChatIdVariableName))
            {
                if (!this.staticInput)
                    res = data[this.ChatIdVariableName];
            }
            else
            {
                res = this.staticChatId;
            }

            // Proceeds only for a non-empty id; the value is cast to string, so the input must be
            // a string.
            if (res != null && !string.IsNullOrEmpty((string)res))
            {
                List<ChatMessageWrapper> commentsToAdd = new List<ChatMessageWrapper>();

                DecisionsFramework.SL.SilverDispatcher.StartThread(() =>
                {
                    // Folder comments become chat messages built with the parameterless wrapper,
                    // so IsFromLocalUser stays false for them even when the author is the local
                    // user.
                    Comment[] comments = SilverServices.CommentService.GetFolderComments(SilverServices.Context, (string)res);
                    
                    foreach(Comment comment in comments)
                    {
                        commentsToAdd.Add(new ChatMessageWrapper { ChatMessage = new ChatMessage 
                                                            { 
                                                                Text = comment.CommentDescription, 
                                                                Username = comment.CreatedBy, 
                                                                Time = comment.CreatedOnDate
                                                            }});
                    }

                    // All collected comments are added in one UI-thread call, since AllMessages is
                    // bound to the list box.
                    DecisionsFramework.SL.SilverDispatcher.Send(() => 
                    {
                        foreach (ChatMessageWrapper comment in commentsToAdd)
                        {    
                            this.TypedContent.AllMessages.Add(comment);
                        }
                    });
                });

                // The listener is added once, and a chat id is registered only when it changes.
                if (!this.chatListenerAdded)
                {
                    NotificationBusUtils.AddListener<ChatMessage>(this, "ChatBus", ChatChanged);
                    this.chatListenerAdded = true;
                }
                if (this.registeredChatId != (string)res)
                {
                    NorbeTix.UI.Core.ClientEventsHandler.Register((string)res, "ChatBus");
                    this.registeredChatId = (string)res;
                }
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Static mode needs a picked StaticChatId; dynamic mode needs a data name, which is empty
        /// only when set to null or empty, because the getter otherwise returns DataName plus "Id".
        /// </summary>
        public override DecisionsFramework.ValidationIssue[] GetValidationIssues()
        {
            var listOfIssues = new List<DecisionsFramework.ValidationIssue>();
            if (this.staticInput && String.IsNullOrEmpty(this.StaticChatId))
            {
                listOfIssues.Add(new DecisionsFramework.ValidationIssue(this, "Chat Id is required", null, DecisionsFramework.BreakLevel.Fix, "StaticChatId"));
            }

            if (!this.StaticInput && String.IsNullOrEmpty(this.ChatIdVariableName))
            {
                listOfIssues.Add(new DecisionsFramework.ValidationIssue(this, "Chat Id Data Name cannot be empty", null, DecisionsFramework.BreakLevel.Fix, "ChatIdVariableName"));
            }
            return listOfIssues.ToArray();
        }

        #endregion

    }

    /// <summary>
    /// Adapts a ChatMessage for display: Message, Username and Time read through ChatMessage, so it
    /// must be set before they are read.
    /// </summary>
    public class ChatMessageWrapper
    {
        public ChatMessageWrapper()
        {
        }
        public ChatMessageWrapper(ChatMessage message, bool isFromLocatl)
        {
            this.ChatMessage = message;
            this.IsFromLocalUser = isFromLocatl;

        }
        public ChatMessage ChatMessage { get; set; }
        public bool IsFromLocalUser { get; set; }

        public string Message
        {
            get
            {
                return this.ChatMessage.Text;
            }
        }
        public string Username
        {
            get
            {
                return this.ChatMessage.Username;
            }
        }
        public DateTime Time
        {
            get
            {
                return this.ChatMessage.Time;
            }
        }
    }
}
