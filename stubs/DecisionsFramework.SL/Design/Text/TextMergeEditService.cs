// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// TextMergeEditService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.Design.Text
{
    public interface ITextMergeEditServiceContract
    {
        void RemoveFieldExtension(AbstractUserContext userContext, string sessionId, string fieldExtensionId);
        string GetEditContextForFieldExtension(AbstractUserContext userContext, string sessionId, string fieldExtensionId);
        string AddKnownDataFieldExtension(AbstractUserContext userContext, string sessionId, string name);
        string AddCalculatedField(AbstractUserContext userContext, string sessionId, string name);
    }

    public class TextMergeEditServiceClient : ServiceClientBase<ITextMergeEditServiceContract>
    {
        public void RemoveFieldExtension(AbstractUserContext userContext, string sessionId, string fieldExtensionId)
        {
            Invoke("RemoveFieldExtension", s => s.RemoveFieldExtension(userContext, sessionId, fieldExtensionId));
        }

        public string GetEditContextForFieldExtension(AbstractUserContext userContext, string sessionId, string fieldExtensionId)
        {
            return Invoke("GetEditContextForFieldExtension", s => s.GetEditContextForFieldExtension(userContext, sessionId, fieldExtensionId));
        }

        public string AddKnownDataFieldExtension(AbstractUserContext userContext, string sessionId, string name)
        {
            return Invoke("AddKnownDataFieldExtension", s => s.AddKnownDataFieldExtension(userContext, sessionId, name));
        }

        public string AddCalculatedField(AbstractUserContext userContext, string sessionId, string name)
        {
            return Invoke("AddCalculatedField", s => s.AddCalculatedField(userContext, sessionId, name));
        }
    }
}
