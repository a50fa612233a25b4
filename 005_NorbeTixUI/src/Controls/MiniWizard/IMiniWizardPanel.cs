/*
 * A wizard panel that reports through Closed when it closes.
 */
using System;

namespace NorbeTix.UI.Controls.MiniWizard
{
	public interface IMiniWizardPanel
	{
		event EventHandler Closed;
	}
}
