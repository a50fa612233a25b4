using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Forms;
using Xunit;

namespace NorbeTix.UI.Tests
{
	/// <summary>
	/// What the property grid's editors are handed: the item labels of a form rule's list (which the
	/// array editors show, again after an add, made as their Add makes it, or an item's edit).
	/// </summary>
	public class PropertyGridContextTests
	{
		[Fact]
		public void ListNodesLabelTheItemsAgainAfterAnAddAndAnItemEdit()
		{
			var rule = new FormVisibilityRule { Inputs = new[] { new FormCustomRuleInput { IName = "age" } } };
			var provider = new ReflectionContextProvider(rule);
			string[] path = { "Rule Data", "Inputs" };
			var node = (ContextListPropertyNode)provider.GetChildrenNodes(new[] { "Rule Data" }).Single(n => n.Name == "Inputs");
			Assert.Equal(new[] { rule.Inputs[0].ToString() }, node.ItemLabels);

			var labels = new List<string[]>();
			provider.NodeChanged += (sender, args) => { if (args.Path.SequenceEqual(path)) labels.Add(((ContextListPropertyNode)args.Node).ItemLabels); };
			IContextProvider added = ((IContextProvider)provider).AddValueAndCreateContext(path, null);
			Assert.Equal(2, rule.Inputs.Length);
			Assert.Equal(rule.Inputs.Select(i => i.ToString()), labels.Last());

			labels.Clear();
			added.SetValue(new[] { "Input Data", "FormInputName" }, "txtCity");
			Assert.NotEmpty(labels);
			Assert.Equal(rule.Inputs.Select(i => i.ToString()), labels.Last());
		}
	}
}
