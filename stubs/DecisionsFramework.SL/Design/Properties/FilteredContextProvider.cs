// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a context provider that
// shows another provider's context with some of its properties hidden. The filter is asked for each node
// path; values, validation, list edits and submitting go to the wrapped provider.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DecisionsFramework.Design.Properties
{
    public partial class FilteredContextProvider : IContextProvider, IEditableContextProvider
    {
        private readonly Func<IContextProvider, string[], bool> filter;
        private readonly IContextProvider provider;

        /// <param name="filter">True keeps the node at the path; null keeps every node.</param>
        /// <param name="provider">The provider whose context is shown.</param>
        /// <param name="filterSubContexts">Whether contexts created for a property are filtered too (with the
        /// property's path in front of theirs, so the filter sees full paths).</param>
        public FilteredContextProvider(Func<IContextProvider, string[], bool> filter, IContextProvider provider, bool filterSubContexts)
        {
            if (provider == null) throw new ArgumentNullException("provider");
            this.filter = filter;
            this.provider = provider;
            this.FilterSubContexts = filterSubContexts;
            this.provider.NodeChanged += (sender, args) =>
            {
                if (this.NodeChanged != null && this.Keeps(args == null ? null : args.Path))
                    this.NodeChanged(this, args);
            };
            this.provider.BeforeSubmit += sender =>
            {
                if (this.BeforeSubmit != null)
                    this.BeforeSubmit(this);
            };
        }

        public bool FilterSubContexts { get; private set; }

        /// <summary>The provider whose context is shown.</summary>
        public IContextProvider InnerProvider
        {
            get { return this.provider; }
        }

        public string ContextID
        {
            get { return this.provider.ContextID; }
        }

        public bool IsAsync
        {
            get { return this.provider.IsAsync; }
        }

        public event ContextProviderNodeChangedHandler NodeChanged;
        public event ContextProviderSubmitHandler BeforeSubmit;

        private bool Keeps(string[] path)
        {
            return this.filter == null || this.filter(this.provider, path ?? new string[0]);
        }

        private ContextNode[] Filter(string[] parentPath, ContextNode[] nodes)
        {
            if (nodes == null)
                return null;
            string[] parent = parentPath ?? new string[0];
            return nodes.Where(n => n != null && this.Keeps(parent.Concat(new[] { n.Name }).ToArray())).ToArray();
        }

        public ContextNode[] GetRootNodes()
        {
            return this.Filter(null, this.provider.GetRootNodes());
        }

        public ContextNode[] GetChildrenNodes(string[] path)
        {
            return this.Filter(path, this.provider.GetChildrenNodes(path));
        }

        public object GetValue(string[] path)
        {
            return this.provider.GetValue(path);
        }

        public void SetValue(string[] path, object value)
        {
            this.provider.SetValue(path, value);
        }

        public ValidationIssue[] GetInvalidReasons(string[] path)
        {
            return this.provider.GetInvalidReasons(path);
        }

        public object GetEditorConfigurationValue(string[] path, string key)
        {
            return this.provider.GetEditorConfigurationValue(path, key);
        }

        public T GetEditorConfigurationValue<T>(string[] path, string key)
        {
            return this.provider.GetEditorConfigurationValue<T>(path, key);
        }

        public IContextProvider CreateContextForProperty(string[] path)
        {
            return this.WrapSubContext(path, this.provider.CreateContextForProperty(path));
        }

        public IContextProvider CreateContextForProperty(string[] path, int index)
        {
            return this.WrapSubContext(path, this.provider.CreateContextForProperty(path, index));
        }

        public IDictionary<string, object> GetEditorConfiguration(string[] path)
        {
            return this.provider.GetEditorConfigurationValue(path);
        }

        public IContextProvider AddValueAndCreateContext(string[] path, string itemType)
        {
            return this.WrapSubContext(path, ContextProviderExtenders.Editable(this.provider).AddValueAndCreateContext(path, itemType));
        }

        public void RemoveValue(string[] path, int index)
        {
            this.provider.RemoveValue(path, index);
        }

        public void MoveValueUp(string[] path, int index)
        {
            this.provider.MoveValueUp(path, index);
        }

        public void MoveValueDown(string[] path, int index)
        {
            this.provider.MoveValueDown(path, index);
        }

        private IContextProvider WrapSubContext(string[] path, IContextProvider context)
        {
            if (context == null || !this.FilterSubContexts || this.filter == null)
                return context;
            string[] prefix = path ?? new string[0];
            return new FilteredContextProvider((p, subPath) => this.filter(p, prefix.Concat(subPath ?? new string[0]).ToArray()), context, true);
        }

        public void Submit()
        {
            this.provider.Submit();
        }
    }
}
