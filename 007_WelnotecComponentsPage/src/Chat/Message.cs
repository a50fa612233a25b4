/*
 * Models chat messages for display. Message stores author, creation time, body and two flags, and
 * its constructor overloads chain so each longer one runs the shorter one and then sets one more
 * flag. SystemMessage marks itself as a system message and builds its Body text from whichever
 * event flag is set, ignoring the body it was given. DocumentPostedMessage goes further and reads
 * Author, DateCreated and Body from a wrapped PostedDocument instead of its own fields.
 */
using System;
using DecisionsFramework.ServiceLayer.Services.Chat;

namespace Welnotec.Components.Page.Chat
{
    /// <summary>
    /// Author, DateCreated and Body are virtual so subclasses can compute them; the private setters
    /// only write the base fields, which an override then shadows on read.
    /// </summary>
    public class Message
    {
        #region auto properties
        private string author;
        public virtual string Author
        {
            get { return this.author; }
            private set { this.author = value; }
        }

        private DateTime dateCreated;
        public virtual DateTime DateCreated
        {
            get { return this.dateCreated; }
            private set { this.dateCreated = value; }
        }

        private string body;
        public virtual string Body
        {
            get { return this.body; }
            private set { this.body = value; }
        }

        private bool isSystemMessage;
        public bool IsSystemMessage
        {
            get { return this.isSystemMessage; }
            protected set { this.isSystemMessage = value; }
        }

        private bool isFromLocalUser;
        public bool IsFromLocalUser
        {
            get { return this.isFromLocalUser; }
            private set { this.isFromLocalUser = value; }
        }

        #endregion

        /// <summary>
        /// Reads through the virtual DateCreated, so for DocumentPostedMessage Time returns the
        /// document's time rather than the stored field.
        /// </summary>
        public DateTime Time
        {
            get { return this.DateCreated; }
        }

        /// <summary>
        /// Leaves Author and Body null, DateCreated at default(DateTime) and both flags false.
        /// </summary>
        public Message()
        {
        }

        public Message(string user, DateTime time, string body)
        {
            this.Author = user;
            this.DateCreated = time;
            this.Body = body;
        }

        public Message(string user, DateTime time, string body, bool isFromLocalUser)
            : this(user, time, body)
        {
            IsFromLocalUser = isFromLocalUser;
        }

        public Message(string user, DateTime time, string body, bool isFromLocalUser, bool isSystemMessage)
            : this(user, time, body, isFromLocalUser)
        {
            IsSystemMessage = isSystemMessage;
        }
    }

    public class SystemMessage : Message
    {
        #region auto properties
        private bool isUserLeftMessage;
        public bool IsUserLeftMessage
        {
            get { return this.isUserLeftMessage; }
            private set { this.isUserLeftMessage = value; }
        }

        private bool isUserJoinedMessage;
        public bool IsUserJoinedMessage
        {
            get { return this.isUserJoinedMessage; }
            private set { this.isUserJoinedMessage = value; }
        }

        private bool isFilePostedMessage;
        public bool IsFilePostedMessage
        {
            get { return this.isFilePostedMessage; }
            protected set { this.isFilePostedMessage = value; }
        }

        private bool isUserOfflineMessage;
        public bool IsUserOfflineMessage
        {
            get { return this.isUserOfflineMessage; }
            protected set { this.isUserOfflineMessage = value; }
        }
        /// <summary>
        /// The stored body is never read here. The offline flag is checked first; otherwise the
        /// text says "joined" when the joined flag is set and "left" in every other case, e.g.
        /// Author "ann" with only isUserLeft gives "ann left the chat".
        /// </summary>
        public override string Body
        {
            get
            {
                if (IsUserOfflineMessage)
                    return string.Format("{0} is offline", this.Author);

                string action = (IsUserJoinedMessage) ? "joined" : "left";

                return string.Format("{0} {1} the chat", this.Author, action);
            }
        }
        #endregion

        /// <summary>
        /// Used by DocumentPostedMessage; all four event flags stay false.
        /// </summary>
        public SystemMessage()
        {
            IsSystemMessage = true;
        }

        /// <summary>
        /// Exactly one flag must be true.
        /// </summary>
        public SystemMessage(string user, DateTime time, string body, bool isUserLeft, bool isUserJoined, bool isFilePosted, bool isUserOffline)
            : base(user, time, body)
        {
            // Example: isUserLeft true and the rest false goes on; two or more trues throw.
            if ((isUserLeft ? 1 : 0) + (isUserJoined ? 1 : 0) + (isFilePosted ? 1 : 0) + (isUserOffline ? 1 : 0) != 1)
                throw new Exception("Only one of isUserLeft, isUserJoined, isFilePosted, isUserOffline parameters can be true");
            
            IsUserLeftMessage = isUserLeft;
            IsUserJoinedMessage = isUserJoined;
            IsFilePostedMessage = isFilePosted;
            IsUserOfflineMessage = isUserOffline;
            // The chained base constructors never set this flag, so it is set here; the check
            // above runs before any flag is stored.
            IsSystemMessage = true;

        }
    }

    public class DocumentPostedMessage : SystemMessage
    {
        private PostedDocument postedDocument;

        public PostedDocument PostedDocument { get { return postedDocument; } }

        /// <summary>
        /// Every property here dereferences postedDocument, so a null notification only fails when
        /// one of them is read.
        /// </summary>
        public string FileName { get { return this.postedDocument.Title; } }
        public override System.DateTime DateCreated { get { return this.postedDocument.Time; } }
        public override string Author { get { return this.postedDocument.Username; } }
        public override string Body { get { return string.Format("{0} uploaded file ", postedDocument.Username); } }

        public DocumentPostedMessage(PostedDocument notification)
        {
            this.postedDocument = notification;
            IsFilePostedMessage = true;
        }
    }
}
