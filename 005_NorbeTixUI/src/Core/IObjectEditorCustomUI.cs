/*
 * An object editor that runs its own UI given a silver context.
 */
using NorbeTix.UI.Contexts;

namespace NorbeTix.UI.Core
{
	public interface IObjectEditorCustomUI : IObjectEditor
	{
		void Execute(ISilverContext context);
	}
}
