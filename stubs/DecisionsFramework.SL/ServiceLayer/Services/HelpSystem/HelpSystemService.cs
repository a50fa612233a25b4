// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// HelpSystemService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.HelpSystem
{
    public partial interface IHelpSystemServiceContract
    {
        string GetHelpMessage(string key);
        void EnsureHelpMessageKeyExists(string key);
        string[] GetAllHelpMessageKeys();
    }

    public partial class HelpSystemServiceClient : ServiceClientBase<IHelpSystemServiceContract>
    {
        public string GetHelpMessage(string key)
        {
            return Invoke("GetHelpMessage", s => s.GetHelpMessage(key));
        }

        public void EnsureHelpMessageKeyExists(string key)
        {
            Invoke("EnsureHelpMessageKeyExists", s => s.EnsureHelpMessageKeyExists(key));
        }

        public string[] GetAllHelpMessageKeys()
        {
            return Invoke("GetAllHelpMessageKeys", s => s.GetAllHelpMessageKeys());
        }
    }
}
