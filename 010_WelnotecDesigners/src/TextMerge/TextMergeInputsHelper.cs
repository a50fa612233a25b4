using DecisionsFramework.SL;
using Welnotec.Core.Helpers;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Text;
using DecisionsFramework.Design.Flow.Mapping;

namespace Welnotec.Designers.TextMerge
{
	public delegate void GatherTextInputsDone(bool succeed, string contextId);
	/// <summary>
	/// Helps to show a merge editor where the inputs are set and during presentation the merge inputs are passed along as well.
	/// </summary>
	public class TextMergeInputsHelper
	{
		/// <summary>
		/// Called on the UI thread, this restarts itself on a new thread, since the service calls
		/// below block.
		/// </summary>
		public static void GatherInputs(string actionName, string textId, GatherTextInputsDone completedCallback)
		{
			//Need to be on a different thread than the UI thread.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(GatherInputs, actionName, textId, completedCallback);
				return;
			}

			//Text merges can only have inputs if it's mapping is set.
			DataDescription[] backingTextInputs = SilverServices.TextMergeEditService.GetTextMergeInputs(SilverServices.Context, textId);
			// With no inputs defined the callback gets success and a null context id, so callers
			// must accept a null id.
			if (backingTextInputs.Length == 0)
			{
				if (completedCallback != null)
					completedCallback(true, null);

				return;
			}

			//Register an editor context provider, so we can fetch the inputs for the text merge.
			string contextId = SilverServices.TextMergeEditService.RegisterContextProviderForInputs(SilverServices.Context, textId);

			//Show the editing context in a dialog which allows entering the data for the inputs.
			SilverDispatcher.Send(() => SilverInvoker.SafeExecute(() =>
			{
				EditTextInputDialog dialog = new EditTextInputDialog();
				dialog.SetEditingContext(contextId);
				dialog.Closed += (a, b) =>
				{
					if (completedCallback != null)
					{
						if (dialog.IsConfirmed)
						{
							completedCallback(true, contextId);
						}
						else
						{
							completedCallback(false, null);
						}
					}
				};
				dialog.Show();
			}));
		}
	}
}
