/*
 * Wraps a context builder so the context it creates is shown through a regrouped category tree.
 * EditEntityPanelContextBuilder forwards CreateContext to the wrapped builder. When that builder
 * reports its context, it raises its own ContextCreated with an EditEntityPanelContextProvider
 * around it. That provider's root generator reads the wrapped tree once, breadth-first, and places
 * a category that is its parent's only child under its parent's path. After that, it follows
 * NodeChanged to add or remove generators. Categories use the rewritten paths while property
 * wrappers keep the real ones.
 */
namespace NorbeTix.UI.Controls.PropertyGrid.EditEntityPanelContext {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using DecisionsFramework;
	using DecisionsFramework.Design.Properties;
	using DecisionsFramework.Design.Properties.Internal;
	using NorbeTix.UI.Core;

	public sealed class EditEntityPanelContextBuilder : ContextBuilder {
		private ContextBuilder wrapped = null;

		/// <summary>
		/// A null builder throws ArgumentNullException at once; otherwise the subscription made
		/// here is what lets this builder raise ContextCreated at all.
		/// </summary>
		public EditEntityPanelContextBuilder(ContextBuilder wrapped) {
			if (wrapped == null) throw new ArgumentNullException("wrapped");
			this.wrapped = wrapped;
			this.wrapped.ContextCreated += this.OnWrappedContextCreated;
		}

		/// <summary>
		/// Reached through the wrapped builder's ContextCreated; if that builder's Context is still
		/// null nothing is raised, so listeners never get a provider around null.
		/// </summary>
		private void OnWrappedContextCreated(object sender, EventArgs e) {
			IContextProvider wrappedContext = this.wrapped.Context;
			if (wrappedContext == null) return;
			this.OnContextCreated(new EditEntityPanelContextProvider(wrappedContext));
		}

		/// <summary>
		/// Only forwards the request; the created context comes back later through
		/// OnWrappedContextCreated.
		/// </summary>
		public override void CreateContext() {
			this.wrapped.CreateContext();
		}
	}

	public class EditEntityPanelContextGenerator : GenericCategoryGenerator {
		IContextProvider context;

		/// <summary>
		/// Pairs of (real path, path to show it under), one for each category that was the only
		/// child of its parent.
		/// </summary>
		List<Tuple<string[], string[]>> pathOverrides = new List<Tuple<string[], string[]>>();

		public EditEntityPanelContextGenerator(IContextProvider context) : base(String.Empty) {
			if (context == null) throw new ArgumentNullException("context");
			this.context = context;

			Queue<string[]> queue = new Queue<string[]>();
			// A null root list counts as empty, as does a null child list below.
			foreach (var node in this.context.GetRootNodes() ?? new ContextNode[0]) {
				if (!(node is ContextCategoryNode)) continue; // no lonely properties on root
				queue.Enqueue(new[] { node.Name });
			}
			while (queue.Count > 0) {
				var currentPath = queue.Dequeue();
				var nodes = this.context.GetChildrenNodes(currentPath) ?? new ContextNode[0];

				// if only one child and its a category cut into.
				if (nodes.Length == 1 && nodes[0] is ContextCategoryNode) {
					// Example: if category A holds only category B, the override ([A,B] -> [A]) is
					// recorded and [A,B] is walked next. Its property x then lands in category
					// [A], while its wrapper keeps the path [A,B,x].
					string[] newPath = currentPath.Concat(new[] { nodes[0].Name }).ToArray();
					this.pathOverrides.Add(new Tuple<string[], string[]>(newPath, currentPath));
					queue.Enqueue(newPath);
				} else {
					// Children are placed under the rewritten path, but the queue keeps real paths
					// so GetChildrenNodes can still find their children.
					var hackPath = this.HackPath(currentPath);

					foreach (var node in nodes) {
						if (node is ContextCategoryNode) {
							this.EnsureGenericCategory(hackPath.Concat(new[] { node.Name }).ToArray(), ((ContextCategoryNode)node).Index);
							queue.Enqueue(currentPath.Concat(new[] { node.Name }).ToArray());
						} else if (node is ContextPropertyNode) {
							var category = this.EnsureGenericCategory(hackPath, 0);
							category.AddGenerator(new WrapperPropertyGenerator(this.context, currentPath.Concat(new[] { node.Name }).ToArray(), (ContextPropertyNode)node));
						}
					}
				}
			}
			this.context.NodeChanged += this.OnContextNodeChanged;
		}

		private string[] HackPath(string[] path) {
			foreach (var pair in this.pathOverrides) {
				// The first override in the list that matches wins. Its Item1 prefix is replaced
				// by Item2, e.g. [A,B,C] with ([A,B] -> [A]) becomes [A,C].
				if (path.StartsWith(pair.Item1)) {
					string[] newPath = new string[pair.Item2.Length + (path.Length - pair.Item1.Length)];
					Array.Copy(pair.Item2, 0, newPath, 0, pair.Item2.Length);
					Array.Copy(path, pair.Item1.Length, newPath, pair.Item2.Length, newPath.Length - pair.Item2.Length);
					return newPath;
				}
			}
			return path;
		}

		private void OnContextNodeChanged(IContextProvider sender, ContextProviderEventArgs args) {
			// Events from any provider other than the wrapped context are ignored.
			if (sender != this.context) return;

			if (args.EventType == ContextProviderEventType.NodeAdded) {
				string[] path = args.Path;
				// The event's path may end with the added node's own name; that name is cut so the
				// path names the parent.
				if (path != null && path.Length > 0 && path[path.Length - 1] == args.Node.Name) path = path.Take(path.Length - 1).ToArray();
				string[] realPath = path;

				path = this.HackPath(path);

				if (args.Node is ContextCategoryNode) {
					this.EnsureGenericCategory(path.Concat(new[] { args.Node.Name }).ToArray(), ((ContextCategoryNode)args.Node).Index);
				} else if (args.Node is ContextPropertyNode) {
					var category = this.EnsureGenericCategory(path, 0);
					// The wrapper gets the real path so that reads and writes reach the actual
					// property, not the rewritten category path.
					category.AddGenerator(new WrapperPropertyGenerator(this.context, realPath.Concat(new[] { args.Node.Name }).ToArray(), (ContextPropertyNode)args.Node));
				}
			} else if (args.EventType == ContextProviderEventType.NodeRemoved) {
				string[] path = args.Path;
				// A removal is looked up under the rewritten path.
				path = this.HackPath(path);
				this.RemoveGenerator(path);
			}
		}
	}

	public sealed class EditEntityPanelContextProvider : GeneratorBasedContextProvider {
		private IContextProvider context;
		
		/// <summary>
		/// A null context makes the generator's constructor throw ArgumentNullException, so no
		/// provider is built around null.
		/// </summary>
		public EditEntityPanelContextProvider(IContextProvider context) {
			this.context = context;
			this.RootGenerator = new EditEntityPanelContextGenerator(context);
		}

		public override bool IsAsync {
			get {
				return this.context != null && this.context.IsAsync;
			}
		}
	}
}
