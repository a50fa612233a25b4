/*
 * Builds, in the background, the property context for one field extension of a text merge session.
 * It fetches the context id from the text merge edit service, registers it as an editor, and wraps
 * it in a remote provider whose root nodes are loaded before use.
 */
using System;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Text;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;

namespace Welnotec.Designers.TextMerge
{
    public sealed class FieldExtensionContextBuilder : AsyncContextBuilder
    {
        internal string TextMergeSessionId { get; private set; }
        internal string FieldExtensionId { get; private set; }

		/// <summary>
		/// Creation state: null means not started or failed, false means in progress, and true
		/// means done.
		/// </summary>
		private bool? contextCreated = null;

		public FieldExtensionContextBuilder(string sessionId, string fieldExtensionId)
			: base(null)
        {
            this.TextMergeSessionId = sessionId;
            this.FieldExtensionId = fieldExtensionId;
        }

		protected override void CreateContext(bool inBackground)
		{
			// Only background creation is supported; a foreground request throws.
			if (!inBackground)
				throw new InvalidOperationException();

			// Once the context is created, later requests get the stored context immediately.
			if (contextCreated == true)
			{
				OnContextCreated(this.Context);
				return;
			}

			// While a creation is running, further requests return without starting another one.
			if (contextCreated == false)
				return;

			contextCreated = false;

			var pool = LocalServicesHelper.RemoteContextPool;

			// With a remote context pool the work runs on the pool; without one it runs
			// synchronously on the calling thread.
			if (pool != null)
				pool.RunAsync(delegate
				{
					var context = CreateFieldExtensionContext();
					ContinueContextCreation(context);
				}, null);
			else
			{
				var context = CreateFieldExtensionContext();
				ContinueContextCreation(context);
			}
		}

		private void ContinueContextCreation(IContextProvider context)
		{
			OnContextCreated(context);
			// The state becomes true only after OnContextCreated has been called.
			contextCreated = true;
		}

		private IContextProvider CreateFieldExtensionContext()
		{
			try
			{
				var textMergeService = new TextMergeEditServiceClient();
				var contextId = textMergeService.GetEditContextForFieldExtension(SilverServices.Context, TextMergeSessionId, FieldExtensionId);

				var contextProviderService = new ContextProviderServiceClient();
				var editorId = contextProviderService.RegisterEditor(SilverServices.Context, contextId);

				var provider = new RemoteContextProvider(editorId, false);

				// Loading the root nodes inside the try means a failed fetch also resets the
				// state.
				provider.GetRootNodes();

				return provider;
			}
			catch
			{
				// A failed fetch lets a later request try again.
				contextCreated = null;
				throw;
			}
		}
    }
}
