// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// ContextProviderService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.Design.Properties
{
    public partial interface IContextProviderServiceContract
    {
        string RegisterEditor(AbstractUserContext userContext, string contextId);
        ContextNode[] GetRootNodes(AbstractUserContext userContext, string contextId);
        ContextNode[] GetChildrenNodes(AbstractUserContext userContext, string contextId, string[] path);
        object GetValue(AbstractUserContext userContext, string contextId, string[] path);
        void SetValue(AbstractUserContext userContext, string contextId, string[] path, object value);
        ValidationIssue[] GetInvalidReasons(AbstractUserContext userContext, string contextId, string[] path);
        object GetEditorConfigurationValue(AbstractUserContext userContext, string contextId, string[] path, string key);
        System.Collections.Generic.Dictionary<string, object> GetEditorConfiguration(AbstractUserContext userContext, string contextId, string[] path);
        string AddValueAndCreateContext(AbstractUserContext userContext, string contextId, string[] path, string itemType);
        void RemoveValue(AbstractUserContext userContext, string contextId, string[] path, int index);
        void MoveValueUp(AbstractUserContext userContext, string contextId, string[] path, int index);
        void MoveValueDown(AbstractUserContext userContext, string contextId, string[] path, int index);
        string CreateContextForProperty(AbstractUserContext userContext, string contextId, string[] path);
        string CreateContextForPropertyItem(AbstractUserContext userContext, string contextId, string[] path, int index);
        void Submit(AbstractUserContext userContext, string contextId);
    }

    public partial class ContextProviderServiceClient : ServiceClientBase<IContextProviderServiceContract>
    {
        public string RegisterEditor(AbstractUserContext userContext, string contextId)
        {
            return Invoke("RegisterEditor", s => s.RegisterEditor(userContext, contextId));
        }

        public ContextNode[] GetRootNodes(AbstractUserContext userContext, string contextId)
        {
            return Invoke("GetRootNodes", s => s.GetRootNodes(userContext, contextId));
        }

        public ContextNode[] GetChildrenNodes(AbstractUserContext userContext, string contextId, string[] path)
        {
            return Invoke("GetChildrenNodes", s => s.GetChildrenNodes(userContext, contextId, path));
        }

        public object GetValue(AbstractUserContext userContext, string contextId, string[] path)
        {
            return Invoke("GetValue", s => s.GetValue(userContext, contextId, path));
        }

        public void SetValue(AbstractUserContext userContext, string contextId, string[] path, object value)
        {
            Invoke("SetValue", s => s.SetValue(userContext, contextId, path, value));
        }

        public ValidationIssue[] GetInvalidReasons(AbstractUserContext userContext, string contextId, string[] path)
        {
            return Invoke("GetInvalidReasons", s => s.GetInvalidReasons(userContext, contextId, path));
        }

        public object GetEditorConfigurationValue(AbstractUserContext userContext, string contextId, string[] path, string key)
        {
            return Invoke("GetEditorConfigurationValue", s => s.GetEditorConfigurationValue(userContext, contextId, path, key));
        }

        public System.Collections.Generic.Dictionary<string, object> GetEditorConfiguration(AbstractUserContext userContext, string contextId, string[] path)
        {
            return Invoke("GetEditorConfiguration", s => s.GetEditorConfiguration(userContext, contextId, path));
        }

        public string AddValueAndCreateContext(AbstractUserContext userContext, string contextId, string[] path, string itemType)
        {
            return Invoke("AddValueAndCreateContext", s => s.AddValueAndCreateContext(userContext, contextId, path, itemType));
        }

        public void RemoveValue(AbstractUserContext userContext, string contextId, string[] path, int index)
        {
            Invoke("RemoveValue", s => s.RemoveValue(userContext, contextId, path, index));
        }

        public void MoveValueUp(AbstractUserContext userContext, string contextId, string[] path, int index)
        {
            Invoke("MoveValueUp", s => s.MoveValueUp(userContext, contextId, path, index));
        }

        public void MoveValueDown(AbstractUserContext userContext, string contextId, string[] path, int index)
        {
            Invoke("MoveValueDown", s => s.MoveValueDown(userContext, contextId, path, index));
        }

        public string CreateContextForProperty(AbstractUserContext userContext, string contextId, string[] path)
        {
            return Invoke("CreateContextForProperty", s => s.CreateContextForProperty(userContext, contextId, path));
        }

        public string CreateContextForPropertyItem(AbstractUserContext userContext, string contextId, string[] path, int index)
        {
            return Invoke("CreateContextForPropertyItem", s => s.CreateContextForPropertyItem(userContext, contextId, path, index));
        }

        public void Submit(AbstractUserContext userContext, string contextId)
        {
            Invoke("Submit", s => s.Submit(userContext, contextId));
        }
    }
}
