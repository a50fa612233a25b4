using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
	/// A builder for a context that already exists.
	/// </summary>
	public sealed class KnownContextBuilder : ContextBuilder
	{
		private readonly IContextProvider context;

		public KnownContextBuilder(IContextProvider context)
		{
			this.context = context;
		}

		public override void CreateContext()
		{
			this.OnContextCreated(this.context);
		}
	}
}
