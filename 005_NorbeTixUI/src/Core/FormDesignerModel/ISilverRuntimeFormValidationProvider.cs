/*
 * Runtime validation hooks for a form component and its outcomes.
 */
using System;
using DecisionsFramework;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface ISilverRuntimeFormValidationProvider
	{
		/// <summary>
		/// Both Run methods are marked obsolete; callers should not rely on their completion
		/// callbacks.
		/// </summary>
		[Obsolete("Won't have any effect.")]
		void RunFormValidation(ISilverFormComponent outcomeComp, string outcomeName, Action<bool> validationCompleted);

		[Obsolete("Won't have any effect.")]
		void RunValidation(string[] paths, Forms.FormCustomRule[] rules, Action<bool> validationComplete);

		/// <summary>
		/// Displays the given issues against the outcome component.
		/// </summary>
		void ShowValidationIssues(ISilverFormComponent outcomeComp, ValidationIssue[] issues);
	}
}
