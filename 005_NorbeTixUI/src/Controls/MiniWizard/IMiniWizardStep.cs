/*
 * A wizard step builds its own UI, lists its next-step button names, reports whether it is valid,
 * and accepts Submit or Cancel; MoveNext and Completed signal its progress.
 */
using System;
using System.Windows;
using NorbeTix.UI.Contexts;

namespace NorbeTix.UI.Controls.MiniWizard
{
	public interface IMiniWizardStep
	{
		string[] NextStepButtons { get; }

		bool IsValid { get; }
		void Submit(string button);

		void Cancel();
		event Action<IMiniWizardStep> MoveNext;
		event Action Completed;

		UIElement CreateUI();
	}
}
