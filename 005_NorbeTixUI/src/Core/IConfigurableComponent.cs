using System.Collections.Generic;
using NorbeTix.UI.Contexts;

namespace NorbeTix.UI.Core
{
	/// <summary>
	/// A component that gets configured based on the context that it was in
	/// </summary>
	public interface IConfigurableComponent
	{
		/// <summary>
		/// Configures the component
		/// </summary>
		/// <param name="context"></param>
		/// <param name="data"></param>
		void Configure(ISilverContext context, Dictionary<string, object> data);
	}
}
