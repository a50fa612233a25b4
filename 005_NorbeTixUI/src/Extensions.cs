using NorbeTix.UI;
using System.Windows;

namespace NorbeTix.UI
{
	public static class Extensions
	{
		// Check whether to process Checked and Unchecked events
		public static bool AreHandlersSuspended(this DependencyObject obj)
		{
			// Handlers call this and return early when it is true.
			return ExtensionProperties.GetAreHandlersSuspended(obj);
		}

		// Set Value but skip Checked/Unchecked event handlers
		public static void SetValueNoCallback(this DependencyObject obj, DependencyProperty property, object value)
		{
			// The flag is set before the value so that change handlers raised during SetValue see
			// it.
			ExtensionProperties.SetAreHandlersSuspended(obj, true);
			try
			{
				obj.SetValue(property, value);
			}
			finally
			{
				// The flag is always reset, even on an exception, so handlers are not left
				// suspended. It is not a counter, so nested calls clear it early.
				ExtensionProperties.SetAreHandlersSuspended(obj, false);
			}
		}
	}
}
