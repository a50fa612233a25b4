using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.PropertyGrid.Model;
using NorbeTix.UI.Tree;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
	/// The root of a property grid: the categories and properties of a context provider as a
	/// tree. Category nodes hold the nodes below their path; property nodes host the property's
	/// editor. The tree follows the nodes the provider adds and removes.
	/// </summary>
	public class PropertyGridModel : SilverNodeModelBase<ContextTreeModel>, IContextProviderNode
	{
		public PropertyGridModel(IContextProvider provider)
			: base(new ContextTreeModel(provider, new string[0]))
		{
		}

		public IContextProvider ContextProvider
		{
			get { return this.Model.ContextProvider; }
		}

		/// <summary>
		/// The grid is embedded in another editor: its editors take less room, with their labels
		/// above them rather than beside them.
		/// </summary>
		public bool IsEmbedded
		{
			get { return this.Model.IsEmbedded; }
			set { this.Model.IsEmbedded = value; }
		}
	}

	/// <summary>
	/// The nodes of a context provider below one path, read from the provider when initialized
	/// (off the UI thread, as the provider may call the server) and kept in step with its
	/// NodeChanged events.
	/// </summary>
	public class ContextTreeModel : ISilverTreeAsyncModel, ISilverTreeDynamicModel
	{
		private readonly List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();

		public ContextTreeModel(IContextProvider provider, string[] path)
		{
			this.ContextProvider = provider;
			this.Path = path ?? new string[0];
		}

		public IContextProvider ContextProvider { get; private set; }

		public string[] Path { get; private set; }

		/// <summary>
		/// Whether the nodes belong to an embedded grid (handed on to the nodes made here).
		/// </summary>
		public bool IsEmbedded { get; set; }

		public ISilverNodeModel[] Nodes
		{
			get
			{
				lock (this.nodes)
					return this.nodes.ToArray();
			}
		}

		public bool IsInitialized { get; private set; }

		public event EventHandler Initialized;
		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;
		public event SilverTreeModelEventHandler NodeAdded;
		public event SilverTreeModelEventHandler NodeRemoved;

		public void Initialize()
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(this.Initialize);
				return;
			}
			try
			{
				ContextNode[] contextNodes = (this.Path.Length == 0 ? this.ContextProvider.GetRootNodes() : this.ContextProvider.GetChildrenNodes(this.Path)) ?? new ContextNode[0];
				lock (this.nodes)
				{
					this.nodes.Clear();
					this.nodes.AddRange(contextNodes.Select(this.CreateNode).Where(n => n != null));
				}
				this.ContextProvider.NodeChanged += this.OnContextNodeChanged;
				this.IsInitialized = true;
			}
			catch (Exception ex)
			{
				if (this.InitializeError != null)
					this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));
				return;
			}
			// Raised on the UI thread, as the tree's other models do.
			SilverDispatcher.Send(() =>
			{
				EventHandler handler = this.Initialized;
				if (handler != null)
					handler(this, EventArgs.Empty);
			});
		}

		private ISilverNodeModel CreateNode(ContextNode node)
		{
			string[] path = this.Path.Concat(new[] { node.Name }).ToArray();
			if (node is ContextPropertyNode)
				return new ContextPropertyNodeModel(this.ContextProvider, path, (ContextPropertyNode)node) { IsEmbedded = this.IsEmbedded };
			ContextCategoryNodeModel category = new ContextCategoryNodeModel(this.ContextProvider, path, node);
			category.Model.IsEmbedded = this.IsEmbedded;
			return category;
		}

		/// <summary>
		/// The path of the parent of an event's node (providers give the node's own path or its
		/// parent's).
		/// </summary>
		internal static string[] GetParentPath(ContextProviderEventArgs args)
		{
			return args.Path.Length > 0 && args.Path[args.Path.Length - 1] == args.Node.Name ? args.Path.Take(args.Path.Length - 1).ToArray() : args.Path;
		}

		/// <summary>
		/// A node added to or removed from this model's path (events for other paths are left to
		/// the models of those paths).
		/// </summary>
		private void OnContextNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
		{
			if (args.Node == null || args.Path == null)
				return;
			if (!GetParentPath(args).SequenceEqual(this.Path, StringComparer.OrdinalIgnoreCase))
				return;
			if (args.EventType == ContextProviderEventType.NodeAdded)
			{
				ISilverNodeModel node = this.CreateNode(args.Node);
				int index;
				lock (this.nodes)
				{
					this.nodes.Add(node);
					index = this.nodes.Count - 1;
				}
				if (this.NodeAdded != null)
					this.NodeAdded(this, new SilverTreeModelEventArgs(node, index));
			}
			else if (args.EventType == ContextProviderEventType.NodeRemoved)
			{
				ISilverNodeModel removed;
				int index;
				lock (this.nodes)
				{
					removed = this.nodes.OfType<IContextNode>().FirstOrDefault(n => string.Equals(n.Name, args.Node.Name, StringComparison.OrdinalIgnoreCase));
					index = this.nodes.IndexOf(removed);
					if (index >= 0)
						this.nodes.RemoveAt(index);
				}
				if (index < 0)
					return;
				if (removed is IEditorHostNode)
					((IEditorHostNode)removed).NodeRemoved();
				if (this.NodeRemoved != null)
					this.NodeRemoved(this, new SilverTreeModelEventArgs(removed, index));
			}
		}
	}

	/// <summary>
	/// A category of a property grid, holding the nodes below it.
	/// </summary>
	public class ContextCategoryNodeModel : SilverNodeModelBase<ContextTreeModel>, IContextNode
	{
		public ContextCategoryNodeModel(IContextProvider provider, string[] path, ContextNode node)
			: base(new ContextTreeModel(provider, path))
		{
			this.ContextNode = node;
			this.Label = node.Name;
			this.IsSelectable = false;
		}

		public string Name
		{
			get { return this.ContextNode.Name; }
		}

		public ContextNode ContextNode { get; private set; }

		public void Update(ContextNode node)
		{
			this.ContextNode = node;
			this.Label = node.Name;
		}

		public int CompareTo(ContextNode other)
		{
			return other == null ? 1 : string.Compare(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>
	/// A property of a property grid: a leaf that hosts the property's editor.
	/// </summary>
	public class ContextPropertyNodeModel : SilverNodeModelBase<ContextTreeModel>, IContextNode, IEditorHostNode, ISilverUINodeModel
	{
		public ContextPropertyNodeModel(IContextProvider provider, string[] path, ContextPropertyNode node)
			: base(null)
		{
			this.ContextProvider = provider;
			this.NodeInformation = new PropertyNodeInformation(path, node);
			this.Label = node.Name;
		}

		public override ISilverTreeModel Children
		{
			get { return null; }
		}

		public string Name
		{
			get { return this.NodeInformation.PropertyNode.Name; }
		}

		public ContextNode ContextNode
		{
			get { return this.NodeInformation.PropertyNode; }
		}

		public IContextProvider ContextProvider { get; private set; }

		public PropertyNodeInformation NodeInformation { get; private set; }

		/// <summary>
		/// The property is shown in an embedded grid: its editor's label goes above it.
		/// </summary>
		public bool IsEmbedded { get; set; }

		/// <summary>
		/// The host of the property's editor (set by the host when the view makes it).
		/// </summary>
		public EditorHost Editor { get; private set; }

		public void Update(ContextNode node)
		{
			if (node is ContextPropertyNode)
				this.NodeInformation.PropertyNode = (ContextPropertyNode)node;
		}

		public int CompareTo(ContextNode other)
		{
			return other == null ? 1 : string.Compare(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);
		}

		public void SetEditor(EditorHost host)
		{
			this.Editor = host;
		}

		/// <summary>
		/// The tree made the node's view: it shows the property's editor (the host sets itself here).
		/// </summary>
		public void SetView(System.Windows.UIElement element)
		{
			((System.Windows.Controls.ContentControl)element).Content = new EditorHost(this, this.IsEmbedded);
		}

		public void NodeRemoved()
		{
			this.Editor = null;
		}
	}
}
