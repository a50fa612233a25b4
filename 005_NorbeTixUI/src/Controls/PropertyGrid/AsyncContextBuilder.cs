using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using NorbeTix.UI.Core;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
	/// A builder that derives its context from a parent context. The work may block on the
	/// server, so when started on the UI thread it runs on a background thread; a local parent
	/// (not IsAsync) is worked on the UI thread, where its components' listeners run.
	/// </summary>
	public abstract class AsyncContextBuilder : ContextBuilder
	{
		protected AsyncContextBuilder(IContextProvider parentContext)
		{
			this.ParentContext = parentContext;
		}

		public IContextProvider ParentContext { get; private set; }

		public override void CreateContext()
		{
			if (SilverDispatcher.IsOnUIThread && (this.ParentContext == null || this.ParentContext.IsAsync))
				SilverDispatcher.StartThread(() => this.CreateContext(true));
			else
				this.CreateContext(false);
		}

		/// <summary>
		/// Makes the context and reports it through OnContextCreated.
		/// </summary>
		protected abstract void CreateContext(bool inBackground);
	}
}
