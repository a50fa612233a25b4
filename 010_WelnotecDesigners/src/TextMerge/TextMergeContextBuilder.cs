/*
 * Builds, in the background, the property context for a whole text merge session. It fetches an
 * edit context id for the session, registers it as an editor, and wraps it in a remote provider.
 * Creation runs once: a null state means not started or failed, false means running, and true
 * means done.
 */
using System;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Text;
using NorbeTix.UI;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Designers.TextMerge
{
    public sealed class TextMergeContextBuilder : AsyncContextBuilder
    {
        internal string TextMergeSessionId { get; private set; }

		private bool? contextCreated = null;

		public TextMergeContextBuilder(string sessionId)
			: base(null)
        {
            this.TextMergeSessionId = sessionId;
        }

		/// <summary>
		/// Foreground calls throw. Once the context exists, it is reported again. While a creation
		/// is running, a request does nothing.
		/// </summary>
		protected override void CreateContext(bool inBackground)
		{
			if (!inBackground)
				throw new InvalidOperationException();

			if (contextCreated == true)
			{
				OnContextCreated(this.Context);
				return;
			}

			if (contextCreated == false)
				return;

			contextCreated = false;

			var pool = LocalServicesHelper.RemoteContextPool;

			// The work runs on the remote context pool if one exists; otherwise it runs
			// synchronously here.
			if (pool != null)
				pool.RunAsync(delegate
				{
					var context = CreateTextMergeContext();
					ContinueContextCreation(context);
				}, null);
			else
			{
				var context = CreateTextMergeContext();
				ContinueContextCreation(context);
			}
		}

		private void ContinueContextCreation(IContextProvider context)
		{
			OnContextCreated(context);
			// The state becomes true only after OnContextCreated has been called.
			contextCreated = true;
		}

		private IContextProvider CreateTextMergeContext()
		{
			try
			{
				var textMergeService = new TextMergeEditServiceClient();
				var contextId = textMergeService.GetEditContextForTextMerge(SilverServices.Context, TextMergeSessionId);

				var contextProviderService = new ContextProviderServiceClient();
				var editorId = contextProviderService.RegisterEditor(SilverServices.Context, contextId);

				var provider = new RemoteContextProvider(editorId, false);

				// Root nodes are loaded inside the try, so a failed fetch also resets the state.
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
