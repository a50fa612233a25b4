/*
 * Internal set of designer kinds, with None meaning no designer.
 */
namespace Welnotec.Host
{
	internal enum DesignerToShow
	{
		None,
		Flow,
		Rule,
		Form,
		Page,
		Report
	}
}
