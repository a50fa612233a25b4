// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// TaggingService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Tagging
{
    public partial interface ITaggingServiceContract
    {
        TagData[] GetTagsByObjectID(AbstractUserContext userContext, string objectId, string objectTypeName);
        void CanAddTag(AbstractUserContext userContext, string objectTypeName, string tagName, string objectShortTypeName);
        TagData AddTag(AbstractUserContext userContext, string objectId, string objectTypeName, string objectShortTypeName, string tagName);
        string GetNoteForTag(AbstractUserContext userContext, string tagName, string objectId);
        void RemoveTag(AbstractUserContext userContext, string objectId, string objectTypeName, string tagName);
        void AddTagNote(AbstractUserContext userContext, string tagName, string note, string objectId);
        string[] GetAllTags(AbstractUserContext userContext);
        string[] GetTags(AbstractUserContext userContext, string objectId, string objectTypeName);
    }

    public partial class TaggingServiceClient : ServiceClientBase<ITaggingServiceContract>
    {
        public TagData[] GetTagsByObjectID(AbstractUserContext userContext, string objectId, string objectTypeName)
        {
            return Invoke("GetTagsByObjectID", s => s.GetTagsByObjectID(userContext, objectId, objectTypeName));
        }

        public void CanAddTag(AbstractUserContext userContext, string objectTypeName, string tagName, string objectShortTypeName)
        {
            Invoke("CanAddTag", s => s.CanAddTag(userContext, objectTypeName, tagName, objectShortTypeName));
        }

        public TagData AddTag(AbstractUserContext userContext, string objectId, string objectTypeName, string objectShortTypeName, string tagName)
        {
            return Invoke("AddTag", s => s.AddTag(userContext, objectId, objectTypeName, objectShortTypeName, tagName));
        }

        public string GetNoteForTag(AbstractUserContext userContext, string tagName, string objectId)
        {
            return Invoke("GetNoteForTag", s => s.GetNoteForTag(userContext, tagName, objectId));
        }

        public void RemoveTag(AbstractUserContext userContext, string objectId, string objectTypeName, string tagName)
        {
            Invoke("RemoveTag", s => s.RemoveTag(userContext, objectId, objectTypeName, tagName));
        }

        public void AddTagNote(AbstractUserContext userContext, string tagName, string note, string objectId)
        {
            Invoke("AddTagNote", s => s.AddTagNote(userContext, tagName, note, objectId));
        }

        public string[] GetAllTags(AbstractUserContext userContext)
        {
            return Invoke("GetAllTags", s => s.GetAllTags(userContext));
        }

        public string[] GetTags(AbstractUserContext userContext, string objectId, string objectTypeName)
        {
            return Invoke("GetTags", s => s.GetTags(userContext, objectId, objectTypeName));
        }
    }
}
