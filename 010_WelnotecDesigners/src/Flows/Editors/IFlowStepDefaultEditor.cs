using System;
using System.Windows;
using NorbeTix.UI.Contexts;
using DecisionsFramework.Design.Flow;

namespace Welnotec.Designers.Flows.Editors
{
	/// <summary>
	/// A page that commits what the user entered; false keeps the page open.
	/// </summary>
	public interface ISubmitEditor
	{
		bool Submit();
	}

	/// <summary>
	/// The editor a step names as its default editor (StepDisplayData.DefaultEditorClass); quick add
	/// creates it by type name and shows it right after the step is added.
	/// </summary>
	public interface IFlowStepDefaultEditor : ISubmitEditor
	{
		void Initialize(string flowSessionId, StepDisplayData displayData);
	}

	/// <summary>
	/// A default editor that submits on its own and reports through the callback whether it
	/// handled the button and whether quick add should close.
	/// </summary>
	public interface IFlowStepDefaultEditorCustomSubmit
	{
		void Submit(ISilverContext context, object quickAddContext, string buttonKey, UIElement view, Action<bool, bool> callback);
	}

	/// <summary>
	/// A default editor with no page of its own: quick add initializes it, lets it run its own
	/// dialogs and closes.
	/// </summary>
	public interface IFlowStepDefaultEditorCustomUI : IFlowStepDefaultEditor
	{
		void Execute(ISilverContext context, object quickAddContext);
	}
}
