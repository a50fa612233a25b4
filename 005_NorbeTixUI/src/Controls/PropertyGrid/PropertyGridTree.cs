/*
 * A tree-based property editor that implements IObjectEditor. The provider overload stores the
 * context and editor information. It then wraps the provider in a PropertyGridModel, copies
 * IsEmbedded onto it, and passes it to the model overload. That overload picks the tree's root.
 * When HideTopLevelGroup is set, it first waits for asynchronous children to finish initializing.
 * The IObjectEditor members return the stored values, and ContextProvider is read from the current
 * root node. HideTopLevelGroup and IsEmbedded are read during Initialize, so set them before
 * calling it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.PropertyGrid.Model;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	public sealed class PropertyGridTree : SilverTree, IObjectEditor
	{
		private NorbeTix.UI.Contexts.ISilverContext editorSilverContext = null;
		private EditorInformation editorInformation = null;

		bool _hideTopLevelGroup = false;
		bool _isEmbedded = false;

		public PropertyGridTree()
		{
			IsTabStop = false;
			ThemeManager.SetStyleKey(this, "PropertyGrid_OnDark");
			AutoExpandNewNodes = true;
		}

		public PropertyGridTree(string styleKey)
		{
			IsTabStop = false;
			ThemeManager.SetStyleKey(this, styleKey ?? "PropertyGrid_OnDark");
			AutoExpandNewNodes = true;
		}

		public PropertyGridTree(Style style) 
		{
			if (style == null)
			{
				ThemeManager.SetStyleKey(this, "PropertyGrid_OnDark");
			}
			else
			{
				this.Style = style;
			}

			IsTabStop = false;
			AutoExpandNewNodes = true;
		}

		#region Properties

		public bool HideTopLevelGroup { get { return _hideTopLevelGroup; } set { _hideTopLevelGroup = value; } }
		public bool IsEmbedded { get { return _isEmbedded; } set { _isEmbedded = value; } }

		#endregion


		NorbeTix.UI.Contexts.ISilverContext IObjectEditor.SilverContext 
		{
			get
			{
				return this.editorSilverContext;
			}
		}

		IContextProvider IObjectEditor.ContextProvider
		{
			get
			{
				// The root may be a child group rather than the model passed in, so this asks
				// whichever node became root; a root that is not an IContextProviderNode yields
				// null.
				return (this.RootModelNode != null && this.RootModelNode is IContextProviderNode) 
					? ((IContextProviderNode)this.RootModelNode).ContextProvider 
					: null;
			}
		}

		DecisionsFramework.Design.Properties.EditorInformation IObjectEditor.EditorInformation
		{
			get { return this.editorInformation; }
		}

		/// <summary>
		/// Both accessors discard the handler, so subscribers to Completed are never called by this
		/// editor.
		/// </summary>
		event Action<IObjectEditor> IObjectEditor.Completed { add { } remove { } }

		public void Initialize(NorbeTix.UI.Contexts.ISilverContext context, DecisionsFramework.Design.Properties.IContextProvider provider, DecisionsFramework.Design.Properties.EditorInformation information)
		{
			this.editorSilverContext = context;
			this.editorInformation = information;

			// IsEmbedded is copied at this moment; changing the property afterwards does not reach
			// this model.
			this.Initialize(new PropertyGridModel(provider)
			{
				IsEmbedded = this.IsEmbedded
			});
		}

		public void Initialize(NorbeTix.UI.Tree.ISilverNodeModel model)
		{
			if (HideTopLevelGroup)
			{
				// Subscribing before calling Initialize means setup still runs if the async model
				// raises Initialized during that call.
				if (model.Children is ISilverTreeAsyncModel && !((ISilverTreeAsyncModel)model.Children).IsInitialized)
				{
					(model.Children as ISilverTreeAsyncModel).Initialized += delegate(object sender, EventArgs e) { SetupPropertyGrid(model); };
					((ISilverTreeAsyncModel)model.Children).Initialize();
				}
				else
				{
					SetupPropertyGrid(model);
				}
			}
			else
			{
				SetupPropertyGrid(model);
			}
		}

		private void SetupPropertyGrid(ISilverNodeModel nodeModel)
		{
			// With exactly one top-level group, that group becomes the root and its header is
			// hidden; with zero or several groups the whole model stays root.
			if (HideTopLevelGroup && nodeModel.Children.Nodes.Length == 1)
			{
				this.RootModelNode = nodeModel.Children.Nodes[0];
			}
			else
			{
				this.RootModelNode = nodeModel;
			}
		}
	}

	public sealed class PropertyNodeInformation
	{
		private string[] nodePath;
		private ContextPropertyNode propertyNode;

		public string[] NodePath { get { return nodePath; } private set { nodePath = value; } }
		public ContextPropertyNode PropertyNode { get { return propertyNode; } set { propertyNode = value; } }

		public PropertyNodeInformation(string[] path, ContextPropertyNode node)
		{
			// An empty array is rejected too and reported as ArgumentNullException, the same as
			// null.
			if (path == null || path.Length == 0)
			{
				throw new ArgumentNullException("path");
			}

			if (node == null)
			{
				throw new ArgumentNullException("node");
			}

			this.NodePath = path;
			this.PropertyNode = node;
		}

	}
}
