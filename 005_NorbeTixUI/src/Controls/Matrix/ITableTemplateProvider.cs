/*
 * Supplies one table template for a matrix and another for its summary.
 */
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

namespace NorbeTix.UI.Controls.Matrix
{
	public interface ITableTemplateProvider
	{
		TableTemplate Template { get; }
		TableTemplate SummaryTemplate { get; }
	}
}
