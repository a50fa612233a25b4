/*
 * A window that is shown, closed with an optional dialog result, and reports Closed.
 */
using System;

namespace NorbeTix.UI.Controls
{
	public interface ISilverWindow
	{
		void Show();

		void Close(bool? dialogResult);

		bool? DialogResult { get; }

		event EventHandler Closed;
	}
}
