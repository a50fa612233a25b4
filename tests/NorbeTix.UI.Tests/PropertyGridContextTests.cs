using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Forms;
using Xunit;

namespace NorbeTix.UI.Tests
{
	/// <summary>
	/// What the property grid's editors are handed: the item labels of a form rule's list (which the
	/// array editors show, again after an add or an item's edit), the editors of a data grid row of a
	/// user-defined type, and whether an ended edit submits.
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
			IContextProvider added = provider.AddValueAndCreateContext(path, null);
			Assert.Equal(2, rule.Inputs.Length);
			Assert.Equal(rule.Inputs.Select(i => i.ToString()), labels.Last());

			labels.Clear();
			added.SetValue(new[] { "Input Data", "FormInputName" }, "txtCity");
			Assert.NotEmpty(labels);
			Assert.Equal(rule.Inputs.Select(i => i.ToString()), labels.Last());
		}

		[Fact]
		public void RowFieldsOfAUserDefinedTypeGetTheEditorsOfTheirValues()
		{
			var row = new DynamicObject
			{
				Type = new DecisionsDefinedType { Name = "Order" },
				Data = new[] { new DataPair { Name = "Qty", OutputValue = 3 }, new DataPair { Name = "Due", OutputValue = DateTime.Today }, new DataPair { Name = "Note" } }
			};
			var provider = new DynamicObjectContextProvider(row);
			ContextPropertyNode[] fields = provider.GetChildrenNodes(new[] { "Order" }).Cast<ContextPropertyNode>().ToArray();

			Assert.Equal(new[] { "default:digits", "default:datetime", "default:string" }, fields.Select(f => f.EditorClassName));
			Assert.Equal(2, provider.GetEditorConfigurationValue<int>(new[] { "Order", "Qty" }, "NumericType"));
			provider.SetValue(new[] { "Order", "Note" }, "rush");
			Assert.Equal("rush", row.Data[2].OutputValue);
		}

		[Fact]
		public void SaveAndCloseSubmitsWhileCancelAndCloseDoesNot()
		{
			var provider = new ReflectionContextProvider(new FormVisibilityRule());
			int submits = 0;
			provider.BeforeSubmit += sender => submits++;

			provider.EditComplete(EditCompleteType.Save | EditCompleteType.Close);
			Assert.Equal(1, submits);
			provider.EditComplete(EditCompleteType.Cancel | EditCompleteType.Close);
			Assert.Equal(1, submits);
		}
	}
}
