using System;
using System.Linq;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Designers.Common.Mapping.Models
{
	/// <summary>
	/// Category level built from a context provider path; children come from the root nodes when
	/// the path is null or empty.
	/// </summary>
	public class CategoryTree : DynamicCategoryBase, IDisposable
	{
		protected ISilverNodeModel parent;
		protected IContextProvider provider;
		protected string[] path;
	    private bool isOutputTree;

        public CategoryTree(bool isOutputTree)
	    {
	        this.isOutputTree = isOutputTree;
	    }

        /// <summary>
		/// Initialize this model.
		/// </summary>
		/// <param name="parent">The parent node.</param>
		/// <param name="provider">The context provider to use.</param>
		/// <param name="path">The path of this node.</param>
		internal void Initialize(ISilverNodeModel parent, IContextProvider provider, string[] path)
		{
			this.parent = parent;
			this.provider = provider;
			this.path = path;

			var nodes = this.FilterNodes(path == null || path.Length == 0 ? provider.GetRootNodes() : provider.GetChildrenNodes(path));

			if (nodes == null || nodes.Length == 0)
				return;

			// From here on a null path is treated as empty, so child paths start with the child's
			// own name.
			path = path ?? new string[0];

			foreach (var n in nodes)
			{
				// A null entry ends loading, so nodes after it are never added.
				if (n == null)
					return;

				var p = path.Concat(new[] { n.Name }).ToArray();

                // Initial nodes are appended in provider order without AddNode's ordering.
                this.nodes.Add(MappingCategoryFactory.CreateNode(parent, provider, p, n, isOutputTree));
			}
		}

		/// <summary>
		/// A hook that can be used to filter the context nodes prior to use.
		/// </summary>
		/// <param name="nodes">The nodes provided by the context.</param>
		/// <returns>The nodes to use.</returns>
		protected virtual ContextNode[] FilterNodes(ContextNode[] nodes)
		{
			return nodes;
		}
        
		/// <summary>
		/// On a change notification from the provider.
		/// </summary>
		/// <param name="sender">The provider</param>
		/// <param name="args">The arguments.</param>
		internal virtual void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
		{
			// Only paths of two or more parts are handled, since the parent is the path minus its
			// last part, e.g. {A, B, C} belongs to {A, B}.
			if (args.Path == null || args.Path.Length <= 1)
				return;

			// Take all the paths for this node and then 1 off the end
			// i.e. The node {A, B, C} is the child of {A, B}
			if (!ArrayUtilities.AreEqual(this.path, args.Path.Take(args.Path.Length - 1)))
				return;

			if (args.EventType == ContextProviderEventType.Add)
			{
				// An add for a name already present is ignored, so repeated notifications do not
				// create duplicates.
				if (this.nodes.OfType<IServerNode>().FirstOrDefault(n => n.ServerName == args.Node.Name) != null)
					return;

				this.AddNode(MappingCategoryFactory.CreateNode(parent, provider, args.Path, args.Node, isOutputTree));
			}
			else if (args.EventType == ContextProviderEventType.Remove)
			{
				var node = this.nodes.OfType<IServerNode>().FirstOrDefault(n => n.ServerName == args.Node.Name);
				if (node != null)
					this.nodes.Remove(node);
			}
		}

        #region Disposable

        /// <summary>
        /// Dispose this object.
        /// </summary>
        public void Dispose()
        {
            this.parent = null;
            this.provider = null;
        }

        #endregion
    }
}
