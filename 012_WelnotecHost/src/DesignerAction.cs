/*
 * Internal choice between the Run and Edit designer actions.
 */
namespace Welnotec.Host
{
	internal enum DesignerAction
	{
		Run,
		Edit
	}
}
