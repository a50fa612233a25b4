/*
 * A breakpoint editor that gives the base class an enabling progress text; its service action only
 * shows a warning message.
 */
namespace Welnotec.Designers.Flows.Editors
{
	using NorbeTix.UI.Dialogs;

	using DecisionsFramework.Design.Flow;

	public sealed class EnableBreakpoint : BreakpointEditorBase
	{
		public EnableBreakpoint()
			: base("enabling breakpoint...")
		{
		}


		protected override void ExecuteServiceAction(string flowId, string flowStepId)
		{
			MessageDialog.Warn("No method found!");
		}
	}
}
