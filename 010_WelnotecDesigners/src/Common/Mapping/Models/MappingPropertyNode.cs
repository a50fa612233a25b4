using System;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Common.Mapping.Models
{
	/// <summary>
	/// A plain property of the mapping context (one that is no mapping field), shown as a leaf that
	/// hosts the property's editor, like a property grid row.
	/// </summary>
	public sealed class MappingPropertyNode : SilverNodeModelBase<DummyTreeModel>, IServerNode, IEditorHostNode, ISilverUINodeModel, IDisposable
	{
		public MappingPropertyNode(ISilverNodeModel parent, IContextProvider provider, PropertyNodeInformation information)
			: base(new DummyTreeModel())
		{
			if (information == null)
				throw new ArgumentNullException("information");

			this.ParentNode = parent;
			this.ContextProvider = provider;
			this.NodeInformation = information;
			this.Label = string.IsNullOrEmpty(information.PropertyNode.DisplayName) ? information.PropertyNode.Name : information.PropertyNode.DisplayName;
			this.IsSelectable = false;
		}

		/// <summary>
		/// The tree's view of this node shows the property's editor.
		/// </summary>
		public void SetView(System.Windows.UIElement element)
		{
			((System.Windows.Controls.ContentControl)element).Content = new EditorHost(this);
		}

		public override string StyleThemeKey
		{
			get { return "Mapping_PropertyNode"; }
		}

		public string ServerName
		{
			get { return this.NodeInformation.PropertyNode.Name; }
		}

		public int ServerIndex
		{
			get { return this.NodeInformation.PropertyNode.Order; }
		}

		public IContextProvider ContextProvider { get; private set; }

		public PropertyNodeInformation NodeInformation { get; private set; }

		public EditorHost Editor { get; private set; }

		/// <summary>
		/// A change of this property's own node (same path) updates the node it shows.
		/// </summary>
		public void ProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
		{
			if (args.EventType != ContextProviderEventType.NodeChanged || args.Path == null || args.Path.Length != this.NodeInformation.NodePath.Length)
				return;
			for (int i = 0; i < args.Path.Length; i++)
				if (args.Path[i] != this.NodeInformation.NodePath[i])
					return;

			if (args.Node is ContextPropertyNode)
				this.NodeInformation.PropertyNode = (ContextPropertyNode)args.Node;
		}

		public void SetEditor(EditorHost host)
		{
			this.Editor = host;
		}

		public void NodeRemoved()
		{
			this.Editor = null;
		}

		public void Dispose()
		{
			this.Editor = null;
			this.ContextProvider = null;
		}
	}
}
