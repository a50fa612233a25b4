using System;
using System.Windows;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Common.Mapping.Models {
	/// <summary>
	/// Grouping node of the mapping tree; it implements the linkable interface yet never links, so
	/// drags pass over it as a target.
	/// </summary>
	public sealed class CategoryNode : SilverNodeModelBase<CategoryTree>, IServerNode, ISilverLevelAwareNode, ISilverLinkableNode, IDisposable {

		private ISilverNodeModel parentNode;
		
		public CategoryNode(ISilverNodeModel parent, ContextCategoryNode node, IContextProvider provider, string[] path, bool isOutputTree)
			: base(new CategoryTree(isOutputTree)) {

			this.parentNode = parent;
			// The model is initialized before the server fields are set from the context node.
			this.Model.Initialize(this, provider, path);

			this.ServerIndex = node.Index;
			this.ServerName = node.Name;
			this.Label = node.Name;
		}

		public override string StyleThemeKey {
			get {
				return "Mapping_CategoryNode_WithChildren";
			}
		}

		private string serverName;
		public string ServerName {
			get { return serverName; }
			private set { serverName = value; }
		}

		private int serverIndex;
		public int ServerIndex {
			get { return serverIndex; }
			private set { serverIndex = value; }
		}

		public void ProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args) {
			this.Model.OnProviderNodeChanged(sender, args);
		}

		/// <summary>
		/// Depth counts only level-aware ancestors: the nearest one's level plus one, or 0 when
		/// none exists. Under a root and one category node, this is 1.
		/// </summary>
		public int Level {
			get {
				var parent = this.ParentNode;
				while(parent != null) {
					if(parent is ISilverLevelAwareNode)
						return ((ISilverLevelAwareNode)parent).Level + 1;
					parent = parent.ParentNode;
				}
				return 0;
			}
		}

		public bool IsLevelOdd {
			// Used for alternating row styling; an odd level such as 1 gives true.
			get { return this.Level % 2 == 1; }
		}

		public bool IsLevelEven {
			get { return this.Level % 2 == 0; }
		}

		#region ISilverLinkableNode Members

		/// <summary>
		/// Setters in this region discard their values, so the getters always report unlinked.
		/// </summary>
		public bool IsLinked {
			get { return false; }
			set { /* no implementations as this is not ever supposed to be linked */ }
		}

		public bool IsTarget {
			get { return false; }
			set { /* no implementations as this is not ever supposed to be targeted */ }
		}

		public bool HasLinkedChildren {
			get { return false; }
			set { /* no implementation as this is not ever supposed to be linked */ }
		}

		public bool IsTemporaryLinked {
			set { /* no implementation as this is not ever supposed to be linked */ }
		}

		public string Information {
			get { return Label; }
		}

		public UIElement LinkTarget {
			get { return null; }
		}

		#endregion

		public void Dispose() {
			this.parentNode = null;
		}
	}
}
