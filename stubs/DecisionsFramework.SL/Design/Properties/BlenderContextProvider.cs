// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a context provider that shows
// several providers as one property grid (e.g. a form component's own properties plus the Left/Top its canvas
// adds). Categories of the same name are merged; a property is read and written through the provider that
// holds it, the first one added winning. The object editors offered are those of all the providers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DecisionsFramework.Design.Properties
{
    public partial class BlenderContextProvider : IContextProvider, IEditableContextProvider, IObjectEditorsProvider
    {
        private readonly List<IContextProvider> providers = new List<IContextProvider>();

        public event ContextProviderNodeChangedHandler NodeChanged;
        public event ContextProviderSubmitHandler BeforeSubmit;

        public void AddProvider(IContextProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");
            providers.Add(provider);
            provider.NodeChanged += (sender, args) =>
            {
                if (NodeChanged != null)
                    NodeChanged(this, args);
            };
        }

        public string ContextID
        {
            get { return string.Join("+", providers.Select(p => p.ContextID)); }
        }

        public bool IsAsync
        {
            get { return providers.Any(p => p.IsAsync); }
        }

        public ContextNode[] GetRootNodes()
        {
            return Distinct(providers.SelectMany(p => p.GetRootNodes() ?? new ContextNode[0]));
        }

        public ContextNode[] GetChildrenNodes(string[] path)
        {
            return Distinct(providers.Where(p => Holds(p, path)).SelectMany(p => p.GetChildrenNodes(path) ?? new ContextNode[0]));
        }

        public object GetValue(params string[] path)
        {
            IContextProvider owner = Owner(path);
            return owner == null ? null : owner.GetValue(path);
        }

        public void SetValue(string[] path, object value)
        {
            IContextProvider owner = Owner(path);
            if (owner != null)
                owner.SetValue(path, value);
        }

        public ValidationIssue[] GetInvalidReasons(string[] path)
        {
            IContextProvider owner = Owner(path);
            return owner == null ? new ValidationIssue[0] : owner.GetInvalidReasons(path);
        }

        public object GetEditorConfigurationValue(string[] path, string key)
        {
            IContextProvider owner = Owner(path);
            return owner == null ? null : owner.GetEditorConfigurationValue(path, key);
        }

        public T GetEditorConfigurationValue<T>(string[] path, string key)
        {
            IContextProvider owner = Owner(path);
            return owner == null ? default(T) : owner.GetEditorConfigurationValue<T>(path, key);
        }

        public IContextProvider CreateContextForProperty(string[] path)
        {
            IContextProvider owner = Owner(path);
            return owner == null ? null : owner.CreateContextForProperty(path);
        }

        public IContextProvider CreateContextForProperty(string[] path, int index)
        {
            IContextProvider owner = Owner(path);
            return owner == null ? null : owner.CreateContextForProperty(path, index);
        }

        public IDictionary<string, object> GetEditorConfiguration(string[] path)
        {
            IContextProvider owner = Owner(path);
            return owner == null ? null : owner.GetEditorConfigurationValue(path);
        }

        public IContextProvider AddValueAndCreateContext(string[] path, string itemType)
        {
            return ContextProviderExtenders.Editable(Owner(path)).AddValueAndCreateContext(path, itemType);
        }

        public void RemoveValue(string[] path, int index)
        {
            Owner(path).RemoveValue(path, index);
        }

        public void MoveValueUp(string[] path, int index)
        {
            Owner(path).MoveValueUp(path, index);
        }

        public void MoveValueDown(string[] path, int index)
        {
            Owner(path).MoveValueDown(path, index);
        }

        public ObjectEditorInformation GetObjectEditors()
        {
            return new ObjectEditorInformation { Editors = providers.SelectMany(p => p.GetObjectEditors().Editors ?? new EditorInformation[0]).ToArray() };
        }

        public void Submit()
        {
            if (BeforeSubmit != null)
                BeforeSubmit(this);
            foreach (IContextProvider provider in providers)
                provider.Submit();
        }

        // The provider holding the node a path names: the first whose parent level lists the last name.
        private IContextProvider Owner(string[] path)
        {
            return providers.FirstOrDefault(p => Holds(p, path));
        }

        private static bool Holds(IContextProvider provider, string[] path)
        {
            if (path == null || path.Length == 0)
                return true;
            string[] parent = path.Take(path.Length - 1).ToArray();
            if (!Holds(provider, parent))
                return false;
            ContextNode[] level = parent.Length == 0 ? provider.GetRootNodes() : provider.GetChildrenNodes(parent);
            return (level ?? new ContextNode[0]).Any(n => n != null && n.Name == path[path.Length - 1]);
        }

        private static ContextNode[] Distinct(IEnumerable<ContextNode> nodes)
        {
            List<ContextNode> result = new List<ContextNode>();
            foreach (ContextNode node in nodes)
                if (node != null && !result.Any(n => n.Name == node.Name))
                    result.Add(node);
            return result.ToArray();
        }
    }
}
