/*
 * Wraps a QuickAddTreeNode as a tree node model. It passes the node's label and favorite data
 * through and picks favorite actions by item type. Once its view is shown to be provided a
 * FlowQuickAddFirstPage, either at once or on the view's first Loaded event, it remembers that
 * view and switches to the quick add leaf theme. Text boxes and buttons from each processed
 * template then drive the page: Enter submits "Add Default", the link button calls SetupStep, and
 * OverrideName reads the typed step name back.
 */
using System;
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Designers.Flows.Toolbox;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DecisionsFramework.Design.Flow.Service.StepFactories;
using Welnotec.Controls;
using NorbeTix.UI.Controls.Timber;

namespace Welnotec.Designers.Flows.QuickAdd
{
	/// <summary>
	/// Interface for QuickAddCreationNode
	/// </summary>
	public interface IQuickAddCreationNode
	{
		/// <summary>
		/// Provides a way to get direct access to the underlying object
		/// </summary>
		QuickAddTreeNode Node { get; }
	}

	/// <summary>
	/// Concrete Implementation of Tree Node for quick add items
	/// </summary>
	public class QuickAddCreationNodeModel : SilverNodeModelBase<DummyTreeModel>, IQuickAddCreationNode, ISilverNodeFavoriteModel, ISilverUINodeModel, ISilverNodeModelWithProcessOfTemplate, IFlowStepNameOverrideNode
	{
		/// <summary>
		/// Backing Node
		/// </summary>
		QuickAddTreeNode quick = null;
        /// <summary>
        /// When set and the node is not in quick add mode, the leaf uses the search theme key.
        /// </summary>
        bool flowSearchMode = false;

		/// <summary>
		/// Set once a FlowQuickAddFirstPage is found for the view; the key and click handlers do
		/// nothing until then.
		/// </summary>
		bool isQuickAdd = false;
		/// <summary>
		/// Each list grows by one entry for each ProcessTemplate call that finds the named part, so
		/// one model can collect parts from several templates.
		/// </summary>
		List<TextBox> txtStepName = new List<TextBox>();
        List<ButtonBase> btnAction = new List<ButtonBase>();
		/// <summary>
		/// The view found to have a quick add page; OverrideName only reads the text box that is
		/// provided this same node.
		/// </summary>
		SilverNode node = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="node"></param>
        public QuickAddCreationNodeModel(QuickAddTreeNode node, bool flowSearchMode=false)
			: base(new DummyTreeModel())
		{
			if (node == null)
				throw new ArgumentNullException("node");

			this.Label = (this.quick = node).Label;
            this.flowSearchMode = flowSearchMode;
		}


		/// <summary>
		/// Provides a way to get direct access to the underlying data segment
		/// </summary>
		public QuickAddTreeNode Node
		{
			get { return this.quick; }
		}

		public bool CanBeFavorite
		{
			get { return this.quick.CanBeFavorite; }
		}

		public bool IsFavorite
		{
			get { return this.quick.IsFavorite; }
		}

