using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Controls.Actions.Interfaces
{
	/// <summary>
	/// This interface indicates that an action wants to know how to handle the run flow action, rather than
	/// using the logic built into the dialog where it will run it in a browser view at this time
	/// </summary>
	public interface IRunFlowHandler
	{
		/// <summary>
		/// This method handles the actual running of a flow, and sometimes can have a strange signature
		/// (which is why RunFlowHandler.RunFlow cannot be used)
		/// </summary>
		/// <param name="flowId">The flow id to run</param>
		/// <param name="showUI">A flag which indicates if the UI is to be shown</param>
		void RunFlowHandler(string flowId, bool showUI);
	}
}
