// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): help messages by key, read
// from the server's help system (through its service client, so with no server these calls fail).
using DecisionsFramework.ServiceLayer.Services.HelpSystem;

namespace DecisionsFramework.SL
{
    public static partial class HelpSystemHelper
    {
        private static readonly System.Collections.Generic.Dictionary<string, string> messages = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>Forgets the messages read so far, so they are read again from the server.</summary>
        public static void Initialize()
        {
            lock (messages) messages.Clear();
        }

        public static string GetHelpMessage(string key)
        {
            string message;
            lock (messages)
                if (messages.TryGetValue(key ?? string.Empty, out message)) return message;
            message = new HelpSystemServiceClient().GetHelpMessage(key);
            lock (messages) messages[key ?? string.Empty] = message;
            return message;
        }

        /// <summary>Makes the server keep an (empty) message under the key, so it can be filled in later.</summary>
        public static void EnsureHelpMessageKeyExists(string key)
        {
            new HelpSystemServiceClient().EnsureHelpMessageKeyExists(key);
        }

        public static string[] GetAllHelpMessageKeys()
        {
            return new HelpSystemServiceClient().GetAllHelpMessageKeys();
        }
    }
}