        public BaseActionType[] GetFavoriteActions()
		{
			// Toolbox branches ask for the flow toolbox header's actions; every other item type
			// uses the entity picker header's actions, both keyed by the node id.
			if (this.quick.ItemType == FlowStepToolboxItemType.ToolboxBranch)
				return SilverServices.FolderService.GetActionsForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof(ActionsForFlowToolboxHeader).FullName, this.quick.NodeId);
			else
				return SilverServices.FolderService.GetActionsForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof(ActionsForEntityPickerHeader).FullName, this.quick.NodeId);
		}
		public void SetView(UIElement element)
		{
			SilverNode node = element as SilverNode;
			if (node == null)
				return;

			FlowQuickAddFirstPage gate = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<FlowQuickAddFirstPage>(node);
			if (gate != null)
			{
				this.node = node;
				isQuickAdd = true;

				OnPropertyChanged("LeafStyleThemeKey");
			}
			else
			{
				// When no page is found yet, the check is retried once on Loaded; only that path
				// also subscribes to the node's Selected changes.
				node.Loaded += OnSilverNodeLoaded;
			}
		}
		void OnSilverNodeLoaded(object sender, RoutedEventArgs e)
		{
			SilverNode node = sender as SilverNode;
			if (node == null)
				return;

			// Unsubscribed first so the handler runs once per node.
			node.Loaded -= OnSilverNodeLoaded;

			FlowQuickAddFirstPage gate = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<FlowQuickAddFirstPage>(node);
			if (gate != null)
			{
				this.node = node;
				isQuickAdd = true;

				OnPropertyChanged("LeafStyleThemeKey");
				node.PropertyChanged += OnNodePropertyChanged;
			}
		}

		void OnNodePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// On selection, each collected text box is reset to the label, selected and focused,
			// so typing replaces the default name.
			if (e.PropertyName == "Selected" && txtStepName != null)
			{
				SilverNode node = sender as SilverNode;
				if (node != null && node.Selected)
				{
					foreach (var textBox in txtStepName)
					{
						textBox.Text = this.Label;
						textBox.SelectAll();
						textBox.Focus();						
					}
				}
			}
		}

		/// <summary>
		/// Returns the leaf theme key for leaves of this type
		/// </summary>
		public override string LeafStyleThemeKey
		{
			get
			{
				// Quick add mode wins over search mode; the property change raised when the mode
				// turns on makes callers re-read this key.
				if (isQuickAdd)
				{
					return "FlatFlowQuickAddTreeLeafNode";
				}
				else if (this.flowSearchMode)
				{
					return "FlatFolderTreeLeafNode2";
				}

				return base.LeafStyleThemeKey;
			}
		}
		string[] ISilverNodeModelWithProcessOfTemplate.TemplateChildren
		{
			get
			{
				return new string[] { "QuickAddNodeName", "QuickAddLink" };
			}
		}

		void ISilverNodeModelWithProcessOfTemplate.ProcessTemplate(IDictionary<string, DependencyObject> templateChildren)
		{
			// Both names come from TemplateChildren; a part of another type is skipped by the as
			// cast.
			TextBox txtStepName = templateChildren["QuickAddNodeName"] as TextBox;
			if (txtStepName != null)
			{ 
				this.txtStepName.Add(txtStepName);
				txtStepName.KeyUp += OnStepNameKeyUp;
			}

			ButtonBase btnAction = templateChildren["QuickAddLink"] as ButtonBase;
            if (btnAction != null)
            {
                this.btnAction.Add(btnAction);
                btnAction.ClickMode = ClickMode.Release;
                btnAction.Click += OnActionButtonClick;
            }
		}

		private void OnStepNameKeyUp(object sender, KeyEventArgs e)
		{
			// Only Enter acts, and only after quick add mode is on; the page is looked up again
			// from the node at each press.
			if (this.node == null || !this.isQuickAdd || e.Key != Key.Enter)
				return;

			FlowQuickAddFirstPage gate = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<FlowQuickAddFirstPage>(node);
			if (gate != null)
			{
				gate.Submit("Add Default", sender as UIElement);
			}
		}
        private void OnActionButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.node == null || !this.isQuickAdd )
				return;

			FlowQuickAddFirstPage gate = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<FlowQuickAddFirstPage>(node);
			if (gate != null)
			{
                gate.SetupStep( sender as UIElement );
			}
        }

		#region IFlowStepNameOverrideNode Members
		public string OverrideName
		{
			get 
			{
				TextBox txt = null;
				foreach (var txtName in this.txtStepName)
				{
					// Picks the first text box whose provided SilverNode is this model's node, so
					// text boxes from another view's template are ignored; with none, the name is
					// empty.
					if (NorbeTix.UI.Providers.Extenders.GetProvidedStuff<SilverNode>(txtName) == this.node)
					{
						txt = txtName;
						break;
					}
				}
				return txt != null ? txt.Text : string.Empty;
			}
		}
		#endregion
	}
}
