// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a context provider whose
// nodes come from a tree of generators (category generators holding property generators). Adding or
// removing a generator raises NodeAdded/NodeRemoved on the provider; Submit also commits the wrapped contexts.
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Properties.Internal;

namespace DecisionsFramework.Design.Properties
{
    public partial class GeneratorBasedContextProvider : IContextProvider, IEditableContextProvider
    {
        private ContextGenerator rootGenerator;

        public ContextGenerator RootGenerator
        {
            get { return rootGenerator; }
            set
            {
                if (rootGenerator != null) rootGenerator.Changed -= OnGeneratorChanged;
                rootGenerator = value;
                if (rootGenerator != null) rootGenerator.Changed += OnGeneratorChanged;
            }
        }

        public virtual bool IsAsync
        {
            get { return false; }
        }

        /// <summary>Null: this context lives only on the client.</summary>
        public string ContextID
        {
            get { return null; }
        }

        public event ContextProviderNodeChangedHandler NodeChanged;
        public event ContextProviderSubmitHandler BeforeSubmit;

        public ContextNode[] GetRootNodes()
        {
            return GetChildrenNodes(new string[0]);
        }

        public ContextNode[] GetChildrenNodes(string[] path)
        {
            ContextGenerator generator = Find(path);
            return generator == null ? new ContextNode[0] : generator.Children.Select(g => g.Node).ToArray();
        }

        public object GetValue(string[] path)
        {
            return FindProperty(path).GetValue();
        }

        public void SetValue(string[] path, object value)
        {
            FindProperty(path).SetValue(value);
        }

        public ValidationIssue[] GetInvalidReasons(string[] path)
        {
            return FindProperty(path).GetInvalidReasons();
        }

        public object GetEditorConfigurationValue(string[] path, string key)
        {
            return FindProperty(path).GetEditorConfigurationValue(key);
        }

        public T GetEditorConfigurationValue<T>(string[] path, string key)
        {
            object value = GetEditorConfigurationValue(path, key);
            return value is T ? (T)value : default(T);
        }

        public IContextProvider CreateContextForProperty(string[] path)
        {
            return FindProperty(path).CreateContextForProperty(null);
        }

        public IDictionary<string, object> GetEditorConfiguration(string[] path)
        {
            return FindProperty(path).Editable().GetEditorConfiguration(FindProperty(path).SourcePath);
        }

        public IContextProvider AddValueAndCreateContext(string[] path, string itemType)
        {
            PropertyGenerator property = FindProperty(path);
            return property.Editable().AddValueAndCreateContext(property.SourcePath, itemType);
        }

        public void RemoveValue(string[] path, int index)
        {
            PropertyGenerator property = FindProperty(path);
            property.Editable().RemoveValue(property.SourcePath, index);
        }

        public void MoveValueUp(string[] path, int index)
        {
            PropertyGenerator property = FindProperty(path);
            property.Editable().MoveValueUp(property.SourcePath, index);
        }

        public void MoveValueDown(string[] path, int index)
        {
            PropertyGenerator property = FindProperty(path);
            property.Editable().MoveValueDown(property.SourcePath, index);
        }

        public IContextProvider CreateContextForProperty(string[] path, int index)
        {
            return FindProperty(path).CreateContextForProperty(index);
        }

        /// <summary>Lets the editors push their values, then commits the contexts its wrapper generators edit.</summary>
        public void Submit()
        {
            ContextProviderSubmitHandler handler = BeforeSubmit;
            if (handler != null) handler(this);
            foreach (IContextProvider context in Wrapped(RootGenerator).Distinct())
                context.Submit();
        }

        private static IEnumerable<IContextProvider> Wrapped(ContextGenerator generator)
        {
            WrapperPropertyGenerator wrapper = generator as WrapperPropertyGenerator;
            if (wrapper != null)
                return new[] { wrapper.Context };
            return generator == null ? new IContextProvider[0] : generator.Children.SelectMany(Wrapped);
        }

        private ContextGenerator Find(string[] path)
        {
            ContextGenerator current = RootGenerator;
            foreach (string name in path ?? new string[0])
            {
                if (current == null) return null;
                current = current.Children.FirstOrDefault(c => c.Name == name);
            }
            return current;
        }

        private PropertyGenerator FindProperty(string[] path)
        {
            PropertyGenerator property = Find(path) as PropertyGenerator;
            if (property == null)
                throw new ArgumentException("No property at " + string.Join("/", path ?? new string[0]), "path");
            return property;
        }

        private void OnGeneratorChanged(ContextProviderEventType type, string[] path, ContextNode node)
        {
            ContextProviderNodeChangedHandler handler = NodeChanged;
            if (handler != null) handler(this, new ContextProviderEventArgs(type, path, node));
        }
    }
}

namespace DecisionsFramework.Design.Properties.Internal
{
    public delegate void ContextGeneratorChangedHandler(ContextProviderEventType type, string[] path, ContextNode node);

    /// <summary>A node of a generator-based context: a category or a property.</summary>
    public abstract partial class ContextGenerator
    {
        public abstract string Name { get; }
        public abstract ContextNode Node { get; }
        public ContextGenerator Parent { get; internal set; }

        public virtual IEnumerable<ContextGenerator> Children
        {
            get { return new ContextGenerator[0]; }
        }

        /// <summary>Raised on the root generator when a generator below it is added or removed.</summary>
        public event ContextGeneratorChangedHandler Changed;

