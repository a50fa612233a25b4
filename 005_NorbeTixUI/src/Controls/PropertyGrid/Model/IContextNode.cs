/*
 * A tree node model that wraps a ContextNode; Update swaps in new node data, and the model
 * compares itself against ContextNode values.
 */
using System;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid.Model
{
	public interface IContextNode : ISilverNodeModel, IComparable<ContextNode>
	{
		string Name { get; }
		ContextNode ContextNode { get; }

		void Update(ContextNode node);
	}
}
