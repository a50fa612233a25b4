/*
 * Starts debugging the flow with the given id.
 */
namespace NorbeTix.UI.Core
{
	public interface ICustomFlowDebugger
	{
		void Start(string flowId);
	}
}
