using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Report.Matrix;
using NorbeTix.UI.Controls.Charting;
using Xunit;

namespace NorbeTix.UI.Tests
{
	/// <summary>
	/// A chart's "Go to" on a value with children: the value's label, added to the shown path,
	/// gives the values one level below it (what ChartHost.NavigateTo feeds the chart).
	/// </summary>
	public class ChartSourceTests
	{
		[Fact]
		public void GoingToANavigableValueGivesItsChildren()
		{
			var sum = new DataDimension { Name = "Sum" };
			var east = new DataDimension { Name = "East" };
			var boston = new DataDimension { Name = "Boston", Parent = east, IsDataSelectionDimension = true };
			east.Children = new List<DataDimension> { boston };
			var source = new ChartSource(new Output
			{
				Columns = new[] { sum },
				IntersectionData = new[]
				{
					new IntersectionData { Row = boston, Column = sum, ComputedValue = 4 },
					new IntersectionData { Row = east, Column = sum, ComputedValue = 10 }
				}
			});

			var top = Assert.Single(source.GetItems(new string[0], null)["Sum"]);
			Assert.True(top.Navigable);
			var below = Assert.Single(source.GetItems(new[] { top.Label }, null)["Sum"]);
			Assert.Equal(new object[] { "Boston", 4.0, false }, new object[] { below.Label, below.Value, below.Navigable });
		}
	}
}
