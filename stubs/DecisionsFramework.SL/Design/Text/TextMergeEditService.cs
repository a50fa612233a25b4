// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// TextMergeEditService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.Design.Text
{
    public partial interface ITextMergeEditServiceContract
    {
        void RemoveFieldExtension(AbstractUserContext userContext, string sessionId, string fieldExtensionId);
        string GetEditContextForFieldExtension(AbstractUserContext userContext, string sessionId, string fieldExtensionId);
        string AddKnownDataFieldExtension(AbstractUserContext userContext, string sessionId, string name);
        string AddCalculatedField(AbstractUserContext userContext, string sessionId, string name);
        DataDescription[] GetInputDataDescriptions(AbstractUserContext userContext, string sessionId);
        DataDescription[] GetInputSubDataDescriptions(AbstractUserContext userContext, string sessionId, string path);
        DataDescription GetInputDataDescriptionByPath(AbstractUserContext userContext, string sessionId, string path);
    }

    public partial class TextMergeEditServiceClient : ServiceClientBase<ITextMergeEditServiceContract>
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

        public DataDescription[] GetInputDataDescriptions(AbstractUserContext userContext, string sessionId)
        {
            return Invoke("GetInputDataDescriptions", s => s.GetInputDataDescriptions(userContext, sessionId));
        }

        public DataDescription[] GetInputSubDataDescriptions(AbstractUserContext userContext, string sessionId, string path)
        {
            return Invoke("GetInputSubDataDescriptions", s => s.GetInputSubDataDescriptions(userContext, sessionId, path));
        }

        public DataDescription GetInputDataDescriptionByPath(AbstractUserContext userContext, string sessionId, string path)
        {
            return Invoke("GetInputDataDescriptionByPath", s => s.GetInputDataDescriptionByPath(userContext, sessionId, path));
        }
    }
}
