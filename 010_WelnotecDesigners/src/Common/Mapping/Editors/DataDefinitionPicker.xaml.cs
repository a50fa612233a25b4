using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using DecisionsFramework.Utilities.Data;
using Welnotec.Designers.Common.Mapping.Models;

namespace Welnotec.Designers.Common.Mapping.Editors
{
	/// <summary>
	/// Provides a UI for selecting a particular data definition (such as a Data Structure member) within the given context.
	/// </summary>
	public partial class DataDefinitionPicker : SilverChildWindow
	{
		#region Properties

		#region SelectedPath

		private String selectedPath;


		/// <summary>
		/// Gets or sets the selected data path.
		/// </summary>
		public String SelectedPath
		{
			get { return this.selectedPath; }
			// Starts as the path passed in and is overwritten whenever a data definition node is
			// selected, so Cancel leaves the last selection here; callers read it only after a
			// true DialogResult.
			private set { this.selectedPath = value; }
		}

		#endregion

		#endregion
		#region Constructors

		/// <summary>
		/// Instantiates a new instance of the <see cref="DataDefinitionPicker"/> class.
		/// </summary>
		/// <param name="selectedPath">The path of the value to select.</param>
		public DataDefinitionPicker(IMappingContext context, String selectedPath, DataDescriptionType descriptionType)
		{
			InitializeComponent();
			this.SelectedPath = selectedPath;
			// Set after SelectedPath so that, as nodes are added, OnTreeNodeAdded can compare each
			// against the initial path.
			this.tree.RootModelNode = new RootDataDefinitionNodeModel(context, descriptionType);
		}

		#endregion
		#region Events

		private void OnOkButtonClick(Object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void OnCancelButtonClick(Object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		private void OnTreeNodeAdded(Object sender, SilverTreeNodeEventArgs args)
		{
			IMappingToNode toNode = args.NodeModel as IMappingToNode;
			if (toNode == null) return;
			// Preselects the node whose data path equals the incoming path as it appears in the
			// tree.
			if (this.SelectedPath == DataDefinitionTreeModel.GetDataPath(toNode)) args.Tree.SelectedNode = args.Node;
		}

		private void OnSelectedNodeChanged(Object sender, SilverTreeNodeEventArgs args)
		{
			IDataDefinitionNode toNode = args.NodeModel as IDataDefinitionNode;
			if (toNode == null)
			{
				// Only data definition nodes can be chosen; selecting any other node is cleared so
				// SelectedPath keeps its last valid value.
				args.Tree.SelectedNode = null;
				return;
			}
			else        
				this.SelectedPath = toNode.DataPath;
		}

		#endregion
	}
}
