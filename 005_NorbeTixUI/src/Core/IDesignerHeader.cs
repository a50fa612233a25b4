using NorbeTix.UI.Workers;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace NorbeTix.UI.Core
{
	/// <summary>
	/// Represents a header for a designer that typically adds a save in addition to the designer's property grid
	/// </summary>
	public interface IDesignerHeader
	{
		/// <summary>
		/// Perform any setup steps on create
		/// </summary>
		/// <param name="worker"></param>
		/// <param name="registration"></param>
		void Initialize(IBackgroundWorker worker, ElementRegistration registration);

		/// <summary>
		/// Gets the requested min height.
		/// </summary>
		int RequestedMinHeight { get; }
	}
}
