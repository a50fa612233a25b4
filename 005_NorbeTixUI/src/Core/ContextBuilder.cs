using System;
using DecisionsFramework.Design.Properties;

namespace NorbeTix.UI.Core
{
	/// <summary>
	/// Makes the context (IContextProvider) an editor works on. CreateContext starts the work;
	/// when the context exists it is kept in Context and ContextCreated is raised (possibly on a
	/// background thread).
	/// </summary>
	public abstract class ContextBuilder
	{
		public IContextProvider Context { get; private set; }

		public event EventHandler ContextCreated;

		public abstract void CreateContext();

		protected void OnContextCreated(IContextProvider context)
		{
			this.Context = context;
			EventHandler handler = this.ContextCreated;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
