using System;

using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls.Timber;
using DecisionsFramework.Utilities.Data;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Common.Inspector
{
	/// <summary>
	/// Defines a node model that gets placed in the Inspector tree when a search is being shown.
	/// </summary>
	public sealed class InspectorSearchNodeModel : SilverNodeModelBase<InspectorSearchTreeModel>
	{
		/// <summary>
		/// Instantiates a new <see cref="InspectorSearchNodeModel"/>.
		/// </summary>
		public InspectorSearchNodeModel(SilverTree tree, String searchString)
			: base(new InspectorSearchTreeModel(tree, searchString))
		{
		}
	}
}
