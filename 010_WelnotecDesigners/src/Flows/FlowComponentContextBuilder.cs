using System;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Flows
{
	/// <summary>
	/// Builds the edit context for one flow step by asking the server for the step's edit
	/// information and registering a remote editor for it. The base gets no provider; the context
	/// is produced later.
	/// </summary>
	public sealed class FlowComponentContextBuilder : NorbeTix.UI.Controls.PropertyGrid.AsyncContextBuilder
	{
		internal string FlowSessionId { get; private set; }
		internal string FlowStepId { get; private set; }
		internal bool IncludeMapping { get; private set; }

		private bool? contextCreated = null;
		private Func<IContextProvider, string[], bool> filter = null;

		/// <summary>
		/// Encapsulates the creating of a context.
		/// </summary>
		/// <param name="flowSessionId">The guid of the currently selected session</param>
		/// <param name="flowStepId">The guid of the current selected flow step</param>
		/// <param name="includeMapping">Whether to include the mapping input/output nodes in the context</param>
		/// <param name="filter">A filter on what properties to include in the resulting context</param>
		public FlowComponentContextBuilder( string flowSessionId, string flowStepId, bool includeMapping, Func<IContextProvider, string[], bool> filter = null )
			: base((IContextProvider)null)
		{

			FlowSessionId = flowSessionId;
			FlowStepId = flowStepId;
			IncludeMapping = includeMapping;
			this.filter = filter;
		}
		protected override void CreateContext(bool inBackground)
		{
			if(!inBackground)
				throw new InvalidOperationException();

			// A context that has already been built is raised again to the new caller, and no
			// new build is started.
			if(this.contextCreated == true){
				this.OnContextCreated(this.Context);
				return;
			}

			// False means a build is in flight, so a second call does not start another server
			// round trip.
			if(this.contextCreated == false)
				return;

			this.contextCreated = false;

			// Without a pool the server calls run on the calling thread, and that thread blocks
			// until they finish.
			IThreadPool threadPool = LocalServicesHelper.RemoteContextPool;
			if(threadPool != null){
				threadPool.RunAsync(delegate
				{
					this.BuildContext();
				}, null);
			} else {
				this.BuildContext();
			}
		}

		private void BuildContext()
		{
			try {
				IContextProvider context = this.CreateFlowContext();
				this.ContinueContextCreation(context);
			} catch {
				if(this.contextCreated != true)
					this.contextCreated = null;
				throw;
			}
		}

		private void ContinueContextCreation( IContextProvider context )
		{
			// The filter wraps the remote context, so it only hides properties and never changes
			// what the server registered.
			if(this.filter != null){
				context = new FilteredContextProvider(this.filter, context, false);
			}

			this.OnContextCreated(context);


			// This is set only after listeners have run. If the build throws, the flag is cleared
			// so a later call builds again.
			this.contextCreated = true;
		}

		private IContextProvider CreateFlowContext()
		{
			FlowEditServiceClient flowEditClient = new FlowEditServiceClient();
			string flowStepInformation = flowEditClient.GetEditContextForStep( NorbeTix.UI.SilverServices.Context, this.FlowSessionId, this.FlowStepId, this.IncludeMapping );

			DecisionsFramework.Design.Properties.ContextProviderServiceClient client = new DecisionsFramework.Design.Properties.ContextProviderServiceClient();
			string editContext = client.RegisterEditor( NorbeTix.UI.SilverServices.Context, flowStepInformation );

			// The root nodes are read here, on the worker, so the first use of the context does
			// not wait on the server.
			RemoteContextProvider remoteContext = new RemoteContextProvider( editContext, false );
			remoteContext.GetRootNodes();

			return remoteContext;
		}
	}
}
