// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the property-grid model.
// A context provider exposes an object as a tree of category and property nodes addressed by name paths,
// reads and writes property values, reports validation issues, and raises NodeChanged when nodes are
// added, removed or changed.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DecisionsFramework.Design.Properties
{
    public delegate void ContextProviderNodeChangedHandler(IContextProvider sender, ContextProviderEventArgs args);

    public delegate void ContextProviderSubmitHandler(IContextProvider sender);

    public partial interface IContextProvider
    {
        /// <summary>Id of the context on the server; null for a context that lives only on the client.</summary>
        string ContextID { get; }
        bool IsAsync { get; }
        ContextNode[] GetRootNodes();
        ContextNode[] GetChildrenNodes(string[] path);
        object GetValue(params string[] path);
        void SetValue(string[] path, object value);
        ValidationIssue[] GetInvalidReasons(string[] path);
        object GetEditorConfigurationValue(string[] path, string key);
        T GetEditorConfigurationValue<T>(string[] path, string key);
        IContextProvider CreateContextForProperty(string[] path);
        IContextProvider CreateContextForProperty(string[] path, int index);
        /// <summary>Raises BeforeSubmit so editors push their pending values, then commits them.</summary>
        void Submit();
        event ContextProviderNodeChangedHandler NodeChanged;
        event ContextProviderSubmitHandler BeforeSubmit;
    }

    public enum ContextProviderEventType
    {
        NodeAdded,
        NodeRemoved,
        NodeChanged,
        /// <summary>The names the mapping trees read for NodeAdded and NodeRemoved.</summary>
        Add = NodeAdded,
        Remove = NodeRemoved
    }

    public partial class ContextProviderEventArgs : EventArgs
    {
        public ContextProviderEventArgs(ContextProviderEventType eventType, string[] path, ContextNode node)
        {
            EventType = eventType;
            Path = path;
            Node = node;
        }

        public ContextProviderEventType EventType { get; private set; }
        /// <summary>Path of the node, ending with its own name.</summary>
        public string[] Path { get; private set; }
        public ContextNode Node { get; private set; }
    }

    public abstract partial class ContextNode
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        /// <summary>Sort position among the nodes of one level (set for categories).</summary>
        public int Index { get; set; }
    }

    public partial class ContextCategoryNode : ContextNode
    {
    }

    public partial class ContextPropertyNode : ContextNode
    {
        public int Order { get; set; }
        public string EditorClassName { get; set; }
    }

    /// <summary>A member of an object as seen by the property grid.</summary>
    public partial class MemberInformation
    {
        public MemberInformation(PropertyInfo property)
        {
            Property = property;
        }

        public PropertyInfo Property { get; private set; }

        public string Name
        {
            get { return Property.Name; }
        }

        public Type MemberType
        {
            get { return Property.PropertyType; }
        }
    }

    /// <summary>An object editor offered for an object: its display name, class and kind.</summary>
    public partial class EditorInformation
    {
        public string Name { get; set; }
        public string EditorClassName { get; set; }
        public ObjectEditorType EditorType { get; set; }
    }

    /// <summary>An editor of the property grid.</summary>
    public partial interface IEditor
    {
    }
}