        /// <summary>Names from the root generator (excluded) down to this one.</summary>
        internal string[] GetPath()
        {
            var names = new List<string>();
            for (ContextGenerator g = this; g != null && g.Parent != null; g = g.Parent) names.Insert(0, g.Name);
            return names.ToArray();
        }

        protected void RaiseChanged(ContextProviderEventType type, string[] path, ContextNode node)
        {
            ContextGenerator root = this;
            while (root.Parent != null) root = root.Parent;
            ContextGeneratorChangedHandler handler = root.Changed;
            if (handler != null) handler(type, path, node);
        }
    }

    public abstract partial class PropertyGenerator : ContextGenerator
    {
        public abstract object GetValue();
        public abstract void SetValue(object value);
        public abstract ValidationIssue[] GetInvalidReasons();
        public abstract object GetEditorConfigurationValue(string key);
        public abstract IContextProvider CreateContextForProperty(int? index);

        /// <summary>The provider and path the property's list operations go to.</summary>
        public abstract string[] SourcePath { get; }

        public abstract IEditableContextProvider Editable();
    }

    /// <summary>A category holding sub-categories and properties.</summary>
    public partial class GenericCategoryGenerator : ContextGenerator
    {
        private readonly List<ContextGenerator> children = new List<ContextGenerator>();
        private readonly ContextCategoryNode node;

        public GenericCategoryGenerator(string name)
        {
            node = new ContextCategoryNode { Name = name, DisplayName = name };
        }

        public override string Name
        {
            get { return node.Name; }
        }

        public override ContextNode Node
        {
            get { return node; }
        }

        public override IEnumerable<ContextGenerator> Children
        {
            get { return children.ToArray(); }
        }

        /// <summary>
        /// The category at <paramref name="path"/> below this one, made (with the given index for the
        /// last level) where missing.
        /// </summary>
        public GenericCategoryGenerator EnsureGenericCategory(string[] path, int index)
        {
            GenericCategoryGenerator current = this;
            for (int i = 0; i < (path ?? new string[0]).Length; i++)
            {
                GenericCategoryGenerator next = current.children.OfType<GenericCategoryGenerator>().FirstOrDefault(c => c.Name == path[i]);
                if (next == null)
                {
                    next = new GenericCategoryGenerator(path[i]);
                    if (i == path.Length - 1) next.node.Index = index;
                    current.AddGenerator(next);
                }
                current = next;
            }
            return current;
        }

        public void AddGenerator(ContextGenerator generator)
        {
            generator.Parent = this;
            children.Add(generator);
            RaiseChanged(ContextProviderEventType.NodeAdded, GetPath().Concat(new[] { generator.Name }).ToArray(), generator.Node);
        }

        /// <summary>Removes the generator at <paramref name="path"/> below this one, if there is one.</summary>
        public void RemoveGenerator(string[] path)
        {
            if (path == null || path.Length == 0) return;
            GenericCategoryGenerator parent = this;
            for (int i = 0; i < path.Length - 1 && parent != null; i++)
                parent = parent.children.OfType<GenericCategoryGenerator>().FirstOrDefault(c => c.Name == path[i]);
            if (parent == null) return;
            ContextGenerator generator = parent.children.FirstOrDefault(c => c.Name == path[path.Length - 1]);
            if (generator == null) return;
            string[] fullPath = generator.GetPath();
            parent.children.Remove(generator);
            RaiseChanged(ContextProviderEventType.NodeRemoved, fullPath, generator.Node);
            generator.Parent = null;
        }
    }

    /// <summary>A property of another context provider, shown at a place of this one.</summary>
    public partial class WrapperPropertyGenerator : PropertyGenerator
    {
        private readonly IContextProvider context;
        private readonly string[] path;
        private ContextPropertyNode node;

        public WrapperPropertyGenerator(IContextProvider context, string[] path, ContextPropertyNode node)
        {
            this.context = context;
            this.path = path;
            this.node = node;
            context.NodeChanged += OnContextNodeChanged;
        }

        /// <summary>A change of the wrapped property (e.g. a list's new labels) is a change of this one.</summary>
        private void OnContextNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            if (args.EventType != ContextProviderEventType.NodeChanged || args.Path == null || !args.Path.SequenceEqual(path) || Parent == null)
                return;
            if (args.Node is ContextPropertyNode)
                node = (ContextPropertyNode)args.Node;
            RaiseChanged(ContextProviderEventType.NodeChanged, GetPath(), args.Node);
        }

        public override string Name
        {
            get { return node.Name; }
        }

        public override ContextNode Node
        {
            get { return node; }
        }

        internal IContextProvider Context { get { return context; } }

        public override object GetValue() { return context.GetValue(path); }
        public override void SetValue(object value) { context.SetValue(path, value); }
        public override ValidationIssue[] GetInvalidReasons() { return context.GetInvalidReasons(path); }
        public override object GetEditorConfigurationValue(string key) { return context.GetEditorConfigurationValue(path, key); }

        public override IContextProvider CreateContextForProperty(int? index)
        {
            return index.HasValue ? context.CreateContextForProperty(path, index.Value) : context.CreateContextForProperty(path);
        }

        public override string[] SourcePath
        {
            get { return path; }
        }

        public override IEditableContextProvider Editable()
        {
            IEditableContextProvider editable = context as IEditableContextProvider;
            if (editable == null) throw new NotSupportedException(context.GetType().Name + " does not support this operation.");
            return editable;
        }
    }
}
