using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Core.Actions
{	
	/// <summary>
	/// A panel shown as a dialog, where exactly one of Commit or Cancel is called when it closes.
	/// </summary>
	public interface IWelnotecEntityActionDialog : IWelnotecEntityActionPanel
	{
        /// <summary>
        /// called when the OK button is clicked.
        /// </summary>
        void Commit();
        /// <summary>
        /// called when the Cancel button is clicked.
        /// </summary>
        void Cancel();
	}
}
