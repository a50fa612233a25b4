using NorbeTix.UI.Workers;

namespace NorbeTix.UI.Core
{
	/// <summary>
	/// Runs before the portal initializes, sequentially with any other initializers
	/// </summary>
	public interface IPortalInitializer
	{
		/// <summary>
		/// Run the initializer
		/// </summary>
		/// <param name="worker"></param>
		void Run(IBackgroundWorker worker);
	}
}
