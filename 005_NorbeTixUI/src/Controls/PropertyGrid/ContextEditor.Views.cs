using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.SL;
using NorbeTix.UI.Tree;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
	/// The view EditorType names: Tab shows each top-level group of the context on a tab of its
	/// own, Horizontal the groups side by side, Expanded one under another at their full height
	/// and ScrollViewer the same in a scroll viewer; Simple and SimpleProperties list the
	/// properties alone, without their categories; ActionStepEditor shows the property tree
	/// without its top-level group; every other type shows the property tree (without its
	/// top-level group when HideFirstLevel).
	/// </summary>
	public partial class ContextEditor
	{
		private FrameworkElement CreateTypedView(IContextProvider current)
		{
			switch (this.EditorType)
			{
				case PropertyEditorType.Tab:
					return WithGroups(new TabControl(), current, (tabs, node, grid) => tabs.Items.Add(new TabItem { Header = node.Label, Content = grid }));
				case PropertyEditorType.Horizontal:
					return WithGroups(new System.Windows.Controls.Primitives.UniformGrid { Rows = 1 }, current, (columns, node, grid) => columns.Children.Add(grid));
				case PropertyEditorType.Expanded:
					return WithGroups(new StackPanel(), current, (stack, node, grid) => stack.Children.Add(grid));
				case PropertyEditorType.ScrollViewer:
					return new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = WithGroups(new StackPanel(), current, (stack, node, grid) => stack.Children.Add(grid)) };
				case PropertyEditorType.Simple:
				case PropertyEditorType.SimpleProperties:
					return CreatePropertiesView(current);
			}
			PropertyGridTree tree = new PropertyGridTree { HideTopLevelGroup = this.HideFirstLevel || this.EditorType == PropertyEditorType.ActionStepEditor };
			tree.Initialize(null, current, null);
			return tree;
		}

		/// <summary>
		/// Reads the context's top-level nodes off the UI thread, then hands add a property tree
		/// of each, in order, to place in the host; as the property tree does, top-level nodes the
		/// context adds later are handed on too, and the tree of a removed one leaves the host.
		/// </summary>
		private static T WithGroups<T>(T host, IContextProvider current, Action<T, ISilverNodeModel, PropertyGridTree> add) where T : FrameworkElement
		{
			PropertyGridModel model = new PropertyGridModel(current);
			Dictionary<ISilverNodeModel, PropertyGridTree> grids = new Dictionary<ISilverNodeModel, PropertyGridTree>();
			Action<ISilverNodeModel> addGroup = node =>
			{
				if (grids.ContainsKey(node))
					return;
				PropertyGridTree grid = new PropertyGridTree();
				grid.Initialize(node);
				grids[node] = grid;
				add(host, node, grid);
			};
			model.Model.Initialized += (s, e) => SilverDispatcher.Send(() =>
			{
				foreach (ISilverNodeModel node in model.Model.Nodes)
					addGroup(node);
			});
			model.Model.NodeAdded += (s, e) => SilverDispatcher.Send(() => addGroup(e.Node));
			model.Model.NodeRemoved += (s, e) => SilverDispatcher.Send(() =>
			{
				PropertyGridTree grid;
				if (!grids.TryGetValue(e.Node, out grid))
					return;
				grids.Remove(e.Node);
				if (grid.Parent is TabItem)
					(host as TabControl).Items.Remove(grid.Parent);
				else
					((Panel)grid.Parent).Children.Remove(grid);
				grid.Dispose();
			});
			model.Model.InitializeError += (s, e) => SilverDispatcher.Send(() => SilverErrorPopup.ShowExeption("Error creating context provider model.", e.Error));
			model.Model.Initialize();
			return host;
		}

		/// <summary>
		/// Every property of the context, read off the UI thread, one under the other with its
		/// label; categories are walked through and not shown. Then the list follows the nodes the
		/// context adds and removes, as the property tree does.
		/// </summary>
		private static FrameworkElement CreatePropertiesView(IContextProvider current)
		{
			StackPanel list = new StackPanel();
			SilverDispatcher.StartSafeThread(() =>
			{
				List<KeyValuePair<string[], ContextPropertyNode>> properties = new List<KeyValuePair<string[], ContextPropertyNode>>();
				VisitProperties(current, new string[0], current.GetRootNodes(), false, (path, node) => properties.Add(new KeyValuePair<string[], ContextPropertyNode>(path, node)));
				SilverDispatcher.Send(() =>
				{
					foreach (KeyValuePair<string[], ContextPropertyNode> property in properties)
						list.Children.Add(CreatePropertyRow(current, property.Key, property.Value));
					current.NodeChanged += (sender, args) => SilverDispatcher.Send(() => OnPropertiesNodeChanged(current, list, args));
				});
			});
			return new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = list };
		}

		private static EditorHost CreatePropertyRow(IContextProvider current, string[] path, ContextPropertyNode node)
		{
			return new EditorHost(new ContextPropertyNodeModel(current, path, node)) { Margin = new Thickness(4, 2, 4, 2) };
		}

		/// <summary>
		/// The properties of an added node (itself, or those below an added category) go after the
		/// last row below its parent path (at the end when there is none); the rows at or below a
		/// removed node's path leave the list.
		/// </summary>
		private static void OnPropertiesNodeChanged(IContextProvider current, StackPanel list, ContextProviderEventArgs args)
		{
			if (args.Node == null || args.Path == null)
				return;
			string[] parent = ContextTreeModel.GetParentPath(args);
			List<EditorHost> rows = list.Children.OfType<EditorHost>().ToList();
			Func<string[], Predicate<EditorHost>> below = path => row => row.Node.NodeInformation.NodePath.Take(path.Length).SequenceEqual(path, StringComparer.OrdinalIgnoreCase);
			if (args.EventType == ContextProviderEventType.NodeAdded)
			{
				int last = rows.FindLastIndex(below(parent));
				int index = last < 0 ? rows.Count : last + 1;
				VisitProperties(current, parent, new[] { args.Node }, false, (path, node) => list.Children.Insert(index++, CreatePropertyRow(current, path, node)));
			}
			else if (args.EventType == ContextProviderEventType.NodeRemoved)
			{
				foreach (EditorHost row in rows.FindAll(below(parent.Concat(new[] { args.Node.Name }).ToArray())))
				{
					list.Children.Remove(row);
					row.Node.NodeRemoved();
				}
			}
		}

		/// <summary>
		/// Calls visit with each property node below the path and its path; categories are walked
		/// through, and the properties' own nodes too when intoProperties.
		/// </summary>
		private static void VisitProperties(IContextProvider provider, string[] parentPath, ContextNode[] nodes, bool intoProperties, Action<string[], ContextPropertyNode> visit)
		{
			foreach (ContextNode node in nodes ?? new ContextNode[0])
			{
				if (node == null)
					continue;
				string[] path = parentPath.Concat(new[] { node.Name }).ToArray();
				if (node is ContextPropertyNode)
					visit(path, (ContextPropertyNode)node);
				if (intoProperties || !(node is ContextPropertyNode))
					VisitProperties(provider, path, provider.GetChildrenNodes(path), intoProperties, visit);
			}
		}
	}
}
