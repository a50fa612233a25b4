using System;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Common.Mapping.Models
{
	/// <summary>
	/// Root of a mapping tree. Its model creates the mapping context through the given builder the
	/// first time the tree expands it, then lists the context's root nodes.
	/// </summary>
	public sealed class MappingRootNode : SilverNodeModelBase<MappingRootTree>, IDisposable
	{
		/// <param name="isOrdered">True for the output mapping tree (MappingOutputPart), false for the input one.</param>
		public MappingRootNode(ISilverNodeModel parent, ContextBuilder builder, bool isOrdered)
			: base(new MappingRootTree(builder, isOrdered))
		{
			this.ParentNode = parent;
			this.Model.Owner = this;
			this.IsSelectable = false;
		}

		public void Dispose()
		{
			this.Model.Dispose();
		}
	}

	/// <summary>
	/// Category level of the mapping root: loads asynchronously from the built context and hands
	/// every change the context reports to the server nodes of the whole tree.
	/// </summary>
	public sealed class MappingRootTree : CategoryTree, ISilverTreeAsyncModel, IDisposable
	{
		private ContextBuilder builder;
		private bool initializing;

		internal MappingRootTree(ContextBuilder builder, bool isOutputTree)
			: base(isOutputTree)
		{
			if (builder == null)
				throw new ArgumentNullException("builder");
			this.builder = builder;
		}

		internal ISilverNodeModel Owner { get; set; }

		/// <summary>
		/// The mapping context; null until the builder has created it.
		/// </summary>
		public IContextProvider Provider { get; private set; }

		public bool IsInitialized { get; private set; }

		public event EventHandler Initialized;

		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		/// <summary>
		/// Raised once the context exists (possibly on a background thread).
		/// </summary>
		public event Action<IContextProvider> ContextProviderCreated;

		public void Initialize()
		{
			if (this.IsInitialized || this.initializing || this.builder == null)
				return;

			this.initializing = true;
			this.builder.ContextCreated += this.OnContextCreated;
			try
			{
				this.builder.CreateContext();
			}
			catch (Exception ex)
			{
				this.builder.ContextCreated -= this.OnContextCreated;
				this.initializing = false;
				EventHandler<SilverTreeAsyncModelErrorArgs> error = this.InitializeError;
				if (error != null)
					error(this, new SilverTreeAsyncModelErrorArgs(ex));
			}
		}

		private void OnContextCreated(object sender, EventArgs e)
		{
			ContextBuilder source = (ContextBuilder)sender;
			source.ContextCreated -= this.OnContextCreated;

			this.Provider = source.Context;
			try
			{
				this.Initialize(this.Owner, this.Provider, null);
				this.Provider.NodeChanged += this.OnContextNodeChanged;
			}
			catch (Exception ex)
			{
				this.initializing = false;
				EventHandler<SilverTreeAsyncModelErrorArgs> error = this.InitializeError;
				if (error != null)
					error(this, new SilverTreeAsyncModelErrorArgs(ex));
				return;
			}

			this.initializing = false;
			this.IsInitialized = true;

			Action<IContextProvider> created = this.ContextProviderCreated;
			if (created != null)
				created(this.Provider);

			EventHandler initialized = this.Initialized;
			if (initialized != null)
				initialized(this, EventArgs.Empty);
		}

		/// <summary>
		/// Each level checks itself whether the change is about one of its children.
		/// </summary>
		private void OnContextNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
		{
			this.OnProviderNodeChanged(sender, args);
			foreach (ISilverNodeModel node in this.Nodes)
				NotifyServerNodes(node, sender, args);
		}

		private static void NotifyServerNodes(ISilverNodeModel node, IContextProvider sender, ContextProviderEventArgs args)
		{
			if (node is IServerNode)
				((IServerNode)node).ProviderNodeChanged(sender, args);

			ISilverTreeModel children = node.Children;
			if (children == null || children.Nodes == null)
				return;
			foreach (ISilverNodeModel child in children.Nodes)
				NotifyServerNodes(child, sender, args);
		}

		public new void Dispose()
		{
			if (this.Provider != null)
				this.Provider.NodeChanged -= this.OnContextNodeChanged;
			if (this.builder != null)
				this.builder.ContextCreated -= this.OnContextCreated;
			this.builder = null;
			base.Dispose();
		}
	}
}
